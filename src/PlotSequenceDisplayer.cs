/*
 * Builds the plot quest panel: one entry for the active quest, then one locked entry for each
 * quest ID the controller reports as locked, plus the active quest's description. Each
 * QuestDisplayer gets its sprites, localized text and reward highlight through delegates
 * subscribed here. When a displayer raises its reward event, the controller completes the quest
 * and the panel and description are rebuilt.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlotSequenceDisplayer : MonoBehaviour
{
    public PlayerQuestsScriptableObject playerQuests;
    public QuestStorage questStorage;
    public RewardsStorage rewards;
    public SpriteAtlasContainer atlases;
    public LocalizationDictionary localization;
    public DiaryStorage diaryStorage;


    public GameObject linearQuestPrefab;
    public GameObject lockedQuestPrefab;

    public Transform container;
    public Sprite defaultIconForQuests;
    public Sprite commonHighlight;
    public Sprite rareHighlight;
    public Sprite epicHighlight;
    public Sprite legendaryHighlight;

    public ShowQuestDescription questDesc;

    PlotSequenceController plotController;

    /// <summary>
    /// Reads the controller from the shared scriptable object, which the controller's Start fills
    /// in. The object must already hold the controller when this runs.
    /// </summary>
    private void Awake()
    {
        plotController = playerQuests.sequenceController;
    }

    public void OnEnable()
    {
        LoadPannel();
        questDesc.SetQuest(plotController.currentQuest.QuestID);
    }

    public void ClearContainer()
    {
        // Destroy takes effect at the end of the frame, so childCount does not shrink during the
        // loop and every child is reached.
        for (int i = 0; i < container.childCount; i++)
        {
            Destroy(container.GetChild(i).gameObject);
        }
    }

    public void LoadPannel()
    {
        ClearContainer();
        SetMainQuest();
        SetLockedQuests();
    }

    public void SetMainQuest()
    {
        GameObject quest = Instantiate(linearQuestPrefab, container);
        QuestDisplayer questScript = quest.GetComponent<QuestDisplayer>();
        questScript.quest = plotController.currentQuest;
        SubQuestDisplayer(questScript);
        questScript.DisplayQuest();
    }

    public void SetLockedQuests()
    {
        List<QuestController> lockedQuests = GetQuests();
        for (int i = 0; i < lockedQuests.Count; i++)
        {
            GameObject quest = Instantiate(lockedQuestPrefab, container);
            QuestDisplayer questScript = quest.GetComponent<QuestDisplayer>();
            questScript.quest = lockedQuests[i];
            SubQuestDisplayer(questScript);
            questScript.DisplayQuest();
        }
    }

    /// <summary>
    /// Each displayer, active or locked, gets the same set of handlers, so all entries resolve
    /// sprites and text the same way.
    /// </summary>
    public void SubQuestDisplayer(QuestDisplayer quest)
    {
        quest.getItemSpriteEvent += GetItemSprite;
        quest.getRewardEvent += GetPlotReward;
        quest.getEnemySpriteEvent += GetEnemySprite;
        quest.getBoxSpriteEvent += GetBoxSprite;
        quest.getlocalizedName += GetLocalizedQuestName;
        quest.getlocalizedDesc += GetLocalizedQuestDescription;
        quest.getBuildSpriteEvent += GetBuildSprite;
        quest.getHighlightSpriteEvent += GetReadyHighlight;
        quest.getRestoreSpriteEvent += GetRestoreSprite;
        quest.getNoteSpriteEvent += GetNoteImage;
    }

    /// <summary>
    /// Wraps each locked ID in a new QuestController. IDs not found in questStorage are dropped, so
    /// the result can be shorter than the ID list.
    /// </summary>
    public List<QuestController> GetQuests()
    {
        List<int> availableQuests = plotController.GetLockedQuestsID();
        List<QuestController> openedQuests = new List<QuestController>();

        for (int i = 0; i < availableQuests.Count; i++)
        {
            Quest foundQuest = questStorage.quests.FirstOrDefault(q => q.questID == availableQuests[i]);
            if (foundQuest != null)
                openedQuests.Add(new QuestController(foundQuest));
        }
        return openedQuests;
    }

    /// <summary>
    /// Each sprite getter falls back to defaultIconForQuests when the atlas returns null.
    /// </summary>
    public Sprite GetItemSprite(int id)
    {
        Sprite s = atlases.GetItemSpriteById(id);
        return s == null ? defaultIconForQuests : s;
    }

    public Sprite GetEnemySprite(string enemyName)
    {
        Sprite s = atlases.GetEnemySprite(enemyName);
        return s == null ? defaultIconForQuests : s;
    }

    public Sprite GetBoxSprite(int id)
    {
        // ID 101 skips the atlas and gets the default icon.
        if (id == 101)
            return defaultIconForQuests;
        Sprite s = atlases.GetBoxSprite(id);
        return s == null ? defaultIconForQuests : s;
    }

    public Sprite GetBuildSprite(int id)
    {
        Sprite s = atlases.GetTechnologySpriteById(id);
        return s == null ? defaultIconForQuests : s;
    }

    public Sprite GetRestoreSprite(string name)
    {
        Sprite s = atlases.GetRestoreObjectSprite(name);
        return s == null ? defaultIconForQuests : s;
    }

    /// <summary>
    /// The id is a reward id; an unknown id gets the default icon.
    /// </summary>
    public Sprite GetReadyHighlight(int id)
    {
        RewardContainter reward = rewards.rewards.FirstOrDefault(r => r.id == id);
        if (reward == null)
            return defaultIconForQuests;
        // Maps the reward's chest tier to its highlight sprite; any other tier gets the default
        // icon.
        switch (reward.chest)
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

    public Sprite GetNoteImage(int id)
    {
        // diaryDictionary is indexed directly, so the note ID must be one of its keys.
        Sprite s = atlases.GetSpriteByName(diaryStorage.diaryDictionary[id].noteIcon);
        return s == null ? defaultIconForQuests : s;
    }

    /// <summary>
    /// Rebuilds after CompleteQuest so the panel and description show whichever quest is active
    /// after it.
    /// </summary>
    public void GetPlotReward(object sender, System.EventArgs args)
    {
        plotController.CompleteQuest();
        LoadPannel();
        questDesc.SetQuest(plotController.currentQuest.QuestID);
    }

    public string GetLocalizedQuestName(string name)
    {
        // Passes "not localized" as the fallback argument to the lookup.
        return localization.GetLocalizedValueName(name, "not localized");
    }

    public string GetLocalizedQuestDescription(string name)
    {
        return localization.GetLocalizedValueDescription(name, "not localized");
    }
}
