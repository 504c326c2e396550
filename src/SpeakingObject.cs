/*
 * Shows a speaking character only while its questID matches the plot controller's current quest.
 * On interaction it reports a speak event to the controller and opens the matching start dialog.
 * Start polls every physics step until the plot controller exists, then subscribes and sets
 * visibility.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class SpeakingObject : MonoBehaviour
{
    private event EventHandler OnInteractQuest;
    public PlotQuestsSO plotQuestSO;
    public DialogsStorage dialogsStorage;
    public int questID;
    public Speaker speaker;

    private void Start()
    {
        StartCoroutine(CheckQuest());
    }

    private IEnumerator CheckQuest()
    {
        while (plotQuestSO.plotController == null)
        {
            yield return new WaitForFixedUpdate();
        }
        // The subscription stays while the object is inactive, so a later quest change can show it
        // again.
        plotQuestSO.plotController.OnQuestChangeEvent += OnPlayerQuestComplete;
        OnInteractQuest += plotQuestSO.plotController.OnEventCall;
        CheckActivation();
    }

    private void CheckActivation()
    {
        gameObject.SetActive(questID == plotQuestSO.plotController.currentQuest.QuestID);
    }
    public void OnPlayerQuestComplete(object sender, EventArgs args)
    {
        CheckActivation();
    }

    public void InteractWithObject()
    {
        OnInteractQuest?.Invoke(this, new SpeakQuestEventArgs(1, QuestType.Speak, speaker));
        // Shows the first start dialog with this questID, or passes null when there is none.
        plotQuestSO.plotController.ShowDialog(dialogsStorage.beginQuestDialogs.FirstOrDefault(dialog => dialog.questID == questID));
    }
}
