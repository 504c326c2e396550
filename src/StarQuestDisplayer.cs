/*
 * Fills one star-quest card from its QuestController. It gets sprites and localized text from
 * subscribers to its events instead of looking them up itself. The card is refreshed each time it
 * is enabled, and DisplayQuest can be called again later. A click raises getRewardEvent, but only
 * for a finished quest.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StarQuestDisplayer : MonoBehaviour, IPointerClickHandler
{
    public event GetBoxSpriteDelegate getBoxSpriteEvent;
    public event GetBoxSpriteDelegate getHighlightSpriteEvent;
    public event GetLocalizedString getlocalizedName;
    public event GetLocalizedString getlocalizedDesc;
    public event GetBoxSpriteDelegate getSpriteEvent;
    public event EventHandler getRewardEvent;
   
    public Image  sliderImage;
    public Image  rewardImage;
    public Image  highlightIfDone;
    public Text   questName;
    public Text   questDescription;
    public Text   progressText;
    public QuestController quest;

    private void OnEnable()
    {
        if (quest != null && quest.quest != null) { DisplayQuest();}
    }
    
    public void DisplayQuest()
    {
        // Nothing is drawn when the quest has no data or getSpriteEvent has no subscriber.
        if (quest.quest == null || getSpriteEvent == null)
            return;
        rewardImage.sprite   = getBoxSpriteEvent.Invoke(quest.quest.rewardID);
        // The float casts avoid integer division, so a progress of 3 of 10 fills 0.3 instead of 0.
        sliderImage.fillAmount = (float)quest.progress / (float)quest.quest.countToDo;
        questName.text = getlocalizedName.Invoke(quest.quest.name);
        questDescription.text = getlocalizedDesc.Invoke(quest.quest.name);
        if (quest.IsDone)
        {
            // The "done" label is looked up through the same handler as quest names.
            progressText.text = getlocalizedName.Invoke(QuestDisplayer.doneString);
            highlightIfDone.gameObject.SetActive(true);
            highlightIfDone.sprite = getHighlightSpriteEvent.Invoke(quest.quest.rewardID);
        }
        else
        {
            progressText.text = $"{quest.progress}/{quest.quest.countToDo}";
            highlightIfDone.gameObject.SetActive(false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click on an unfinished quest is ignored.
        if (!quest.IsDone)
            return;
        getRewardEvent?.Invoke(this, new EventArgs());
    }
}
