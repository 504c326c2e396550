/*
 * Workbench recipe entry that adds the recipe level and the required tech level to the base
 * display and detects a long press. Holding the pointer for pause seconds fires the hold event
 * with true; releasing fires it with false and resets the timer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WorkbenchRecipeDisplayer : RecipeDisplayer, IPointerDownHandler, IPointerUpHandler
{
    public Text levelText;
    public Text workbenchLevelRequiredText;  //это будет текст, где будет требуемый уровень.
    public Coroutine longClickCoroutine;
    private float timing;
    /// <summary>
    /// Hold threshold in seconds, shared by every instance.
    /// </summary>
    private static float pause = 1;
    public override void ShowRecipe()
    {
        base.ShowRecipe();
        if (recipe == null)
            return;
        levelText.text = recipe.Level.ToString();
    }
    
    public void ShowTechLevel(int requiredTechLevel)
    {
        workbenchLevelRequiredText.text = requiredTechLevel.ToString();
        workbenchLevelRequiredText.transform.parent.gameObject.SetActive(true);
    }
    
    
    public void OnPointerDown(PointerEventData eventData)
    {
        longClickCoroutine = StartCoroutine(LongClick());
    }

    public IEnumerator LongClick()
    {
        // Time builds up frame by frame until the threshold; the counter is reset on release.
        while (timing < pause)
        {
            timing += Time.deltaTime;
            yield return null;
        }

        if (!HoldEventNull())
            InvokeHoldEvent(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        ClearCoroutine();
        timing = 0;

        if (!HoldEventNull())
            InvokeHoldEvent(false);
    }
    
    public void OnDisable()
    {
        // Disabling during a press stops the pending hold so it cannot fire later.
        ClearCoroutine();
    }

    public void ClearCoroutine()
    {
        if (longClickCoroutine != null)
        {
            StopCoroutine(longClickCoroutine);
            longClickCoroutine = null;
        }
    }
}
