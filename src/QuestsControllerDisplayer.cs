/*
 * Builds and refreshes the quest panel, with one entry per daily quest, one star quest entry and
 * one plot quest entry. Each entry is created from a prefab and wired to callbacks here for
 * sprites, localized text and rewards. Awake registers the panel with the quest asset and starts
 * SetPannel, which waits for the quest data before subscribing to its timer, reset and change
 * events. A quest change rebuilds the daily list and redraws the star entry, and claiming a plot
 * reward advances the plot controller and replaces the plot entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[Serializable]
public class QuestsControllerDisplayer : MonoBehaviour
{
    public float movementSpeed;
    public float xLenght;
    public RightTime rightTime;
    public SpriteAtlasContainer atlases;
    public PlayerQuestsScriptableObject playerQuests;
    public LocalizationDictionary localization;
    public GameObject questDisplayerPrefab;
    public GameObject starQuestDisplayerPrefab;
    public GameObject linearQuestPrefab;
    public Transform dailyContainer;
    public Transform starContainer;
    public Transform plotContainer;
    public NotificationEvent notificaton;
    public RewardsStorage rewards;
    public Sprite commonHighlight;
    public Sprite rareHighlight;
    public Sprite epicHighlight;
    public Sprite legendaryHighlight;
    public Sprite defaultIconForQuests;
    public TMP_Text questsEndTimerTextPro;
    public PopUpController popUpController;
    public int changeQuestPrice;

    private List<QuestDisplayer> displayers;
    private StarQuestDisplayer starQuestDisplayer;
    private QuestDisplayer plotQuestDisplayer;
    private bool isDisplayed;
    private PlotSequenceController plotController;
    private QuestDisplayer changebleQuest;
    
    private void Awake()
    {
        playerQuests.displayer = this;
        plotController = playerQuests.sequenceController;
        // This subscription is made once here and removed in OnDestroy; SetPannel makes the
        // others.
        plotController.OnQuestChangeEvent += OnQuestChange;
        StartCoroutine(SetPannel());
    }

    public void OnEnable()
    {
        if (plotQuestDisplayer != null)
        {
            // A plot entry whose quest is gone is destroyed here, and SetPlotQuest then builds a
            // fresh entry either way.
            if (plotQuestDisplayer.quest.quest == null)
            {
                Destroy(plotQuestDisplayer.gameObject);
            }
        }
        SetPlotQuest();
    }

    private void OnDestroy()
    {
        // The quest controllers outlive the panel, so its handlers go with it.
        plotController.OnQuestChangeEvent -= OnQuestChange;
        // Without quest data there are no further handlers to remove from it.
        if (playerQuests.playerQuests == null)
            return;
        playerQuests.playerQuests.updateTimer -= ShowTimeToEnd;
        playerQuests.playerQuests.allQuestsChanged -= ResetQuests;
        playerQuests.playerQuests.OnQuestChangeEvent -= OnQuestChange;
    }

    public void SetQuests()
    {
        StartCoroutine(SetPannel());
    }
    
    /// <summary>
    /// Polls every 0.1 s until both the quest data and its star quest exist, then subscribes and
    /// builds the panel. Each call removes the handlers before adding them, so calling SetQuests
    /// again leaves one of each.
    /// </summary>
    public IEnumerator SetPannel()
    {
        while (playerQuests.playerQuests == null || playerQuests.playerQuests.starQuest.quest == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        playerQuests.playerQuests.updateTimer -= ShowTimeToEnd;
        playerQuests.playerQuests.updateTimer += ShowTimeToEnd;
        playerQuests.playerQuests.allQuestsChanged -= ResetQuests;
        playerQuests.playerQuests.allQuestsChanged += ResetQuests;
        SetStarQuest();
        SetDailyQuest();
        // Rebuilds the star container layout in this frame, after the new star entry has been
        // added.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform) starContainer);
         playerQuests.playerQuests.OnQuestChangeEvent -= OnQuestChange;
         playerQuests.playerQuests.OnQuestChangeEvent += OnQuestChange;
    }
    
    public void SetStarQuest()
    {
        // A panel built again replaces its star entry.
        if (starQuestDisplayer != null)
            Destroy(starQuestDisplayer.gameObject);
        var star = Instantiate(starQuestDisplayerPrefab, starContainer);
        starQuestDisplayer = star.GetComponent<StarQuestDisplayer>();
        starQuestDisplayer.quest = playerQuests.playerQuests.starQuest;
        starQuestDisplayer.getSpriteEvent += GetItemSprite;
        starQuestDisplayer.getRewardEvent += GetReward;
        starQuestDisplayer.getBoxSpriteEvent += GetBoxSprite;
        starQuestDisplayer.getHighlightSpriteEvent += GetReadyHighlight;
        starQuestDisplayer.getlocalizedName += GetLocalizedQuestName;
        starQuestDisplayer.getlocalizedDesc += GetLocalizedQuestDescription;
        starQuestDisplayer.DisplayQuest();
        // Sibling index 0 keeps the star entry first in its container.
        starQuestDisplayer.transform.SetSiblingIndex(0);
    }

    public void SetPlotQuest()
    {
        ClearPlotDisplayer();
        var plotQuestObject = Instantiate(linearQuestPrefab, plotContainer);
        plotQuestDisplayer = plotQuestObject.GetComponent<QuestDisplayer>();
        // The entry shows whatever quest the plot controller holds at this moment.
        plotQuestDisplayer.quest = plotController.currentQuest;
        plotQuestDisplayer.getItemSpriteEvent += GetItemSprite;
        plotQuestDisplayer.getRewardEvent += GetPlotReward;
        plotQuestDisplayer.getEnemySpriteEvent += GetEnemySprite;
        plotQuestDisplayer.getBoxSpriteEvent += GetBoxSprite;
        plotQuestDisplayer.getlocalizedName += GetLocalizedQuestName;
        plotQuestDisplayer.getlocalizedDesc += GetLocalizedQuestDescription;
        plotQuestDisplayer.getBuildSpriteEvent += GetBuildSprite;
        plotQuestDisplayer.getHighlightSpriteEvent += GetReadyHighlight;
        plotQuestDisplayer.getRestoreSpriteEvent += GetRestoreSprite;
        plotQuestDisplayer.DisplayQuest();
    }
    
    
    public void SetDailyQuest()
    {
        // Old entries are destroyed and new ones created, so no entry gets its handlers twice.
        ClearDailyQuests();
        displayers = new List<QuestDisplayer>();
        for (int i = 0; i < playerQuests.playerQuests.quests.Count; i++)
        {
            var dailyQuestObject = Instantiate(questDisplayerPrefab, dailyContainer);
            displayers.Add(dailyQuestObject.GetComponent<QuestDisplayer>());
            
            // Entry i shows quest i, since entries are added in quest order.
            displayers[i].quest = playerQuests.playerQuests.quests[i];
            displayers[i].getItemSpriteEvent += GetItemSprite;
            displayers[i].getEnemySpriteEvent += GetEnemySprite;
            
            displayers[i].getBoxSpriteEvent += GetBoxSprite;
            displayers[i].getBuildSpriteEvent += GetBuildSprite;
            displayers[i].getHighlightSpriteEvent += GetReadyHighlight;
            // Only daily entries get the change button handler; plot and star entries do not.
            displayers[i].onChangeButtonClick += OnChangeQuestButtonClick;
            displayers[i].getRestoreSpriteEvent += GetRestoreSprite;
            displayers[i].getlocalizedName += GetLocalizedQuestName;
            displayers[i].getlocalizedDesc += GetLocalizedQuestDescription;
            
            displayers[i].getRewardEvent += GetReward;
            displayers[i].DisplayQuest();
        }
    }
    
    public void ClearDailyQuests()
    {
        if (displayers == null)
            return;
        if (displayers.Count == 0)
            return;
        for (int i = 0; i < displayers.Count; i++)
        {                
            // A destroyed entry compares equal to null in Unity and is skipped.
            if(displayers[i] == null)
                continue;
            Destroy(displayers[i].gameObject);
        }
    }

    public void ClearDisplays()
    {
        // Unlike ClearDailyQuests, this removes every child of the daily container, tracked or
        // not.
        for (int i = 0; i < dailyContainer.childCount; i++)
        {
            Destroy(dailyContainer.GetChild(i).gameObject);
        }
    }

    public void ClearPlotDisplayer()
    {
        if(plotQuestDisplayer != null)
            Destroy(plotQuestDisplayer.gameObject);
        
    }
    
    public void OnParrotClick()
    {
        // With xLenght 300, a hidden panel slides to x 0 and a shown one to x -300; movementSpeed
        // is passed as the tween duration in seconds.
        var offset = isDisplayed ? -xLenght : 0;
        
        ((RectTransform) transform).DOAnchorPosX(offset, movementSpeed);
        isDisplayed = !isDisplayed;
    }
    
    /// <summary>
    /// Each sprite lookup falls back to defaultIconForQuests when the atlas returns null.
    /// </summary>
    public Sprite GetItemSprite(int id)
    {
        var s = atlases.GetItemSpriteById(id);
        return s == null ? defaultIconForQuests : s;
    }

    public Sprite GetEnemySprite(string enemyName)
    {
        var s = atlases.GetEnemySprite(enemyName);
        return s == null ? defaultIconForQuests : s;
    }

    public Sprite GetBoxSprite(int id)
    {
        // Id 101 gets the default icon before the atlas is asked.
        if (id == 101)
            return defaultIconForQuests;
        var s = atlases.GetBoxSprite(id);
        return s == null ? defaultIconForQuests : s;
    }

    public Sprite GetBuildSprite(int id)
    {
        var s = atlases.GetTechnologySpriteById(id);
        return s == null ? defaultIconForQuests : s;
    }

    public Sprite GetRestoreSprite(string name)
    {
        var s = atlases.GetRestoreObjectSprite(name);
        return s == null ? defaultIconForQuests : s;
    }

    /// <summary>
    /// Picks the highlight frame from the chest type of the reward with this id; any type not
    /// listed gets the default icon, as does an id with no reward.
    /// </summary>
    public Sprite GetReadyHighlight(int id)
    {
        var chestType = rewards.rewards.FirstOrDefault(r => r.id == id)?.chest;
        switch (chestType)
        {
            case RewardChestType.CommonBox:
                return commonHighlight;
            case RewardChestType.RareBox:
                return rareHighlight;
            case RewardChestType.EpicBox:
                return epicHighlight;
            case RewardChestType.LegendaryBox:
                return legendaryHighlight;
            default:
                return defaultIconForQuests;
        }
    }
    
    public string GetLocalizedQuestName(string name)
    {
        return localization.GetLocalizedValueName(name, "not localized");
    }
    
    public string GetLocalizedQuestDescription(string name)
    {
        return localization.GetLocalizedValueDescription(name, "not localized");
    }
    
    /// <summary>
    /// Subscribed to both the plot controller and the daily quest data, so a change in either
    /// rebuilds the daily entries and redraws the star entry.
    /// </summary>
    public void OnQuestChange(object sender, EventArgs args)
    {
        SetDailyQuest();
        starQuestDisplayer.DisplayQuest();
    }

    public void GetReward(object sender, EventArgs args)
    {
        // The type check is exact: a sender whose runtime type is QuestDisplayer takes the first
        // branch, and any other sender is cast to StarQuestDisplayer.
        if (sender.GetType() == typeof(QuestDisplayer))
        {
            var displayer = sender as QuestDisplayer;
            playerQuests.playerQuests.GetRewardOfSpecificQuest(displayer.quest);
        }
        else
        {
            var displayer = sender as StarQuestDisplayer;
            playerQuests.playerQuests.GetRewardOfSpecificQuest(displayer.quest);
        }
    }
    
    public void ResetQuests(object sender, EventArgs args)
    {
        Debug.Log("Reseting quests");
        SetDailyQuest();
    }

    public void GetPlotReward(object sender, EventArgs args)
    {
        // The old plot entry is redrawn after CompleteQuest, then SetPlotQuest destroys it and
        // builds one for the controller's new current quest.
        plotController.CompleteQuest();
        plotQuestDisplayer.DisplayQuest();
        starQuestDisplayer.DisplayQuest();
        SetPlotQuest();
    }
    
    public void DisplayRewardProgress()
    {
        
    }

    public void TryChangeQuest()
    {
        // The first change is free; once ChangeCurrentQuest sets replaceQuest, later changes go
        // through the coin pop-up at changeQuestPrice.
        if (!playerQuests.playerQuests.replaceQuest)
        {
            popUpController.ChangeQuestsForFree();
        }
        else
        {
            // The gold spend is reported before the pop-up opens.
            LocReporter.Gold("decome", "quest", "re-roll", changebleQuest.quest.quest.name, changeQuestPrice);
            popUpController.ChangeQuestsForCoins(changeQuestPrice);
        }
    }

    public void ChangeCurrentQuest()
    {
        // Relies on changebleQuest having been set by OnChangeQuestButtonClick; the quest is
        // replaced in place and the same entry is redrawn.
        playerQuests.playerQuests.ChangeQuest(changebleQuest.quest);
        changebleQuest.DisplayQuest();
        playerQuests.playerQuests.replaceQuest = true;
    }

    public void OnChangeQuestButtonClick(object sender, EventArgs args)
    {
        // Remembers which daily entry asked for a change, for ChangeCurrentQuest to use later.
        changebleQuest = sender as QuestDisplayer;
        TryChangeQuest();
        
    }
    
    public void ShowTimeToEnd(object sender, EventArgs args)
    {
        // Timer ticks are ignored while the panel is hidden.
        if (!gameObject.activeInHierarchy)
            return;
        // The sender carries the remaining seconds as a boxed int; for example, 3725 becomes a
        // TimeSpan of 1 h 2 min 5 s before formatting.
        var time = (int) sender;
        questsEndTimerTextPro.text = rightTime.ToReadableString(TimeSpan.FromSeconds(time));
    }
}
