/*
 * Keeps the player's regular quest slots and one star-points slot, advances them from gameplay
 * events and grants their rewards. Build, inventory and enemy-death events all go to OnEventCall,
 * which adds event values to matching quests and then compares completion before and after to
 * report each newly finished quest. Slot state is saved to PlayerPrefs as JSON keyed by quest ID
 * and rebound to questStorage entries in LoadData. A coroutine loop counts down a server-supplied
 * timer, downloads a fresh quest set into the same PlayerPrefs key, reloads it and then fetches
 * the next countdown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

using Random = UnityEngine.Random;

[System.Serializable]
public class PlayerQuestsController : MonoBehaviour
{
    /// <summary>
    /// Raised through OnAnyQuestChange; OnEventCall skips it when it returns early because no quest
    /// of the event's type is assigned.
    /// </summary>
    public event System.EventHandler OnQuestChangeEvent;
    /// <summary>
    /// Raised once per countdown tick with the boxed remaining seconds as the sender, so handlers
    /// read the time from sender rather than from this controller.
    /// </summary>
    public event System.EventHandler updateTimer;
    /// <summary>
    /// Raised after GetSecondsLeft has fetched the next countdown, which follows each download and
    /// reload.
    /// </summary>
    public event System.EventHandler allQuestsChanged;

    /// <summary>
    /// Source of every quest definition: LoadData rebinds saved slots to it by questID, and
    /// ChangeQuest and UpdateStarQuest draw replacements from it.
    /// </summary>
    public QuestStorage questStorage;
    public RewardsStorage rewardsStorage;

    public PlayerQuestsScriptableObject questsController;
    /// <summary>
    /// DownloadPlayerQuests writes the server response under this same key, so that response has to
    /// parse as AllQuestControllersData for LoadData.
    /// </summary>
    string saveKey = "QuestsData";

    [SerializeField]
    public List<QuestController> Quests;

    /// <summary>
    /// Each get builds a new list holding only the slots that have a quest, so indexes into it skip
    /// emptied slots and adding to it leaves Quests unchanged; the setter replaces the raw list.
    /// </summary>
    public List<QuestController> quests { get { return Quests.Where(q => !(q.quest == null)).ToList(); } set { Quests = value; } }
    /// <summary>
    /// Its progress is the running total of star points earned from rewarded quests.
    /// </summary>
    public QuestController starQuest;

    public Inventory inventory;
    public PlayerManager playerManager;
    public RestorableObjects restorableObjects;
    public PlotController plotController;
    public PlayerDiary playerDiary;
    string urlString = GameManager.webAddress;
    public bool replaceQuest;

    PlayerRewards playerRewards;

    const int QuestsCount = 3;

    Coroutine downloadQuests;
    Coroutine timerCoroutine;
    /// <summary>
    /// Starts at 0, so the first UpdateTimer pass downloads quests at once.
    /// </summary>
    int SecondsToRestartQuests;
    const int cooldown = 60;
    int currentCooldown;

    PlayerTechnologies technologies;
    ShoppingManager shoppingManager;
    string currentID;

    /// <summary>
    /// LoadData runs before currentID is read; that is fine because currentID is only used by
    /// DownloadPlayerQuests, which begins from Start.
    /// </summary>
    void Awake()
    {
        questsController.playerQuests = this;
        GetVariblesAndSubEvents();
        LoadData();
        GameManager gm = GameObject.FindObjectOfType<GameManager>();
        currentID = GameManager.currentID;
        shoppingManager = gm.GetComponent<ShoppingManager>();
    }

    /// <summary>
    /// Each of these sources must pass QuestEventArgs, or the subclass matching its questType,
    /// because OnEventCall reads questType and casts by it.
    /// </summary>
    void GetVariblesAndSubEvents()
    {
        GetComponent<PlayerTechnologies>().onBuildEvent += OnEventCall;
        plotController = GetComponent<PlotController>();
        technologies = GetComponent<PlayerTechnologies>();
        playerRewards = GetComponent<PlayerRewards>();
        inventory.questEvent += OnEventCall;
        PlayerAnimationsEvents[] eventsProviders = GetComponentsInChildren<PlayerAnimationsEvents>();

        foreach (PlayerAnimationsEvents someEventProvider in eventsProviders)
        {
            someEventProvider.OnEnemyDeadEvent += OnEventCall;
        }
    }

    void Start()
    {
        StartCoroutine(UpdateTimer());
    }

    /// <summary>
    /// IsDone is snapshotted for each filled slot before the event is applied, so the loop after
    /// the switch can tell which quests this event finished.
    /// </summary>
    public void OnEventCall(object sender, System.EventArgs args)
    {
        QuestEventArgs evnt = args as QuestEventArgs;
        var doneQuests = quests.Select(q => q.IsDone).ToList();
        // Each case selects quests by exact runtime type, so subclasses do not match, and adds the
        // event value to those whose target matches. Collect and craft quests match by itemID,
        // kill quests by enemy type, learn and build quests by technologyID, and restore quests by
        // object name.
        switch (evnt.questType)
        {
            case QuestType.Collect:
                CollectQuestEventArgs collectEvent = args as CollectQuestEventArgs;
                List<QuestController> collectQuests = quests.Where(quest => quest.quest.GetType() == typeof(CollectQuest) && quest.quest != null).ToList();
                if (collectQuests == null || collectQuests.Count == 0)
                    return;

                for (int i = 0; i < collectQuests.Count; i++)
                {
                    CollectQuest q = (CollectQuest)collectQuests[i].quest;
                    if (q.itemID == collectEvent.itemID)
                    {
                        collectQuests[i].progress += collectEvent.value;
                        // CheckChanges has an empty body, so completion is detected only by the
                        // IsDone comparison below. Progress is not capped: with countToDo 5,
                        // progress 4 and an event value of 3, progress becomes 7 and the quest is
                        // still done.
                        if (collectQuests[i].progress >= q.countToDo)
                            collectQuests[i].CheckChanges();
                    }
                }
                break;
            case QuestType.Kill:
                KillQuestEventArgs killEvent = args as KillQuestEventArgs;
                List<QuestController> killQuests = quests.Where(quest => quest.quest.GetType() == typeof(KillQuest)).ToList();
                if (killQuests == null || killQuests.Count == 0)
                    return;

                for (int i = 0; i < killQuests.Count; i++)
                {
                    KillQuest q = (KillQuest)killQuests[i].quest;
                    if (q.enemy == killEvent.enemyType)
                    {
                        killQuests[i].progress += killEvent.value;
                        if (killQuests[i].progress >= q.countToDo)
                            killQuests[i].CheckChanges();
                    }
                }
                break;
            case QuestType.Craft:
                CraftQuestEventArgs craftEvent = args as CraftQuestEventArgs;
                List<QuestController> craftQuests = quests.Where(quest => quest.quest.GetType() == typeof(CraftQuest)).ToList();
                if (craftQuests == null || craftQuests.Count == 0)
                    return;

                for (int i = 0; i < craftQuests.Count; i++)
                {
                    CraftQuest q = (CraftQuest)craftQuests[i].quest;
                    if (q.itemID == craftEvent.itemID)
                    {
                        craftQuests[i].progress += craftEvent.value;
                        if (craftQuests[i].progress >= q.countToDo)
                            craftQuests[i].CheckChanges();
                    }
                }
                break;
            case QuestType.Learn:
                TechQuestEventArgs learnEvent = args as TechQuestEventArgs;
                List<QuestController> learnQuests = quests.Where(quest => quest.quest.GetType() == typeof(LearnTechnologyQuest)).ToList();
                if (learnQuests == null || learnQuests.Count == 0)
                    return;

                for (int i = 0; i < learnQuests.Count; i++)
                {
                    LearnTechnologyQuest q = (LearnTechnologyQuest)learnQuests[i].quest;
                    if (q.technologyID == learnEvent.techID)
                    {
                        learnQuests[i].progress += learnEvent.value;
                        if (learnQuests[i].progress >= q.countToDo)
                            learnQuests[i].CheckChanges();
                    }
                }
                break;
            case QuestType.Build:
                TechQuestEventArgs buildEvent = args as TechQuestEventArgs;
                List<QuestController> buildQuests = quests.Where(quest => quest.quest.GetType() == typeof(BuildTechnologyQuest)).ToList();
                if (buildQuests == null || buildQuests.Count == 0)
                    return;

                for (int i = 0; i < buildQuests.Count; i++)
                {
                    BuildTechnologyQuest q = (BuildTechnologyQuest)buildQuests[i].quest;
                    if (q.technologyID == buildEvent.techID)
                    {
                        buildQuests[i].progress += buildEvent.value;
                        if (buildQuests[i].progress >= q.countToDo)
                            buildQuests[i].CheckChanges();
                    }
                }
                break;

            case QuestType.Restore:
                RestoreObjectQuestEventArgs restoreEvent = args as RestoreObjectQuestEventArgs;
                List<QuestController> restoreQuests = quests.Where(quest => quest.quest.GetType() == typeof(RestoreObjectQuest)).ToList();
                if (restoreQuests == null || restoreQuests.Count == 0)
                    return;

                for (int i = 0; i < restoreQuests.Count; i++)
                {
                    RestoreObjectQuest q = (RestoreObjectQuest)restoreQuests[i].quest;
                    if (q.objectToRestore == restoreEvent.ObjectName)
                    {
                        restoreQuests[i].progress += restoreEvent.value;
                        if (restoreQuests[i].progress >= q.countToDo)
                            restoreQuests[i].CheckChanges();
                    }
                }
                break;

            case QuestType.OpenCrate:
                // Open-crate quests have no target, so every assigned one advances by the event
                // value.
                QuestEventArgs OpenCrateEvent = evnt;
                List<QuestController> openQuests = quests.Where(quest => quest.quest.GetType() == typeof(OpenCrateQuest)).ToList();
                if (openQuests == null || openQuests.Count == 0)
                    return;

                for (int i = 0; i < openQuests.Count; i++)
                {
                    OpenCrateQuest q = (OpenCrateQuest)openQuests[i].quest;
                    openQuests[i].progress += OpenCrateEvent.value;
                    if (openQuests[i].progress >= q.countToDo)
                        openQuests[i].CheckChanges();
                }
                break;
        }

        // Relies on quests returning the filled slots in the same order as when doneQuests was
        // taken. A quest is reported only on the event that moves it from not done to done.
        for (int i = 0; i < doneQuests.Count; i++)
        {
            if (!doneQuests[i] && quests[i].IsDone)
            {
                LocReporter.Quests(quests[i].QuestName, QuestStatus.completed.ToString());
                // The reward is looked up here only to report the chest; the chest itself is
                // granted in GetRewardOfSpecificQuest.
                RewardContainter container = rewardsStorage.rewards.FirstOrDefault(r => r.id == quests[i].quest.rewardID);
                inventory.notificationEvent.Raise(NotificationType.CompleteQuest);
                playerDiary.InvokeQuestsCountCange();
                if(container!=null)
                LocReporter.Chests(container.name, ChestStatus.generate.ToString(), ChestSource.quest.ToString(), quests[i].QuestName);
            }
        }

        // Raised for every event that gets past the early returns, even when no target matched.
        OnAnyQuestChange();
    }

    /// <summary>
    /// Learn quests are completed only when their technology is learned or built, build and restore
    /// quests only when their target already exists.
    /// </summary>
    public void CheckReadyOrLearnedBuilds()
    {
        for (int i = 0; i < quests.Count; i++)
        {
            QuestController controller = quests[i];
            if (controller.quest == null) continue;
            if (controller.quest.GetType() == typeof(LearnTechnologyQuest))
            {
                int _tec = ((LearnTechnologyQuest)controller.quest).technologyID;
                // A learn quest also completes when the technology is already built. CompleteQuest
                // sets progress straight to countToDo and fires nothing, so callers raise
                // OnQuestChangeEvent afterwards.
                if (technologies.DoYouHaveThisLearning(_tec) || technologies.DoYouHaveThisBuilding(_tec))
                    controller.CompleteQuest();
                Debug.Log("You know what");
            }
            else if (controller.quest.GetType() == typeof(BuildTechnologyQuest))
            {
                if (technologies.DoYouHaveThisBuilding(((BuildTechnologyQuest)controller.quest).technologyID))
                    controller.CompleteQuest();
                continue;
            }
            else if (controller.quest.GetType() == typeof(RestoreObjectQuest))
            {
                if (restorableObjects.IsBuildDone(((RestoreObjectQuest)controller.quest).objectToRestore))
                    controller.CompleteQuest();
                continue;
            }

        }
    }

    public void OnAnyQuestChange()
    {
        if (OnQuestChangeEvent != null)
            OnQuestChangeEvent(this, new System.EventArgs());
    }

    #region QuestSerialization

    /// <summary>
    /// Only filled slots are written, so cleared slots are dropped and the next LoadData yields a
    /// shorter list. The quest ID is stored beside each controller's JSON because LoadData rebinds
    /// the quest reference by that ID.
    /// </summary>
    public void SaveQuests()
    {
        if (quests == null || starQuest == null) return;
        AllQuestControllersData data = new AllQuestControllersData();
        data.questsData = new List<QuestControllerData>();
        data.localID = "10";
        for (int i = 0; i < quests.Count; i++)
        {
            QuestControllerData someData = new QuestControllerData();
            someData.questID = quests[i].quest.questID;
            someData.questControllerData = JsonUtility.ToJson(quests[i]);
            data.questsData.Add(someData);
        }
        QuestControllerData starPointsQuestData = new QuestControllerData();
        starPointsQuestData.questID = starQuest.quest.questID;
        starPointsQuestData.questControllerData = JsonUtility.ToJson(starQuest);
        data.starQuest = starPointsQuestData;
        PlayerPrefs.SetString(saveKey, JsonUtility.ToJson(data));
    }

    /// <summary>
    /// With a saved or downloaded string, the slots are rebuilt in saved order; with none,
    /// QuestsCount fresh slots are created.
    /// </summary>
    public void LoadData()
    {
        string json = PlayerPrefs.GetString(saveKey, string.Empty);
        AllQuestControllersData allQuestsData = JsonUtility.FromJson<AllQuestControllersData>(json);
        if (json != string.Empty)
        {
            Quests = new List<QuestController>();
            int playerLevel = GetComponent<PlayerManager>().currentPlayerStats.playerCurrentLevel;
            playerLevel = Mathf.Clamp(playerLevel, 0, questStorage.quests.Max(q => q.level));
            for (int i = 0; i < allQuestsData.questsData.Count; i++)
            {
                Quests.Add(new QuestController());
                // The deserialized controller replaces the placeholder. Its quest is then swapped
                // for the storage entry with the saved questID, and is left as deserialized if no
                // entry matches.
                Quests[i] = JsonUtility.FromJson<QuestController>(allQuestsData.questsData[i].questControllerData);
                Quest storedQuest = questStorage.quests.FirstOrDefault(q => q.questID == allQuestsData.questsData[i].questID);
                if (storedQuest != null)
                {
                    Quests[i].quest = storedQuest;
                }
            }
            starQuest = JsonUtility.FromJson<QuestController>(allQuestsData.starQuest.questControllerData);
            // The star slot is rebound only to a StarPointsQuest with the saved ID. Otherwise it
            // falls back to the first StarPointsQuest in storage, creating the controller if the
            // saved data gave none.
            Quest quest = questStorage.quests.FirstOrDefault(q => q.questID == allQuestsData.starQuest.questID && q.GetType() == typeof(StarPointsQuest));
            if (quest == null)
            {
                if (starQuest == null)
                {
                    starQuest = new QuestController();
                }
                starQuest.quest = questStorage.quests.FirstOrDefault(q => q.GetType() == typeof(StarPointsQuest));
            }
            else
            {
                starQuest.quest = quest;
            }
            replaceQuest = allQuestsData.replaced;
        }
        else
        {
            InitQuests();
            for (int i = 0; i < Quests.Count; i++)
            {
                // Requires questStorage to hold at least QuestsCount quests: the fresh slots take
                // entries 0, 1 and 2 in order, whatever their type or level.
                Quests[i].quest = questStorage.quests[i];
            }
            questStorage.LoadData();
            starQuest.quest = questStorage.quests.FirstOrDefault(q => q.GetType() == typeof(StarPointsQuest));
            replaceQuest = false;
        }
    }

    /// <summary>
    /// Replaces the raw list through the quests setter, then adds empty controllers and a new empty
    /// star controller; the caller has to assign their quests.
    /// </summary>
    public void InitQuests()
    {
        quests = new List<QuestController>();
        for (int i = 0; i < QuestsCount; i++)
        {
            Quests.Add(new QuestController());
        }
        starQuest = new QuestController();
    }
    #endregion
    /// <summary>
    /// Adds star points and one chest (none for a rewardID with no entry), then clears the slot, or
    /// rolls a new quest if this was the star quest; the following rescan can complete new learn,
    /// build or restore quests at once.
    /// </summary>
    public void GetRewardOfSpecificQuest(QuestController quest)
    {
        if (!quest.IsDone) return;
        // This runs before the type check, so when quest is the star slot its own points are added
        // here and then reset to 0 by ClearQuest inside UpdateStarQuest.
        starQuest.progress += quest.quest.starPoints;
        string reward = rewardsStorage.rewards.FirstOrDefault(r=>r.id == quest.quest.rewardID)?.name;
        if (reward != null)
        {
            shoppingManager.AddChest(reward, false, 1);

            LocReporter.Chests(reward, ChestStatus.collect.ToString(), ChestSource.quest.ToString(), quest.QuestName);
        }
        LocReporter.Quests(quest.QuestName, QuestStatus.completed.ToString());
        // A regular slot is left empty rather than refilled, and it drops out of quests until a
        // later load or a ChangeQuest call gives it a quest.
        bool isStarQuest = quest.quest.GetType() == typeof(StarPointsQuest);
        if (isStarQuest)
        {
            UpdateStarQuest();
        }
        else
        {
            quest.ClearQuest();
        }
        playerDiary.InvokeQuestsCountCange();

        CheckReadyOrLearnedBuilds();
        OnAnyQuestChange();
    }

    /// <summary>
    /// Picks a random non-star quest that no filled slot already holds. That includes the quest
    /// being replaced, because the slot is cleared only after the candidates are chosen. The player
    /// level is clamped to 0 through the highest quest level, and the window uses the raw slot
    /// count: with 3 slots and level 4, it admits levels strictly between -2 and 10.
    /// </summary>
    public void ChangeQuest(QuestController quest)
    {
        int playerLevel = GetComponent<PlayerManager>().currentPlayerStats.playerCurrentLevel;
        playerLevel = Mathf.Clamp(playerLevel, 0, questStorage.quests.Max(q => q.level));
        List<Quest> allQuests = questStorage.quests.Where(
            q => q.GetType() != typeof(StarPointsQuest) &&
            quests.TrueForAll(someController => !(someController.quest.questID == q.questID))
            && q.level < playerLevel + Quests.Count * 2
            && q.level > playerLevel - Quests.Count * 2).ToList();
        LocReporter.Quests(quest.QuestName, QuestStatus.skipped.ToString());
        quest.ClearQuest();
        quest.quest = allQuests[UnityEngine.Random.Range(0, allQuests.Count)];
    }

    /// <summary>
    /// Picks at random among StarPointsQuests not held by a regular slot. The current star quest is
    /// not in quests, so it can be drawn again. ClearQuest also resets star progress to 0.
    /// </summary>
    public void UpdateStarQuest()
    {
        questStorage.LoadData();
        List<Quest> questsStarPoints = questStorage.quests.Where(q => q.GetType() == typeof(StarPointsQuest) &&
        quests.TrueForAll(someController => !(someController.quest.questID == q.questID))).ToList();
        starQuest.ClearQuest();
        starQuest.quest = questsStarPoints[Random.Range(0, questsStarPoints.Count)];
    }

    void OnApplicationPausea(bool pause)
    {
    }

    public void OnDestroy()
    {

    }

    void OnDisable()
    {
    }

    #region Download player quests

    /// <summary>
    /// Fires updateTimer and then decrements once per real-time second, unaffected by timeScale.
    /// For example, 180 seconds gives ticks reporting 180 down to 1, and then the download starts.
    /// </summary>
    public IEnumerator UpdateTimer()
    {
        while (true)
        {
            if (updateTimer != null)
            {
                updateTimer(SecondsToRestartQuests, new System.EventArgs());
            }
            SecondsToRestartQuests--;
            if (SecondsToRestartQuests <= 0)
            {
                break;
            }
            yield return new WaitForSecondsRealtime(1);
        }
        downloadQuests = StartCoroutine(DownloadPlayerQuests());
    }

    /// <summary>
    /// Waits 5 real seconds, reads the server's remaining seconds and adds cooldown: a reply of 120
    /// gives a 180-second countdown, and an unparsable reply gives 0 plus 60. It then restarts
    /// UpdateTimer, which closes the loop.
    /// </summary>
    public IEnumerator GetSecondsLeft()
    {
        string url = urlString + "quest-timer";
        yield return new WaitForSecondsRealtime(5);
        UnityWebRequest webRequest = UnityWebRequest.Get(url);
        System.DateTime lastTime = new System.DateTime();
        yield return webRequest.SendWebRequest();
        int.TryParse(webRequest.downloadHandler.text, out SecondsToRestartQuests);
        SecondsToRestartQuests += cooldown;
        if (allQuestsChanged != null)
        {
            allQuestsChanged(this, new System.EventArgs());
        }
        StartCoroutine(UpdateTimer());
    }

    /// <summary>
    /// On a network or HTTP error the stored string is kept, so LoadData reloads the previous save.
    /// In either case a generated report is sent for every filled slot, and the next timer fetch
    /// starts.
    /// </summary>
    IEnumerator DownloadPlayerQuests()
    {
        string url = urlString + "player-quests?localID=" + currentID;
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();

        if (!www.isNetworkError && !www.isHttpError)
        {
            PlayerPrefs.SetString(saveKey, www.downloadHandler.text);
        }
        LoadData();
        for (int i = 0; i < quests.Count; i++)
        {
            LocReporter.Quests(quests[i].QuestName, QuestStatus.generated.ToString());
        }

        StartCoroutine(GetSecondsLeft());
        downloadQuests = null;
    }
    #endregion

    public void OnApplicationPause(bool pause)
    {

    }
}
