using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One quest card (a daily, story or locked quest): the quest's icon by its kind, its localized
/// name and description, its progress and its reward box. The owner answers the sprite and text
/// requests through the events; a card whose owner left an event unset keeps that part as the
/// prefab has it.
/// </summary>
public class QuestDisplayer : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Localization key of the progress text of a finished quest.
    /// </summary>
    public static string doneString = "Done";

    public event GetItemSpriteDelegate getItemSpriteEvent;
    public event GetBoxSpriteDelegate getBoxSpriteEvent;
    public event GetBoxSpriteDelegate getBuildSpriteEvent;
    public event GetBoxSpriteDelegate getHighlightSpriteEvent;
    public event GetBoxSpriteDelegate getNoteSpriteEvent;
    public event GetSpriteByNameDelegate getEnemySpriteEvent;
    public event GetSpriteByNameDelegate getRestoreSpriteEvent;
    public event GetLocalizedString getlocalizedName;
    public event GetLocalizedString getlocalizedDesc;
    public event EventHandler getRewardEvent;
    public event EventHandler onChangeButtonClick;

    public Image questIcon;
    public Image sliderImage;
    public Image rewardImage;
    public Image highlightIfDone;
    public Text questName;
    public Text questDescription;
    public Text progressText;
    public QuestController quest;

    /// <summary>
    /// An empty slot (no quest) shows nothing new.
    /// </summary>
    public void DisplayQuest()
    {
        if (quest == null || quest.quest == null)
            return;
        Sprite icon = GetQuestIcon(quest.quest);
        if (icon != null && questIcon != null)
            questIcon.sprite = icon;
        if (rewardImage != null && getBoxSpriteEvent != null)
            rewardImage.sprite = getBoxSpriteEvent.Invoke(quest.quest.rewardID);
        if (sliderImage != null)
            sliderImage.fillAmount = (float)quest.progress / (float)quest.quest.countToDo;
        if (questName != null && getlocalizedName != null)
            questName.text = getlocalizedName.Invoke(quest.quest.name);
        if (questDescription != null && getlocalizedDesc != null)
            questDescription.text = getlocalizedDesc.Invoke(quest.quest.name);
        if (quest.IsDone)
        {
            if (progressText != null)
                progressText.text = getlocalizedName != null ? getlocalizedName.Invoke(doneString) : doneString;
            if (highlightIfDone != null)
            {
                highlightIfDone.gameObject.SetActive(true);
                if (getHighlightSpriteEvent != null)
                    highlightIfDone.sprite = getHighlightSpriteEvent.Invoke(quest.quest.rewardID);
            }
        }
        else
        {
            if (progressText != null)
                progressText.text = $"{quest.progress}/{quest.quest.countToDo}";
            if (highlightIfDone != null)
                highlightIfDone.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The icon of the quest's target: the item to collect or craft, the enemy to kill, the
    /// technology to learn or build, the object to restore, the note to find; quests without a
    /// target (star points, open crate, speak) show their reward box.
    /// </summary>
    Sprite GetQuestIcon(Quest q)
    {
        if (q is CollectQuest)
            return getItemSpriteEvent?.Invoke(((CollectQuest)q).itemID);
        if (q is CraftQuest)
            return getItemSpriteEvent?.Invoke(((CraftQuest)q).itemID);
        if (q is KillQuest)
            return getEnemySpriteEvent?.Invoke(((KillQuest)q).enemy.ToString());
        if (q is BuildTechnologyQuest)
            return getBuildSpriteEvent?.Invoke(((BuildTechnologyQuest)q).technologyID);
        if (q is LearnTechnologyQuest)
            return getBuildSpriteEvent?.Invoke(((LearnTechnologyQuest)q).technologyID);
        if (q is RestoreObjectQuest)
            return getRestoreSpriteEvent?.Invoke(((RestoreObjectQuest)q).objectToRestore);
        if (q is FindDairyNoteQuest)
            return getNoteSpriteEvent?.Invoke(((FindDairyNoteQuest)q).noteID);
        return getBoxSpriteEvent?.Invoke(q.rewardID);
    }

    /// <summary>
    /// Only a finished quest can be claimed; clicks on unfinished cards do nothing.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (quest == null || !quest.IsDone)
            return;
        getRewardEvent?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// The re-roll button's handler.
    /// </summary>
    public void OnChangeButtonClick()
    {
        onChangeButtonClick?.Invoke(this, new EventArgs());
    }
}
