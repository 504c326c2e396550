/*
 * Plays a fill-bar animation in place of a button: a click hides the button and grows the fill
 * image from 0 toward 1 over duration seconds, then swaps the two back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonPauseAnimation : MonoBehaviour
{
    public float duration;
    public Image fillImage;
    public Button button;

    private float timer;
    /// <summary>
    /// Resets to the idle state whenever the object is enabled, because disabling the object stops
    /// a running animation before it reaches its own reset.
    /// </summary>
    public void OnEnable()
    {
        HideAnimLine();
        SetDefaultButton();
    }
    public void OnButtonClick()
    {
        StartCoroutine(Animation());
    }
    public IEnumerator Animation()
    {
        SetAnimLine();
        HideButton();
        timer = 0f;
        while (timer <= duration) 
        {
            timer += Time.deltaTime;
            fillImage.fillAmount = timer / duration;
            yield return new WaitForEndOfFrame();
        }
        HideAnimLine();
        SetDefaultButton();
    }
    public void SetDefaultButton()
    {
        button.gameObject.SetActive(true);
    }
    public void SetAnimLine()
    {
        fillImage.gameObject.SetActive(true);
    }
    public void HideAnimLine()
    {
        fillImage.gameObject.SetActive(false);
    }
    public void HideButton()
    {
        button.gameObject.SetActive(false);
    }
}
