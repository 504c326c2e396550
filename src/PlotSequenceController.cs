/*
 * Tracks the player's single active plot quest and moves it through ordered quest sequences.
 * Inventory, animation and ship-build events all arrive at OnEventCall. It adds progress when an
 * event matches the active quest's type and target, and reports completion once. CompleteQuest
 * pays the chest reward and moves to the next quest in the same sequence; after a sequence's last
 * quest it moves to the lowest-ID sequence still marked Opened. UpdateSeequences opens sequences
 * by diary note ID, and quest progress plus sequence states round-trip as JSON through Load and
 * Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class PlotSequenceController : MonoBehaviour
{
    public QuestStorage questStorage;
    public QuestSequences questSequences;
    public RestorableObjects restorableObjects;

    public RewardsStorage rewardsStorage;

    public PlayerDiary playerDiary;
    public PlayerQuestsScriptableObject playerQuests;
    public PlayerShipStuffStorage stuffStorage;

    /// <summary>
    /// Holds one state (Closed, Opened or Done) per sequence, matched by sequenceID. GetNextSeeq
    /// replaces this list with a copy sorted by sequenceID, and Load replaces it with the saved
    /// list.
    /// </summary>
    public List<OpenedSequence> openedSequences;
    /// <summary>
    /// Raised by OnAnyQuestChange after each event that passes the type check and after a reward,
    /// so listeners can refresh.
    /// </summary>
    public event EventHandler OnQuestChangeEvent;
    
    [HideInInspector]
    public QuestController currentQuest;
    PlayerRewards playerRewards;
    Inventory inventory;
    ShoppingManager shoppingManager;

    /// <summary>
    /// PlayerPrefs key that Load reads the saved JSON from.
    /// </summary>
    string playerPlotSeq = "PlotSeq";

    /// <summary>
    /// Links the shared scriptable objects back to this controller and subscribes to the inventory
    /// and to every child PlayerAnimationsEvents. It then restores saved state and checks whether
    /// the restored quest is already met.
    /// </summary>
    private void Start()
    {
        playerQuests.sequenceController = this;
        playerDiary.plotSeequenceController = this;
        playerRewards = GetComponent<PlayerRewards>();
        inventory = GetComponent<Inventory>();
        inventory.questEvent += OnEventCall;
        PlayerAnimationsEvents[] playerAnimationsEvents = GetComponentsInChildren<PlayerAnimationsEvents>();
        shoppingManager = FindObjectOfType<ShoppingManager>();
        foreach (PlayerAnimationsEvents eventsProvider in playerAnimationsEvents)
        {
            eventsProvider.OnEnemyDeadEvent += OnEventCall;
        }
        // Load must run before CheckQuestIsDone, so the check sees the restored quest rather than
        // the inspector default.
        Load();
        CheckQuestIsDone();
        playerDiary.InvokeQuestsCountCange();
    }

    /// <summary>
    /// Build events are subscribed on enable and removed on disable, so they stop arriving while
    /// the component is disabled.
    /// </summary>
    private void OnEnable()
    {
        stuffStorage.buildEventHandler += OnEventCall;
    }

    private void OnDisable()
    {
        stuffStorage.buildEventHandler -= OnEventCall;
    }

    /// <summary>
    /// Every case follows one pattern. It returns if the active quest's exact runtime type differs
    /// from the case's quest type. Otherwise it adds the event value to progress only when the
    /// event target (item, enemy, technology, object, speaker or note) equals the quest's, and
    /// calls CheckChanges once progress reaches countToDo. Example: a KillQuest with countToDo 5
    /// and progress 4 gets a matching kill of value 1, reaches 5 and calls CheckChanges.
    /// </summary>
    public void OnEventCall(object sender, EventArgs args)
    {
        if (currentQuest.quest == null)
            return;

        // Captured before progress changes, so completion is reported only on the step from not
        // done to done and not again on later events.
        bool wasDone = currentQuest.IsDone;

        // Args are first cast to the QuestEventArgs base; each case then casts to its own subtype,
        // chosen by questType.
        QuestEventArgs eventArgs = args as QuestEventArgs;
        switch (eventArgs.questType)
        {
            case QuestType.Collect:
                CollectQuestEventArgs collectEvArgs = eventArgs as CollectQuestEventArgs;
                // GetType is an exact comparison, so an instance of a subclass of the expected
                // quest type does not match.
                if (currentQuest.quest.GetType() != typeof(CollectQuest))
                    return;
                CollectQuest collectQuest = currentQuest.quest as CollectQuest;
                if (collectQuest.itemID == collectEvArgs.itemID)
                {
                    currentQuest.progress += collectEvArgs.value;
                    if (currentQuest.progress >= collectQuest.countToDo)
                        currentQuest.CheckChanges();
                }
                break;
            case QuestType.Kill:
                KillQuestEventArgs killEvArgs = eventArgs as KillQuestEventArgs;
                if (currentQuest.quest.GetType() != typeof(KillQuest))
                    return;
                KillQuest killQuest = currentQuest.quest as KillQuest;
                if (killQuest.enemy == killEvArgs.enemyType)
                {
                    currentQuest.progress += killEvArgs.value;
                    if (currentQuest.progress >= killQuest.countToDo)
                        currentQuest.CheckChanges();
                }
                break;
            case QuestType.Craft:
                CraftQuestEventArgs craftEvArgs = eventArgs as CraftQuestEventArgs;
                if (currentQuest.quest.GetType() != typeof(CraftQuest))
                    return;
                CraftQuest craftQuest = currentQuest.quest as CraftQuest;
                if (craftQuest.itemID == craftEvArgs.itemID)
                {
                    currentQuest.progress += craftEvArgs.value;
                    if (currentQuest.progress >= craftQuest.countToDo)
                        currentQuest.CheckChanges();
                }
                break;
            case QuestType.Learn:
                TechQuestEventArgs learnTechArgs = eventArgs as TechQuestEventArgs;
                if (currentQuest.quest.GetType() != typeof(LearnTechnologyQuest))
                    return;
                LearnTechnologyQuest learnTechnologyQuest = currentQuest.quest as LearnTechnologyQuest;
                if (learnTechnologyQuest.technologyID == learnTechArgs.techID)
                {
                    currentQuest.progress += learnTechArgs.value;
                    if (currentQuest.progress >= learnTechnologyQuest.countToDo)
                        currentQuest.CheckChanges();
                }
                break;
            case QuestType.Build:
                TechQuestEventArgs buildTechArgs = eventArgs as TechQuestEventArgs;
                if (currentQuest.quest.GetType() != typeof(BuildTechnologyQuest))
                    return;
                BuildTechnologyQuest buildTechnologyQuest = currentQuest.quest as BuildTechnologyQuest;
                if (buildTechnologyQuest.technologyID == buildTechArgs.techID)
                {
                    currentQuest.progress += buildTechArgs.value;
                    if (currentQuest.progress >= buildTechnologyQuest.countToDo)
                        currentQuest.CheckChanges();
                }
                break;
            case QuestType.OpenCrate:
                QuestEventArgs crateArgs = eventArgs;
                if (currentQuest.quest.GetType() != typeof(OpenCrateQuest))
                    return;
                OpenCrateQuest openCrateQuest = currentQuest.quest as OpenCrateQuest;
                // OpenCrate has no target to match, so any crate event adds its value.
                currentQuest.progress += crateArgs.value;
                if (currentQuest.progress >= openCrateQuest.countToDo)
                    currentQuest.CheckChanges();
                break;
            case QuestType.Restore:
                RestoreObjectQuestEventArgs restoreEvArgs = eventArgs as RestoreObjectQuestEventArgs;
                if (currentQuest.quest.GetType() != typeof(RestoreObjectQuest))
                    return;
                RestoreObjectQuest restoreQuest = currentQuest.quest as RestoreObjectQuest;
                if (restoreQuest.objectToRestore == restoreEvArgs.ObjectName)
                {
                    currentQuest.progress += restoreEvArgs.value;
                    if (currentQuest.progress >= restoreQuest.countToDo)
                    {
                        currentQuest.CheckChanges();
                    }
                }
                break;
            case QuestType.Speak:
                SpeakQuestEventArgs speakEvArgs = eventArgs as SpeakQuestEventArgs;
                if (currentQuest.quest.GetType() != typeof(SpeakQuest))
                    return;
                SpeakQuest speakQuest = currentQuest.quest as SpeakQuest;
                if (speakQuest.speaker == speakEvArgs.speaker)
                {
                    currentQuest.progress += speakEvArgs.value;
                    if (currentQuest.progress >= speakQuest.countToDo)
                    {
                        currentQuest.CheckChanges();
                    }
                }
                break;
            case QuestType.FindDairy:
                FindDairyNoteEventArgs dairyEvArgs = eventArgs as FindDairyNoteEventArgs;
                if (currentQuest.quest.GetType() != typeof(FindDairyNoteQuest))
                    return;
                FindDairyNoteQuest dairyQuest = currentQuest.quest as FindDairyNoteQuest;
                if (dairyQuest.noteID == dairyEvArgs.noteID)
                {
                    currentQuest.progress += dairyEvArgs.value;
                    if (currentQuest.progress >= dairyQuest.countToDo)
                        currentQuest.CheckChanges();
                }
                break;
            default:
                break;
        }

        // On completion it reports the quest, refreshes the diary quest count and raises the
        // CompleteQuest notification. When the quest's rewardID names a reward container, it also
        // reports a chest as generated.
        if (!wasDone && currentQuest.IsDone)
        {
            LocReporter.Quests(currentQuest.QuestName, QuestStatus.completed.ToString());
            RewardContainter chests = rewardsStorage.rewards.FirstOrDefault(r => r.id == currentQuest.quest.rewardID);
            playerDiary.InvokeQuestsCountCange();
            inventory.notificationEvent.Raise(NotificationType.CompleteQuest);
            if(chests != null)
                LocReporter.Chests(chests.name, ChestStatus.generate.ToString(), ChestSource.quest.ToString(),currentQuest.QuestName);
        }
        // Fires even when the event target did not match, as long as the quest type did.
        OnAnyQuestChange();
    }

    public void OnAnyQuestChange()
    {
        if (OnQuestChangeEvent != null)
            OnQuestChangeEvent(this, new EventArgs { });
    }

    /// <summary>
    /// Does nothing unless a quest is active and done. After the reward it finds the first sequence
    /// containing the quest ID. Example: with questsIDs [3, 7, 9], quest 7 moves to 9. Finishing
    /// quest 9 marks the sequence Done, then starts the first quest of the next Opened sequence, or
    /// clears the quest when none is open. A quest that belongs to no sequence is left in place
    /// after the reward.
    /// </summary>
    public void CompleteQuest()
    {
        if (currentQuest.QuestID == -1 || !currentQuest.IsDone)
            return;

        GetReward();

        QuestsSequence seeq = questSequences.questSequences
            .FirstOrDefault(s => s.questsIDs.Any(qID => qID == currentQuest.QuestID));
        if (seeq != null)
        {
            if (seeq.questsIDs.Last() == currentQuest.QuestID)
            {
                // openedSequences must hold an entry for this sequence's ID.
                OpenedSequence opSeeq = openedSequences.FirstOrDefault(s => s.sequenceID == seeq.ID);
                opSeeq.state = QuestSequenceState.Done;
                // Marking the sequence Done first means GetNextSeeq, which looks only for Opened
                // entries, cannot return the sequence just finished.
                seeq = GetNextSeeq();
                if (seeq == null)
                {
                    currentQuest.ClearQuest();
                    playerDiary.InvokeQuestsCountCange();
                    return;
                }
                ClearAndSetQuestByID(seeq.questsIDs[0]);
            }
            else
            {
                // Index + 1 stays in range because the case where this is the last ID is handled
                // above.
                ClearAndSetQuestByID(seeq.questsIDs[seeq.questsIDs.IndexOf(currentQuest.QuestID) + 1]);
            }
        }
        playerDiary.InvokeQuestsCountCange();
    }
    
    /// <summary>
    /// Clears the old quest state before assigning the stored quest with this ID and reporting it
    /// as generated. It then checks whether the new quest is already met. A quest with ID 1 is
    /// completed at once.
    /// </summary>
    public void ClearAndSetQuestByID(int id)
    {
        
        currentQuest.ClearQuest();
        currentQuest.quest = questStorage.quests.FirstOrDefault(q => q.questID == id);
        LocReporter.Quests(currentQuest.QuestName, QuestStatus.generated.ToString());
        CheckQuestIsDone();
        if (currentQuest.QuestID == 1)
        {
            currentQuest.CompleteQuest();
        }
    }

    /// <summary>
    /// Sorts openedSequences by sequenceID and stores the result, so "next" means the lowest
    /// sequence ID still Opened, not the order in which sequences were opened. Example: {5: Opened,
    /// 2: Done, 4: Opened} gives sequence 4. Returns null when nothing is Opened.
    /// </summary>
    public QuestsSequence GetNextSeeq()
    {
        openedSequences = openedSequences
            .OrderBy(s => s.sequenceID).ToList();
        OpenedSequence firstOpened = openedSequences
            .FirstOrDefault(s => s.state == QuestSequenceState.Opened);
        if (firstOpened == null)
            return null;
        return questSequences.questSequences
            .FirstOrDefault(s => s.ID == firstOpened.sequenceID);
    }
    
    /// <summary>
    /// Handles the two quest types whose goal can already be met before any event: a
    /// RestoreObjectQuest whose object restorableObjects reports as built, and a FindDairyNoteQuest
    /// whose note is already in the diary. Either one completes the quest and reports completion
    /// and the chest, matching the reporting in OnEventCall.
    /// </summary>
    public void CheckQuestIsDone()
    {
        if (currentQuest.quest == null)
            return;
        if(currentQuest.quest.GetType() == typeof(RestoreObjectQuest) && restorableObjects.IsBuildDone((currentQuest.quest as RestoreObjectQuest).objectToRestore)) 
        {
            currentQuest.CompleteQuest();
            LocReporter.Quests(currentQuest.QuestName, QuestStatus.completed.ToString());
            RewardContainter chests = rewardsStorage.rewards.FirstOrDefault(r => r.id == currentQuest.quest.rewardID);
            if (chests != null)
                LocReporter.Chests(chests.name, ChestStatus.generate.ToString(), ChestSource.quest.ToString(), currentQuest.QuestName);
        }

        if (currentQuest.quest.GetType() == typeof(FindDairyNoteQuest) && playerDiary.playerDiary.diaryNotes.Any(n => n.noteID == (currentQuest.quest as FindDairyNoteQuest).noteID)) 
        {
            currentQuest.CompleteQuest();
            LocReporter.Quests(currentQuest.QuestName, QuestStatus.completed.ToString());
            RewardContainter chests = rewardsStorage.rewards.FirstOrDefault(r => r.id == currentQuest.quest.rewardID);
            if (chests != null)
                LocReporter.Chests(chests.name, ChestStatus.generate.ToString(), ChestSource.quest.ToString(), currentQuest.QuestName);
        }
    }

    /// <summary>
    /// The reward is looked up by rewardID and added as one chest through the shopping manager; a
    /// rewardID with no entry gives no chest.
    /// </summary>
    public void GetReward()
    {
        if (!currentQuest.IsDone)
            return;
        //get reward 
        int questID = currentQuest.quest.questID;
        Quest newQuest = null;
        // The null-conditional leaves reward null when no container has this rewardID, which skips
        // both the report and the chest.
        string reward = rewardsStorage.rewards.FirstOrDefault(r => r.id == currentQuest.quest.rewardID)?.name;
        if (reward != null)
        {
            // The chest is reported as collected, with the quest as its source, before one chest
            // is added through the shopping manager.
            LocReporter.Chests(reward, ChestStatus.collect.ToString(), ChestSource.quest.ToString(), currentQuest.QuestName);
            shoppingManager.AddChest(reward, false, 1);
        }

        if (newQuest == null)
        {
            OnAnyQuestChange();
            return;
        }

        currentQuest.quest = newQuest;
    }

    /// <summary>
    /// Opens the sequence linked to this diary note ID; a sequence already Opened or Done keeps its
    /// state. If no quest is active, CheckQuestUpdate then starts the first quest of the lowest
    /// Opened sequence. A sequence with this noteID and a matching openedSequences entry must
    /// exist.
    /// </summary>
    public void UpdateSeequences(int noteID)
    {
        QuestsSequence seequence = questSequences.questSequences.FirstOrDefault(s => s.noteID == noteID);
        OpenedSequence opSeq = openedSequences.FirstOrDefault(s => s.sequenceID == seequence.ID);
        if (opSeq.state == QuestSequenceState.Closed)
        {
            opSeq.state = QuestSequenceState.Opened;
        }
        CheckQuestUpdate();
    }

    /// <summary>
    /// Acts only when no quest is active (QuestID -1), so opening a sequence never replaces a quest
    /// in progress.
    /// </summary>
    public void CheckQuestUpdate()
    {
        if (currentQuest.QuestID != -1)
            return;
        QuestsSequence nextSeeq = GetNextSeeq();
        if (nextSeeq == null)
            return;
        ClearAndSetQuestByID(nextSeeq.questsIDs[0]);
    }

    /// <summary>
    /// Restores in two stages. The outer JSON fills PlayerPlotSequenceData, whose
    /// questControllerData string is itself JSON and is written onto currentQuest. The quest
    /// reference is then looked up again in questStorage by the saved questID; an ID missing from
    /// storage leaves quest null. A missing or empty key keeps the inspector values.
    /// </summary>
    void Load()
    {
        string json = PlayerPrefs.GetString(playerPlotSeq, string.Empty);
        if (json != string.Empty)
        {
            PlayerPlotSequenceData ppsd = new PlayerPlotSequenceData();
            JsonUtility.FromJsonOverwrite(json, ppsd);
            // FromJsonOverwrite fills the existing currentQuest instance rather than creating a
            // new one, so other references to it stay valid.
            JsonUtility.FromJsonOverwrite(ppsd.questControllerData, currentQuest);
            Debug.Log(ppsd.questControllerData + " " + currentQuest.progress);
            currentQuest.quest = questStorage.quests.FirstOrDefault(q => q.questID == ppsd.questID);
            openedSequences = ppsd.openedSequences;
        }
    }

    /// <summary>
    /// Produces the JSON that Load reads: the quest controller is serialized into its own JSON
    /// string nested in the outer object. questID is stored separately so Load can look the quest
    /// up again. It returns the string and does not write PlayerPrefs.
    /// </summary>
    public string Save()
    {
        return JsonUtility.ToJson(new PlayerPlotSequenceData()
        {
            localID = GameManager.currentID,
            questID = currentQuest.QuestID,
            questControllerData = JsonUtility.ToJson(currentQuest),
            openedSequences = openedSequences
        });
    }

    /// <summary>
    /// Lists quest IDs the player cannot start yet: quests after the current one in its sequence,
    /// then every quest of each other Opened sequence. Example: current sequence [3, 7, 9] at quest
    /// 7, plus another Opened sequence [12, 13], gives [9, 12, 13]. When the active quest is in no
    /// sequence, the list is empty.
    /// </summary>
    public List<int> GetLockedQuestsID()
    {
        List<int> locket = new List<int>();

        QuestsSequence currentSeq = questSequences.questSequences
            .FirstOrDefault(s => s.questsIDs.Any(qID => qID == currentQuest.QuestID));

        if (currentSeq != null)
        {
            int indOfCur = currentSeq.questsIDs.IndexOf(currentQuest.quest.questID);
            for (int i = 0; i < currentSeq.questsIDs.Count; i++)
            {
                if (i > indOfCur)
                {
                    locket.Add(currentSeq.questsIDs[i]);
                }
            }

            List<OpenedSequence> otherSeqs = openedSequences.Where(s => s.state == QuestSequenceState.Opened && s.sequenceID != currentSeq.ID).ToList();
            if (otherSeqs != null)
            {
                List<QuestsSequence> otherSequences = questSequences.questSequences.Where(s => otherSeqs.Any(inS => inS.sequenceID == s.ID) && s.ID != currentSeq.ID)
                    .ToList();

                if (otherSequences != null)
                {
                    for (int i = 0; i < otherSequences.Count; i++)
                    {
                        for (int j = 0; j < otherSequences[i].questsIDs.Count; j++)
                        {
                            locket.Add(otherSequences[i].questsIDs[j]);
                        }
                    }
                }
            }
        }
        return locket;
    }
}
