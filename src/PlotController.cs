/*
 * Drives the storyline quest held in currentQuest. Quest events from the inventory and from child
 * animation-event components arrive at OnEventCall. It adds to progress when an event matches the
 * active quest's exact type and target, and calls CheckChanges once countToDo is reached.
 * GetReward pays out a finished quest with star points, a reward and a dialog, then moves to the
 * next quest in plotStorage order. CheckQuestIsDone completes technology and restore quests whose
 * goal is already met. OnQuestChangeEvent is raised after processed events, at start, and after
 * rewards, so listeners can refresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;




public class PlotController : MonoBehaviour
{
    public static string SaveKey = "QuestsData";

    public QuestSequences questSeequencesStorage;
    public QuestController currentQuest;
    public QuestStorage plotStorage;
    public RestorableObjects restorableObjects;
    public PlotQuestsSO plotQuestsSO;
    public RewardsStorage rewardsStorage;
    public DialogsStorage dialogs;
    public Inventory inventory;
    public PlayerTechnologies technologies;
    public event System.EventHandler OnQuestChangeEvent;
    public event PlayDialogDelegate showDialog;
    private PlayerQuestsController playerQuestsController;
    private PlayerRewards playerRewards;

    void Awake()
    {
        playerRewards = GetComponent<PlayerRewards>();
        playerQuestsController = GetComponent<PlayerQuestsController>();
        // Quest progress events come from two sources, the inventory's questEvent and enemy-death
        // events from every PlayerAnimationsEvents under this object. Both feed the same handler.
        inventory.questEvent += OnEventCall;
        var playerAnimationEvents = GetComponentsInChildren<PlayerAnimationsEvents>();
        foreach (var evt in playerAnimationEvents)
        { 
            evt.OnEnemyDeadEvent += OnEventCall;
        }

        // Gives the quest asset a back-reference to this controller.
        plotQuestsSO.plotController = this;
    }
    private void Start()
    {
        // Loading comes first, so the done-check runs against the restored quest. The change event
        // then lets listeners draw the starting state.
        LoadData();
        CheckQuestIsDone();
        OnAnyQuestChange();
    }

    public void OnEventCall(object sender, System.EventArgs args)
    {
        // Events that arrive while no quest is active are dropped, and no change event is raised
        // for them.
        if (currentQuest.quest == null) return;
        var eventArgs = args as QuestEventArgs;
        // The event's questType picks the branch. Each branch casts the arguments to that type's
        // args class and gives up unless the active quest is exactly the matching quest class.
        // When the target matches, it adds the event's value to progress. For example, a collect
        // quest with countToDo 10 at progress 8 that receives value 3 reaches 11, which triggers
        // CheckChanges and a CompleteQuest notification.
        switch (eventArgs.questType)
        {
            case QuestType.Collect:
                CollectQuestEventArgs collectQuestEvent = args as CollectQuestEventArgs;
                // GetType equality leaves out subclasses of the quest class. A mismatch returns
                // before OnAnyQuestChange, so no change event fires.
                if (currentQuest.quest.GetType() != typeof(CollectQuest)) return;
                CollectQuest collectQuest = currentQuest.quest as CollectQuest;
                if (collectQuest.itemID == collectQuestEvent.itemID)
                {
                    currentQuest.progress += collectQuestEvent.value;
                    // The check is at-or-above, so overshooting the target still completes the
                    // quest.
                    if (currentQuest.progress >= collectQuest.countToDo)
                    {
                        currentQuest.CheckChanges();
                        inventory.notificationEvent.Raise(NotificationType.CompleteQuest);
                    }
                }
                break;
            case QuestType.Kill:
                KillQuestEventArgs killQuestEvent = args as KillQuestEventArgs;
                if (currentQuest.quest.GetType() != typeof(KillQuest)) return;
                KillQuest killQuest = currentQuest.quest as KillQuest;
                if (killQuest.enemy == killQuestEvent.enemyType)
                {
                    currentQuest.progress += killQuestEvent.value;
                    if (currentQuest.progress >= killQuest.countToDo)
                    {
                        currentQuest.CheckChanges();
                        inventory.notificationEvent.Raise(NotificationType.CompleteQuest);
                    }
                }
                break;
            case QuestType.Craft:
                CraftQuestEventArgs craftQuestEvent = args as CraftQuestEventArgs;
                if (currentQuest.quest.GetType() != typeof(CraftQuest)) return;
                CraftQuest craftQuest = currentQuest.quest as CraftQuest;
                if (craftQuest.itemID == craftQuestEvent.itemID)
                {
                    currentQuest.progress += craftQuestEvent.value;
                    if (currentQuest.progress >= craftQuest.countToDo)
                    {
                        currentQuest.CheckChanges();
                        inventory.notificationEvent.Raise(NotificationType.CompleteQuest);
                    }
                }
                break;
            case QuestType.Learn:
                TechQuestEventArgs learnQuestEvent = args as TechQuestEventArgs;
                if (currentQuest.quest.GetType() != typeof(LearnTechnologyQuest)) return;
                LearnTechnologyQuest learnQuest = currentQuest.quest as LearnTechnologyQuest;
                if (learnQuest.technologyID == learnQuestEvent.techID)
                {
                    currentQuest.progress += learnQuestEvent.value;
                    if (currentQuest.progress >= learnQuest.countToDo)
                    {
                        currentQuest.CheckChanges();
                        inventory.notificationEvent.Raise(NotificationType.CompleteQuest);
                    }
                }
                break;
            case QuestType.Build:
                // Build events use the same TechQuestEventArgs as Learn events, and are told apart
                // only by questType.
                TechQuestEventArgs buildQuestEvent = args as TechQuestEventArgs;
                if (currentQuest.quest.GetType() != typeof(BuildTechnologyQuest)) return;
                BuildTechnologyQuest buildQuest = currentQuest.quest as BuildTechnologyQuest;
                if (buildQuest.technologyID == buildQuestEvent.techID)
                {
                    currentQuest.progress += buildQuestEvent.value;
                    if (currentQuest.progress >= buildQuest.countToDo)
                    {
                        currentQuest.CheckChanges();
                        inventory.notificationEvent.Raise(NotificationType.CompleteQuest);
                    }
                }
                break;
            case QuestType.OpenCrate:
                // Crate quests have no target to match, so any OpenCrate event adds its value.
                QuestEventArgs openQuestEvent = eventArgs;
                if (currentQuest.quest.GetType() != typeof(OpenCrateQuest)) return;
                OpenCrateQuest openQuest = currentQuest.quest as OpenCrateQuest;
                currentQuest.progress += openQuestEvent.value;
                if (currentQuest.progress >= openQuest.countToDo)
                {
                    currentQuest.CheckChanges();
                    inventory.notificationEvent.Raise(NotificationType.CompleteQuest);
                }
                break;
            case QuestType.Restore:
                RestoreObjectQuestEventArgs restoreQuestEvent = args as RestoreObjectQuestEventArgs;
                if (currentQuest.quest.GetType() != typeof(RestoreObjectQuest)) return;
                RestoreObjectQuest restoreQuest = currentQuest.quest as RestoreObjectQuest;
                if (restoreQuest.objectToRestore == restoreQuestEvent.ObjectName)
                {
                    currentQuest.progress += restoreQuestEvent.value;
                    if (currentQuest.progress >= restoreQuest.countToDo)
                    {
                        currentQuest.CheckChanges();
                        inventory.notificationEvent.Raise(NotificationType.CompleteQuest);
                    }
                }
                break;
            case QuestType.Speak:
                    SpeakQuestEventArgs speakQuestEvent = args as SpeakQuestEventArgs;
                if (currentQuest.quest.GetType() != typeof(SpeakQuest)) return;
                SpeakQuest speakQuest = currentQuest.quest as SpeakQuest;
                if (speakQuest.speaker == speakQuestEvent.speaker)
                {
                    currentQuest.progress += speakQuestEvent.value;
                    if (currentQuest.progress >= speakQuest.countToDo)
                    {
                        currentQuest.CheckChanges();
                        inventory.notificationEvent.Raise(NotificationType.CompleteQuest);
                    }
                }
                break;
            default:
                break;
        }
        // Only events that passed their branch checks, or hit the default branch, reach this
        // notification.
        OnAnyQuestChange();
    }

    public void OnAnyQuestChange()
    {
        // The null check skips raising the event when nothing has subscribed.
        if (OnQuestChangeEvent != null)
        {
            OnQuestChangeEvent(this, new System.EventArgs());
        }
    }

    public void GetReward()
    {
        // An unfinished quest is left untouched, so calling this early pays nothing.
        if (!currentQuest.IsDone) return;
        playerQuestsController.starQuest.progress += currentQuest.quest.starPoints;

      playerRewards.AddReward(currentQuest.quest.rewardID);

         // The dialog comes from beginQuestDialogs, matched by the finished quest's questID. If
         // nothing matches, FirstOrDefault's default is what reaches ShowDialog.
         ShowDialog(dialogs.beginQuestDialogs.FirstOrDefault(dialog => dialog.questID == currentQuest.quest.questID));

        // IndexOf gives -1 for a quest not in plotStorage, which makes the index 0, and the > 0
        // test rejects that. With 5 quests, finishing index 2 gives 3. Finishing index 4 gives 5,
        // which is out of range, so nextQuest stays null.
        int nextQuestIndex = plotStorage.quests.IndexOf(currentQuest.quest) + 1;
        Quest nextQuest = null;
        if (plotStorage.quests.Count > nextQuestIndex && nextQuestIndex > 0)
        {
            nextQuest = plotStorage.quests[nextQuestIndex];
        }
        // The next quest is looked up before ClearQuest, because the lookup reads
        // currentQuest.quest.
        currentQuest.ClearQuest();

        // When no next quest exists, the player gets a final notification and the current quest
        // stays cleared.
        if (nextQuest == null)
        {
            inventory.notificationEvent.Raise("You have complete all quests", NotificationType.Deffoult);
            OnAnyQuestChange();
            return;
        }
        currentQuest.quest = nextQuest;
        // A newly assigned quest whose goal is already met completes at once instead of waiting
        // for an event.
        CheckQuestIsDone();
        OnAnyQuestChange();
    }

    public void CheckQuestIsDone()
    {
        if (currentQuest.quest == null) return;

        // A learn quest also counts as done when the technology is already owned as a building. A
        // build quest needs the building itself.
        if (currentQuest.quest.GetType() == typeof(LearnTechnologyQuest))
        {
            int _tec = (currentQuest.quest as LearnTechnologyQuest).technologyID;
            if (technologies.DoYouHaveThisLearning(_tec) || technologies.DoYouHaveThisBuilding(_tec))
            {
                currentQuest.CompleteQuest();
            }
        }
        else if (currentQuest.quest.GetType() == typeof(BuildTechnologyQuest))
        {
            if (technologies.DoYouHaveThisBuilding((currentQuest.quest as BuildTechnologyQuest).technologyID))
            {
                currentQuest.CompleteQuest();
            }
        }

        else if (currentQuest.quest.GetType() == typeof(RestoreObjectQuest))
        {
            if (restorableObjects.IsBuildDone((currentQuest.quest as RestoreObjectQuest).objectToRestore))
            {
                currentQuest.CompleteQuest();
            }
        }
    }


    public void LoadData()
    {
    }

    

    public void SaveData()
    {
    }

    public IEnumerator UploadPlotQuest()
    {
        yield break;
    }



    /// <summary>
    /// Forwards the dialog to subscribers of showDialog. With none attached, nothing happens.
    /// </summary>
    public void ShowDialog(Dialog dialog)
    {
        if(showDialog != null)
        {
            showDialog(dialog);
        }
    }

    private void OnApplicationPause(bool pause)
    {
        SaveData();
    }

    private void OnApplicationFocus(bool focus)
    {
        SaveData();
    }

    private void OnApplicationQuit()
    {
        SaveData();
    }

    private void OnDestroy()
    {
        SaveData();
    }

    private void OnDisable()
    {
        SaveData();
    }
}
