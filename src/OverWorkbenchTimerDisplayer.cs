/*
 * Shows a floating timer or ready badge above a workbench for the assigned item. Start finds
 * WorkbenchTimer on the object tagged "GameManager", hooks Display to its secondLeft event, tilts
 * itself and hides. Each tick then redraws from the item's state and shows the object only for
 * Ready or InProgress items.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class OverWorkbenchTimerDisplayer : MonoBehaviour
{
    private static int secondsInMin = 60;
    private static string ready = "_ready";

    [HideInInspector]
    public ItemInCraft item;
    public Image timerImage;
    public Image readyImage;
    public TextMeshProUGUI timeText;

    public RightTime rightTime;
    public LocalizationDictionary localization;

    private WorkbenchTimer wbTimer;

    private System.TimeSpan timespan = new System.TimeSpan();

    private void Start()
    {
        wbTimer = GameObject.FindGameObjectWithTag("GameManager").GetComponent<WorkbenchTimer>();
        wbTimer.secondLeft += Display;
        transform.rotation = Quaternion.identity;
        transform.Rotate(45, 0, 0);
        // Hiding here does not stop updates, because the timer's event calls Display directly and
        // can switch the object back on.
        gameObject.SetActive(false);
    }

    public void Display()
    {
        if (item == null)
            return;
        switch (item.type)
        {
            case ItemInQueueType.Ready:
                {
                    gameObject.SetActive(true);
                    timespan = System.TimeSpan.FromSeconds(item.timeToCraft);
                    timeText.text = localization.GetLocalizedValueName(ready, "not localized");
                    timerImage.gameObject.SetActive(false);
                    readyImage.gameObject.SetActive(true);
                    break;
                }
            case ItemInQueueType.InProgress:
                {
                    gameObject.SetActive(true);
                    timerImage.gameObject.SetActive(true);
                    timespan = System.TimeSpan.FromSeconds(item.timeToCraft);
                    timeText.text = rightTime.ToReadableString(timespan);
                    // The fill uses only the seconds part of the remaining time: 125 seconds gives
                    // Seconds 5, so the fill is 5/60 ≈ 0.083.
                    timerImage.fillAmount = (float)timespan.Seconds/(float)secondsInMin;
                    readyImage.gameObject.SetActive(false);
                    break;
                }
            default:
                {
                    gameObject.SetActive(false);
                    break;
                }
        }
    }

    private void OnDestroy()
    {
        if (wbTimer != null)
            wbTimer.secondLeft -= Display;
    }
}
