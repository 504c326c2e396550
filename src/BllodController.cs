/*
 * Flashes a blood overlay whose opacity rises as the player's health falls. ShowBloodDisplay
 * starts the ShowBlood coroutine only when none is running, and that coroutine fades the image in
 * and then out. OnDestroy and OnApplicationPause stop it, hide the overlay and clear the handle so
 * a later call can start a new flash.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BllodController : MonoBehaviour
{
    [SerializeField]
    public PlayerStatsSO playerStatsSO;
    public Transform bloodDisplay;
    public Image image;
    public float timeShowBlood = 1.5f;
    public float timeToCorrectColor = 0.1f;

    Coroutine showBlood;
    Color startColor;
    Color alfaColor;
    /// <summary>
    /// Caches the image's colour and a fully transparent copy of it; ShowBlood lerps between these,
    /// so Start must have run first.
    /// </summary>
    void Start()
	{
        startColor = image.color;
        alfaColor = new Color(startColor.r, startColor.g, startColor.b, 0);
    }

    public void ShowBloodDisplay()
    {
        if (this.gameObject.activeInHierarchy && showBlood == null)
        {
            showBlood = StartCoroutine(ShowBlood());
        }
    }
    public void OnDestroy()
    {
        StopAllCoroutines();
        bloodDisplay.gameObject.SetActive(false);
        showBlood = null;
    }
    void OnApplicationPause(bool pause)
    {
        StopAllCoroutines();
        bloodDisplay.gameObject.SetActive(false);
        showBlood = null;
    }
    IEnumerator ShowBlood()
    {
        // Peak alpha is the missing share of health: 30 of 100 HP gives 1 - 0.3 = 0.7.
        float healthFraction = (float)playerStatsSO.playerManager.currentPlayerStats.playerCurrentHP /
                   (float)playerStatsSO.playerManager.currentPlayerStats.playerMaximumHP;
        Color color = new Color(startColor.r, startColor.g, startColor.b, 1 - healthFraction);
        float timer = 0f;
        bloodDisplay.gameObject.SetActive(true);
        while (timer <= timeToCorrectColor)
        {
            image.color = Color.Lerp(alfaColor, color, timer/timeToCorrectColor);
            timer += Time.deltaTime;
            yield return null;
        }
        // Fades back out over the same span: the lerp factor climbs from 0 toward 1 as timer
        // counts down to zero.
        while (timer> 0)
        {
            image.color = Color.Lerp(color, alfaColor, (timeToCorrectColor-timer)/ timeToCorrectColor);
            timer -= Time.deltaTime;
            yield return null;
        }
        bloodDisplay.gameObject.SetActive(false);
        showBlood = null;
    }
}
