/*
 * Exercises the quest, story, dialog, tutorial, diary, notification and localization components
 * together in one process. The constructor builds the shared ScriptableObject assets once per test
 * instance from the data files and a stand-alone English dictionary. Each test then builds scene
 * objects with the Make helpers, in order: MakeGameManager before MakePlayer, and MakeNotices
 * before anything reads NoticeTexts. It drives the objects with Give, PickUp, direct event calls,
 * clicks and Engine frames. Assertions read interface text, controller state, cloud items and what
 * TestServer stores under the per-test localID. The mutable fields always point at the newest
 * player and notice column, so a rebuilt player replaces the earlier references.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Quests, story sequences, dialogs, the tutorial, the diary, notifications and localization: each
/// job through the game's own classes, with the quests, sequences and dialogs shipped in data/.
/// </summary>
public class QuestsTests : GameTest
{
    // Ids of data/QuestStorage.json (daily), data/PlotQuestStorage.json (story) and data/ItemsStorage.json.
    const int collectWoodQuest = 1;
    const int killCrabsQuest = 2;
    const int craftSpearQuest = 3;
    const int buildWorkbenchQuest = 4;
    const int collectStoneQuest = 5;
    const int storyCollectQuest = 101;
    const int storyKillQuest = 102;
    const int storyFindNoteQuest = 103;
    const int storyRestoreQuest = 104;
    const int speakParrotQuest = 106;
    const int woodId = 1;
    const int stoneId = 2;
    /// <summary>
    /// Item whose pick-up, in the tests below, adds diary note 1 to the diary and opens the first
    /// story sequence, whose running quest becomes storyCollectQuest.
    /// </summary>
    const int diaryPageId = 11;

    /// <summary>
    /// Assets built once in the constructor and shared by every object a test creates; their state
    /// carries over when a test rebuilds the player to simulate a new session.
    /// </summary>
    readonly ItemsStorage items;
    readonly RecipesStorage recipes;
    readonly TechnologiesTree tree;
    readonly RewardsStorage rewards;
    readonly QuestStorage dailyQuests;
    readonly QuestStorage storyQuests;
    readonly QuestSequences sequences;
    readonly DialogsStorage dialogs;
    readonly PlayerStatsSO stats;
    readonly LocalizationDictionary loc;
    readonly NotificationEvent notifications;
    readonly PlayerDiary diary;
    readonly DiaryStorage diaryStorage;
    readonly PlayerQuestsScriptableObject questsSO;
    readonly PlotQuestsSO plotSO;
    readonly CloudStorage cloud;
    readonly PlayerShipStuffStorage shipStuff;
    readonly RestorableObjects restorable;
    readonly PlayerTechnologiesList techList;
    readonly SpriteAtlasContainer atlases;
    readonly GameObject prefabs;

    /// <summary>
    /// Scene references that MakeGameManager, MakePlayer and MakeNotices reassign on every call, so
    /// after a simulated restart they name the new objects and not the destroyed ones.
    /// </summary>
    GameManager gameManager;
    PlayerManager player;
    Inventory inventory;
    PlayerQuestsController daily;
    PlotSequenceController story;
    NotificationSystem notices;

    public QuestsTests()
    {
        // Static settings that every component reads, so they are set before any component is
        // made.
        GameManager.webAddress = TestServer.BaseUrl;
        // xUnit makes a new instance per test, so each test posts and reads quests, sequences and
        // diary notes under its own localID; "N" drops the hyphens from the Guid.
        GameManager.currentID = "quests-" + Guid.NewGuid().ToString("N");
        // Inactive holder for every template object; children of an inactive parent get no
        // OnEnable or Start, so templates stay idle until a component instantiates them.
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        stats = ScriptableObject.CreateInstance<PlayerStatsSO>();
        LocReporter.playerStatsSO = stats;
        items = LoadItems();
        recipes = ScriptableObject.CreateInstance<RecipesStorage>();
        // Recipes come from the raw JSON through UpdateData, while the other assets go through the
        // base class's Asset helper.
        recipes.UpdateData(ReadData("RecipesStorage.json"));
        tree = Asset<TechnologiesTree>("TechnologiesTree.json");
        rewards = Asset<RewardsStorage>("RewardsStorage.json");
        dailyQuests = Asset<QuestStorage>("QuestStorage.json");
        // LoadData builds the quests list from the stored entries, and the key list below reads
        // that list, so both LoadData calls come first; a test that adds an entry later calls
        // LoadData again.
        dailyQuests.LoadData();
        storyQuests = Asset<QuestStorage>("PlotQuestStorage.json");
        storyQuests.LoadData();
        sequences = Asset<QuestSequences>("QuestSequences.json");
        dialogs = Asset<DialogsStorage>("DialogsStorage.json");

        // Every key shows as "EN <key>" (name) and "EN <key> text" (description), so a test can
        // tell which text was localized where.
        loc = ScriptableObject.CreateInstance<LocalizationDictionary>();
        // Every quest name plus the fixed interface keys. For example, the story quest name
        // story_collect_stone localizes to "EN story_collect_stone", and its description to "EN
        // story_collect_stone text".
        string[] keys = dailyQuests.quests.Concat(storyQuests.quests).Select(q => q.name)
            .Concat(new[] { QuestDisplayer.doneString, "Quest complete", " collected", "wood", "diary_note_1", "diary_note_2",
                "dialog_parrot_hello", "dialog_player_answer", "dialog_parrot_bye", "change_free", "change_coins" }).ToArray();
        LocalizationData data = new LocalizationData();
        // RightTime's units read as d, h, m and s.
        data.localizationItems = keys.Select(k => new LocalizationItem { key = k, name = "EN " + k, description = "EN " + k + " text" })
            .Concat(new[] { "dd", "hh", "mm", "ss" }.Select(k => new LocalizationItem { key = k, name = k.Substring(1), description = k })).ToArray();
        // AddLocalization only registers the JSON; LoadLocalizedText makes English the current
        // language that the lookups use.
        loc.AddLocalization(Languages.English, JsonUtility.ToJson(data));
        loc.LoadLocalizedText(Languages.English);

        notifications = ScriptableObject.CreateInstance<NotificationEvent>();
        diaryStorage = ScriptableObject.CreateInstance<DiaryStorage>();
        diaryStorage.Load(ReadData("start/diary-storage.json"));
        diary = ScriptableObject.CreateInstance<PlayerDiary>();
        // The popup from MakeDiaryPopup listens on this event, so it must exist before any note is
        // added.
        diary.getNewNoteEvent = ScriptableObject.CreateInstance<GameEvent>();
        questsSO = ScriptableObject.CreateInstance<PlayerQuestsScriptableObject>();
        plotSO = ScriptableObject.CreateInstance<PlotQuestsSO>();
        cloud = ScriptableObject.CreateInstance<CloudStorage>();
        shipStuff = ScriptableObject.CreateInstance<PlayerShipStuffStorage>();
        restorable = ScriptableObject.CreateInstance<RestorableObjects>();
        // Starts with an empty restore list, so no restorable object is in play unless a story
        // quest adds one.
        restorable.restorableObjects = new List<RestorableObjectData>();
        techList = ScriptableObject.CreateInstance<PlayerTechnologiesList>();
        techList.technologiesTreeSO = tree;
        techList.playerStatsSO = stats;
        // The technology list gets its tree, its stats and an empty player list before Create
        // runs.
        techList.playerTechnologies.playerTechList = new List<CurrentPlayerTechnology>();
        techList.Create();

        // Sprite lookups for cards, notices and chests go through these atlases. The sprite names
        // are the ones the tests assert, such as "stone", "Crab" and "note_ship" for the journal
        // icons and "CommonBox" to "LegendaryBox" for the chests.
        atlases = ScriptableObject.CreateInstance<SpriteAtlasContainer>();
        atlases.storage = items;
        atlases.technologies = tree;
        atlases.rewardsStorage = rewards;
        atlases.ItemsAtlases = new List<SpriteAtlas> { Atlas("wood", "stone") };
        atlases.TechnologyAtlases = new List<SpriteAtlas> { Atlas("workbench_1") };
        atlases.otherAtlases = new List<SpriteAtlas> { Atlas("note_map", "note_ship") };
        atlases.enemies = Atlas("Crab");
        atlases.boxes = Atlas("CommonBox", "RareBox", "EpicBox", "LegendaryBox");
        atlases.restoreObjects = Atlas("island_bridge");
    }

    // ---- daily quests ----

    [Fact]
    public void DailyQuestsDownloadIntoTheSlotsAndCollectingAndBuildingAdvanceThemUntilTheyAreDone()
    {
        // Stored before MakeWorld, so the first timer download fills the slots with these three
        // ids and not the storage's first three; the star slot is id 10 with no progress.
        PostDailyQuests(new[] { (collectWoodQuest, 0), (buildWorkbenchQuest, 0), (killCrabsQuest, 0) }, 10, 0);
        MakeNotices();
        // A long lifetime keeps every notice on screen, so the counts below include each one
        // raised during the test.
        notices.timeMessageLive = 1000;
        MakeWorld();
        Assert.Equal(new[] { collectWoodQuest, buildWorkbenchQuest, killCrabsQuest }, daily.quests.Select(q => q.QuestID));

        // Four wood moves the collect quest to 4; the next six make 10, which completes it, as the
        // check after the build confirms.
        Give(woodId, 4);
        Assert.Equal(4, daily.quests[0].progress);
        Assert.False(daily.quests[0].IsDone);
        Give(woodId, 6);
        // Starting the workbench build does not finish the build quest at once; Until runs frames
        // until the build completes and the quest is done.
        player.GetComponent<PlayerTechnologies>().StartBuild(recipes.Recipes.First(r => r.Name == "workbench_1"));
        Assert.True(Until(() => daily.quests[1].IsDone, 1f));

        Assert.True(daily.quests[0].IsDone);
        Assert.Equal(0, daily.quests[2].progress);
        // One notice per finished quest, beside the collect notices.
        Assert.Equal(2, NoticeTexts().Count(t => t == "EN Quest complete"));
        // The first Give's notice. The " collected" key has a leading space, so its localized name
        // "EN  collected" puts two spaces after "wood".
        Assert.Contains("4 x EN wood EN  collected", NoticeTexts());
    }

    // ---- claiming a reward ----

    [Fact]
    public void ClaimingADoneQuestSendsItsChestToTheCloudEmptiesTheSlotAndAddsItsStarPoints()
    {
        // No quests are posted, so the slots hold the storage's first three ids, 1, 2 and 3.
        MakeWorld();
        QuestsControllerDisplayer panel = MakeQuestsPanel();
        // The panel's cards appear only after the player's quests arrive from the server, so the
        // test waits for three.
        Assert.True(Until(() => DailyCards(panel).Count == 3));
        // Building the panel again keeps one entry per quest.
        panel.SetQuests();
        // Ten wood completes the collect quest; the frame lets the panel redraw its cards before
        // they are read.
        Give(woodId, 10);
        Engine.RunFrame();
        Assert.Equal(3, DailyCards(panel).Count);
        Assert.Single(panel.starContainer.GetComponentsInChildren<StarQuestDisplayer>());

        QuestDisplayer card = DailyCards(panel).First(c => c.quest.QuestID == collectWoodQuest);
        Assert.Equal("EN " + QuestDisplayer.doneString, card.progressText.text);
        Assert.True(card.highlightIfDone.gameObject.activeSelf);
        // A click on a done card claims it; the handler is called with null event data.
        card.OnPointerClick(null);
        // The chest reaches the cloud storage only after a request, so the test waits for it to
        // arrive.
        Assert.True(Until(() => cloud.cloudItems.cloudItems.Count == 1));

        CloudItem chest = cloud.cloudItems.cloudItems[0];
        Assert.Equal(("CommonBox", CloudItemType.QuestComplete, false), (chest.imageName, chest.sourceID, chest.isTaken));
        Assert.False(string.IsNullOrEmpty(chest.id));
        // The claimed quest's star points, 5 here, are added to the star quest's progress.
        Assert.Equal(5, daily.starQuest.progress);
        Engine.RunFrame();
        // The claimed slot is emptied and not refilled; the remaining cards keep their order.
        Assert.Equal(new[] { killCrabsQuest, craftSpearQuest }, DailyCards(panel).Select(c => c.quest.QuestID));
        // Progress over goal: 5 of the star quest's 20.
        Assert.Equal("5/20", panel.starContainer.GetComponentInChildren<StarQuestDisplayer>().progressText.text);
    }

    [Fact]
    public void ADoneStarQuestGivesItsChestAndIsRerolledWhileUndoneCardsGiveNothing()
    {
        MakeWorld();
        QuestsControllerDisplayer panel = MakeQuestsPanel();
        Assert.True(Until(() => DailyCards(panel).Count == 3));
        StarQuestDisplayer star = panel.starContainer.GetComponentInChildren<StarQuestDisplayer>();

        // Neither card is done, so neither click may send a chest; thirty frames give a stray
        // request time to land before the cloud is checked.
        DailyCards(panel)[0].OnPointerClick(null);
        star.OnPointerClick(null);
        Engine.RunFrames(30);
        Assert.Empty(cloud.cloudItems.cloudItems);

        // Forces the star quest to its goal; DisplayQuest redraws the card so the next click sees
        // it as done.
        daily.starQuest.progress = daily.starQuest.quest.countToDo;
        star.DisplayQuest();
        star.OnPointerClick(null);
        Assert.True(Until(() => cloud.cloudItems.cloudItems.Count == 1));
        Assert.Equal("EpicBox", cloud.cloudItems.cloudItems[0].imageName);
        // After the claim, a fresh StarPointsQuest starts again from progress 0.
        Assert.IsType<StarPointsQuest>(daily.starQuest.quest);
        Assert.Equal(0, daily.starQuest.progress);

        // The panel goes with its scene; later quest changes no longer reach it.
        UnityEngine.Object.Destroy(panel.gameObject);
        Engine.RunFrame();
        Give(woodId, 10);
        Engine.RunFrame();
        // No card survives the destroyed panel, and no logged line starts with "Exception", so the
        // later wood event did not reach the destroyed cards.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<QuestDisplayer>());
        Assert.DoesNotContain(logs, l => l.StartsWith("Exception"));
    }

    // ---- re-rolling a daily quest ----

    [Fact]
    public void TheFirstRerollIsFreeAndLaterOnesCostGoldThroughThePopUp()
    {
        MakeWorld();
        QuestsControllerDisplayer panel = MakeQuestsPanel();
        PopUpController popUp = MakePopUp(panel);
        // Price 15 against 40 gold: the paid reroll below leaves 40 − 15 = 25.
        panel.changeQuestPrice = 15;
        player.currentPlayerStats.goldCoin = 40;
        Assert.True(Until(() => DailyCards(panel).Count == 3));

        // The first change request shows the free subject; confirming it swaps slot 0 for a quest
        // not already in the slots, either 4 or 5, and costs nothing.
        DailyCards(panel)[0].OnChangeButtonClick();
        Assert.Equal("EN change_free", popUp.popUpSubject.text);
        popUp.ConfirmButton();
        int first = daily.quests[0].QuestID;
        Assert.Contains(first, new[] { buildWorkbenchQuest, collectStoneQuest });
        Assert.Equal(40, player.currentPlayerStats.goldCoin);
        // replaceQuest records that the free reroll is used, so the next change goes through the
        // paid branch.
        Assert.True(daily.replaceQuest);

        // The second change shows the coin subject and the price, and confirming it takes the 15
        // gold.
        DailyCards(panel)[1].OnChangeButtonClick();
        Assert.Equal("EN change_coins", popUp.popUpSubject.text);
        Assert.Equal("15", popUp.coinCountText.text);
        popUp.ConfirmButton();
        Assert.Equal(25, player.currentPlayerStats.goldCoin);
        Assert.NotEqual(killCrabsQuest, daily.quests[1].QuestID);
        // The three slots stay distinct, and the star quest is never drawn into a daily slot.
        Assert.Equal(3, daily.quests.Select(q => q.QuestID).Distinct().Count());
        Assert.DoesNotContain(daily.quests, q => q.quest is StarPointsQuest);
    }

    // ---- the refresh timer, saving and restoring ----

    [Fact]
    public void TheRefreshTimerCountsDownFromTheServersQuestTimer()
    {
        MakeWorld();
        QuestsControllerDisplayer panel = MakeQuestsPanel();
        string start = panel.questsEndTimerTextPro.text;
        // The download, five seconds, then the server's answer plus one minute of cooldown.
        Assert.True(Until(() => panel.questsEndTimerTextPro.text != start, 0.1f));
        // The server's timer value, read in seconds.
        int serverSeconds = int.Parse(TestServer.Shared.Get("quest-timer"));
        TimeSpan shown = ParseTimer(panel.questsEndTimerTextPro.text);
        // With a server value of 3600, any shown value from 3655 to 3661 passes.
        Assert.InRange(shown.TotalSeconds, serverSeconds + 60 - 5, serverSeconds + 60 + 1);

        // Thirty frames of 0.1 each advance about three seconds. The range of two to four allows
        // for whole-second rounding of the text.
        Engine.RunFrames(30, 0.1f);
        Assert.InRange(ParseTimer(panel.questsEndTimerTextPro.text).TotalSeconds, shown.TotalSeconds - 4, shown.TotalSeconds - 2);
    }

    [Fact]
    public void ProgressUploadedToPlayerQuestsComesBackInTheNextSession()
    {
        MakeWorld();
        Give(woodId, 4);
        // replaceQuest is set so the test can check that it survives the round trip as well.
        daily.replaceQuest = true;
        GameUploader uploader = gameManager.gameObject.AddComponent<GameUploader>();
        // The upload runs as a coroutine on the boot object; the test waits until the server has
        // the player's quests under this localID.
        uploader.StartCoroutine(uploader.UploadPlayerQuests());
        Assert.True(Until(() => TestServer.Shared.Get("player-quests?localID=" + GameManager.currentID) != null));

        // The next session: the local copy is gone (GameManager clears it at launch), the server's
        // copy fills the slots.
        UnityEngine.Object.Destroy(player.gameObject);
        Engine.RunFrame();
        // Without the local key, MakePlayer's first timer tick can only fill the slots from the
        // server copy.
        PlayerPrefs.DeleteKey("QuestsData");
        MakePlayer();
        Assert.Equal(4, daily.quests[0].progress);
        Assert.Equal(new[] { collectWoodQuest, killCrabsQuest, craftSpearQuest }, daily.quests.Select(q => q.QuestID));
        // The slot is rebuilt from its id into the matching quest type, not left as a bare
        // controller.
        Assert.IsType<CollectQuest>(daily.quests[0].quest);
        Assert.True(daily.replaceQuest);
    }

    // ---- rules of the daily quests ----

    [Fact]
    public void ANewPlayerGetsTheFirstThreeQuestsOfTheStorageAndTheFirstStarQuest()
    {
        MakeWorld();
        Assert.Equal(new[] { collectWoodQuest, killCrabsQuest, craftSpearQuest }, daily.quests.Select(q => q.QuestID));
        Assert.IsType<StarPointsQuest>(daily.starQuest.quest);
        // The shared quests asset points at the live controller; the panel and the journal find
        // the quests through it.
        Assert.Same(daily, questsSO.playerQuests);
    }

    [Fact]
    public void EventsOfOtherTargetsOrOtherKindsLeaveTheQuestsAlone()
    {
        // Adds a learn quest, id 6, that needs technology 1. Reloading the storage rebuilds the
        // quests list so that the posted slot 6 resolves.
        dailyQuests.QuestsDataList.Add(new QuestStorage.QuestData { Type = "LearnTechnologyQuest", Name = "learn_workbench",
            Data = "{\"questID\":6,\"countToDo\":1,\"starPoints\":5,\"rewardID\":0,\"level\":1,\"technologyID\":1}" });
        dailyQuests.LoadData();
        PostDailyQuests(new[] { (collectWoodQuest, 0), (6, 0), (killCrabsQuest, 0) }, 10, 0);
        MakeWorld();
        // Stone, a wolf kill and a build of technology 2 match none of the slots, so all progress
        // stays at 0.
        Give(stoneId, 5);
        daily.OnEventCall(this, new KillQuestEventArgs(1, QuestType.Kill, EnemyType.Wolf));
        daily.OnEventCall(this, new TechQuestEventArgs(1, QuestType.Build, 2));
        Assert.All(daily.quests, q => Assert.Equal(0, q.progress));
        // The first argument is the count, so a single event for two crabs moves the kill quest to
        // 2.
        daily.OnEventCall(this, new KillQuestEventArgs(2, QuestType.Kill, EnemyType.Crab));
        Assert.Equal(2, daily.quests.First(q => q.QuestID == killCrabsQuest).progress);

        // Claiming a reward completes a learn quest only once its technology is learned.
        Give(woodId, 10);
        // Claiming the done collect quest empties its slot.
        daily.GetRewardOfSpecificQuest(daily.quests[0]);
        Assert.False(daily.quests.First(q => q.QuestID == 6).IsDone);
        Assert.True(player.GetComponent<PlayerTechnologies>().LearnTechnologie(1));
        // One more crab brings the kill quest from 2 to 3, enough for the claim that follows to
        // empty its slot. Only the learn quest is left.
        daily.OnEventCall(this, new KillQuestEventArgs(1, QuestType.Kill, EnemyType.Crab));
        daily.GetRewardOfSpecificQuest(daily.quests.First(q => q.QuestID == killCrabsQuest));
        Assert.True(daily.quests.Single().IsDone);
    }

    // ---- notifications ----

    [Fact]
    public void ARaisedNotificationShowsItsLocalizedMessageWithItsIconAndGoesAwayAfterItsTime()
    {
        MakeNotices();
        // With a one-second lifetime, the forty-frame runs below outlast the notices.
        notices.timeMessageLive = 1f;
        // The count overload builds "3 x EN wood EN  collected"; the type-only overload uses the
        // complete-quest text.
        notifications.Raise(3, "wood", NotificationType.Collecting);
        notifications.Raise(NotificationType.CompleteQuest);

        NotificationContainer[] shown = notices.parrentTransform.GetComponentsInChildren<NotificationContainer>();
        Assert.Equal(new[] { "3 x EN wood EN  collected", "EN Quest complete" }, shown.Select(c => c.messageText.text));
        // MakeNotices gave each sprite field its own Sprite, so the icons compare by reference.
        Assert.Equal(new[] { notices.collectedSprite, notices.questCompleteSprite }, shown.Select(c => c.iconImage.sprite));
        // After forty frames the collect notice is gone but the quest notice is still shown; after
        // forty more, neither is.
        Engine.RunFrames(40);
        Assert.Equal(new[] { "EN Quest complete" }, NoticeTexts());
        Engine.RunFrames(40);
        Assert.Empty(NoticeTexts());
    }

    [Fact]
    public void ARateLimitedNoticeIsDroppedWhileItsTimerRunsAndADisabledListenerHearsNothing()
    {
        MakeNotices();
        notifications.Raise("Plain text", NotificationType.Deffoult);
        // The second plain notice comes while the first one's timer runs, so only "Plain text" is
        // shown.
        notifications.Raise("Second", NotificationType.Deffoult);
        Assert.Equal(new[] { "Plain text" }, NoticeTexts());
        // With the listener disabled, the event's raise does not reach the system, and the column
        // keeps its single notice.
        notices.GetComponent<NotificationEventListener>().enabled = false;
        notifications.Raise(NotificationType.CompleteQuest);
        Assert.Single(NoticeTexts());
    }

    // ---- story sequences ----

    [Fact]
    public void ADiaryPageOpensItsSequenceWhoseQuestAdvancesIsClaimedInTheJournalAndTheNextFollows()
    {
        MakeNotices();
        MakeWorld();
        // Before any diary page is found, the story's running quest is the empty controller, with
        // id −1.
        Assert.Equal(-1, story.currentQuest.QuestID);
        PickUp(diaryPageId);
        Assert.Equal(storyCollectQuest, story.currentQuest.QuestID);
        // The journal lists the running quest first, then the locked quests of the open sequence.
        PlotSequenceDisplayer journal = MakeJournal();
        List<QuestDisplayer> cards = JournalCards(journal);
        Assert.Equal(new[] { storyCollectQuest, storyKillQuest, storyFindNoteQuest }, cards.Select(c => c.quest.QuestID));
        // Name and description come from the quest's key, and progress reads "0/3" before any
        // stone.
        Assert.Equal(("EN story_collect_stone", "EN story_collect_stone text", "0/3"), (cards[0].questName.text, cards[0].questDescription.text, cards[0].progressText.text));
        Assert.Equal(new[] { "stone", "Crab", "note_ship" }, cards.Select(c => c.questIcon.sprite.name));

        // Three stone meets the goal of three and completes the story quest, which raises the
        // complete-quest notice.
        Give(stoneId, 3);
        Assert.True(story.currentQuest.IsDone);
        Assert.Contains("EN Quest complete", NoticeTexts());
        // Turning the journal off and on, followed by a frame, redraws its cards with the done
        // state.
        journal.gameObject.SetActive(false);
        journal.gameObject.SetActive(true);
        Engine.RunFrame();
        QuestDisplayer main = JournalCards(journal)[0];
        Assert.Equal("EN " + QuestDisplayer.doneString, main.progressText.text);
        main.OnPointerClick(null);
        Assert.True(Until(() => cloud.cloudItems.cloudItems.Count == 1));

        Assert.Equal("CommonBox", cloud.cloudItems.cloudItems[0].imageName);
        // The claim moves the story to the next quest of the sequence, starting at progress 0.
        Assert.Equal((storyKillQuest, 0), (story.currentQuest.QuestID, story.currentQuest.progress));
        Assert.Equal(new[] { storyKillQuest, storyFindNoteQuest }, JournalCards(journal).Select(c => c.quest.QuestID));
    }

    [Fact]
    public void TheStoryIsSavedThroughPlayerSequencesAndRestoredInTheNextSession()
    {
        MakeWorld();
        PickUp(diaryPageId);
        // Two of the three stone, so the restored session must keep a partial progress.
        Give(stoneId, 2);
        // What GameUploader posts and GameDownloader writes back for the next start.
        Assert.NotNull(TestServer.Shared.Post("player-sequences", story.Save()));
        UnityEngine.Object.Destroy(player.gameObject);
        Engine.RunFrame();
        // Writes the server copy under the key the story controller reads at start, which
        // MakePlayer then restores.
        PlayerPrefs.SetString("PlotSeq", TestServer.Shared.Get("player-sequences?localID=" + GameManager.currentID));
        MakePlayer();

        Assert.Equal((storyCollectQuest, 2), (story.currentQuest.QuestID, story.currentQuest.progress));
        // Two sequences: the first was opened by the page, and the second is still closed.
        Assert.Equal(new[] { QuestSequenceState.Opened, QuestSequenceState.Closed }, story.openedSequences.Select(s => s.state));
        // The restored progress of 2 plus one stone reaches the goal of 3.
        Give(stoneId, 1);
        Assert.True(story.currentQuest.IsDone);
    }

    [Fact]
    public void FindingTheLastQuestsNoteClosesItsSequenceAndTheNextOpenedSequenceFollows()
    {
        MakeWorld();
        PickUp(diaryPageId);
        // Each pair completes the running quest, then lets the story claim it and move on; two
        // pairs take the story from 101 to 103.
        story.currentQuest.CompleteQuest();
        story.CompleteQuest();
        story.currentQuest.CompleteQuest();
        story.CompleteQuest();
        Assert.Equal(storyFindNoteQuest, story.currentQuest.QuestID);
        // Quest 103 is the first sequence's last, so nothing of it is left locked.
        Assert.Empty(story.GetLockedQuestsID());

        // The second note opens the second sequence without taking over the running quest.
        diary.AddNote(new DiaryNote(2));
        Assert.Equal(storyFindNoteQuest, story.currentQuest.QuestID);
        // Adding the note completes the find-note quest, and the second sequence's quests now show
        // as locked.
        Assert.True(story.currentQuest.IsDone);
        Assert.Equal(new[] { storyRestoreQuest, 105 }, story.GetLockedQuestsID());
        // Claiming the last quest closes the first sequence as Done and starts the second one's
        // first quest.
        story.CompleteQuest();

        Assert.Equal(storyRestoreQuest, story.currentQuest.QuestID);
        Assert.Equal(new[] { QuestSequenceState.Done, QuestSequenceState.Opened }, story.openedSequences.Select(s => s.state));
        Assert.Equal(new[] { 105 }, story.GetLockedQuestsID());
        // One chest per claimed quest, three in all. Their names are sorted because the chests may
        // arrive in any order.
        Assert.True(Until(() => cloud.cloudItems.cloudItems.Count == 3));
        Assert.Equal(new[] { "CommonBox", "RareBox", "RareBox" }, cloud.cloudItems.cloudItems.Select(c => c.imageName).OrderBy(n => n));
    }

    [Fact]
    public void OnlyTheMatchingEventOfTheCurrentStoryQuestCountsAndAnUndoneQuestIsNotClaimed()
    {
        MakeWorld();
        // A matching stone event before any sequence is open changes nothing; the running quest is
        // still the empty one.
        story.OnEventCall(this, new CollectQuestEventArgs(3, QuestType.Collect, stoneId));
        Assert.Equal(-1, story.currentQuest.QuestID);
        PickUp(diaryPageId);
        Give(woodId, 3);
        // Wood and a crab do not match the collect-stone quest, so its progress stays at 0.
        story.OnEventCall(this, new KillQuestEventArgs(1, QuestType.Kill, EnemyType.Crab));
        Assert.Equal(0, story.currentQuest.progress);
        // A claim on an undone quest neither advances the story nor sends a chest, even after ten
        // frames.
        story.CompleteQuest();
        Engine.RunFrames(10);
        Assert.Equal(storyCollectQuest, story.currentQuest.QuestID);
        Assert.Empty(cloud.cloudItems.cloudItems);

        // A reward id that no chest has: the done quest shows the plain frame and claiming it
        // sends no chest but moves the story on.
        story.currentQuest.quest.rewardID = 99;
        Give(stoneId, 3);
        PlotSequenceDisplayer journal = MakeJournal();
        // With no chest for the reward id, the done card's highlight is the journal's default
        // sprite.
        Assert.Same(journal.defaultIconForQuests, JournalCards(journal)[0].highlightIfDone.sprite);
        JournalCards(journal)[0].OnPointerClick(null);
        Engine.RunFrames(10);
        Assert.Equal(storyKillQuest, story.currentQuest.QuestID);
        Assert.Equal(new[] { storyKillQuest, storyFindNoteQuest }, JournalCards(journal).Select(c => c.quest.QuestID));
        Assert.Empty(cloud.cloudItems.cloudItems);
    }

    // ---- dialogs ----

    [Fact]
    public void SpeakingToTheParrotFinishesTheSpeakQuestAndPlaysItsDialogOnePhrasePerContinue()
    {
        MakeNotices();
        PlotController plot = null;
        MakeGameManager();
        // The callback adds the PlotController while the player is still inactive, so it is in
        // place before the player's components enable.
        MakePlayer(go => plot = MakePlotController(go, speakParrotQuest));
        DialogDisplayer dialog = MakeDialog();
        // Only the speaker whose quest id matches the running plot quest, 106, stays active;
        // Jack's quest is 102, so he is hidden.
        SpeakingObject parrot = MakeSpeaker("Parrot", speakParrotQuest, Speaker.Parrot);
        SpeakingObject jack = MakeSpeaker("Jack", storyKillQuest, Speaker.Jack);
        Engine.RunFrames(3);
        Assert.True(parrot.gameObject.activeSelf);
        Assert.False(jack.gameObject.activeSelf);
        Assert.False(dialog.gameObject.activeSelf);

        // Interacting completes the speak quest, raises its notice and opens the dialog on the
        // parrot's first phrase.
        parrot.InteractWithObject();
        Assert.True(plot.currentQuest.IsDone);
        Assert.Contains("EN Quest complete", NoticeTexts());
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Equal("EN dialog_parrot_hello text", dialog.otherSpeakerText.text);
        Assert.Same(dialog.parrotSprite, dialog.otherSpeakerImage.sprite);
        // Each press moves to the next phrase. The player's phrase shows the player bubble and
        // hides the other speaker's bubble.
        dialog.OnContinueButtonPress();
        Assert.Equal("EN dialog_player_answer text", dialog.playerText.text);
        Assert.True(dialog.playerBubble.gameObject.activeSelf);
        Assert.False(dialog.otherspeakerBubble.gameObject.activeSelf);
        dialog.OnContinueButtonPress();
        Assert.Equal("EN dialog_parrot_bye text", dialog.otherSpeakerText.text);
        // Pressed before the parrot's slide-out ended: the parrot comes back and stays.
        Engine.RunFrames(40);
        Assert.True(dialog.otherspeakerBubble.gameObject.activeSelf);
        Assert.True(dialog.otherSpeakerImage.gameObject.activeSelf);
        // A press after the last phrase closes the dialog.
        dialog.OnContinueButtonPress();
        Assert.False(dialog.gameObject.activeSelf);

        // Claiming it adds its star points to the daily star quest; it was the last story quest.
        plot.GetReward();
        // The plot quest's five star points go to the daily star quest.
        Assert.Equal(5, daily.starQuest.progress);
        Assert.Equal(-1, plot.currentQuest.QuestID);
    }

    // ---- the main tutorial ----

    [Fact]
    public void TutorialStepsShowInOrderEachEndsOnItsTriggerAndTheProgressIsSaved()
    {
        MakeWorld();
        // The prefs are marked loaded, so the tutorial can read its progress at once.
        PlayerPrefsStorage prefs = Prefs(true);
        TutorialController tutorial = MakeTutorial(prefs);
        Engine.RunFrames(3);
        Assert.Equal(new[] { "JoystickStep" }, Shown());
        // A hide started while the step's show still runs takes its place.
        List<string> fired = new List<string>();
        // The joystick step's shown sequence, the only active one so far.
        EventSequence joystick = UnityEngine.Object.FindObjectOfType<EventSequence>();
        // Replaces the sequence's commands: the show fires after a delay of 1, the hide at once.
        // Running the show again starts the delay before the tap.
        SetPrivate(joystick, "ShowSequence", new[] { Command(1, () => fired.Add("show")) });
        SetPrivate(joystick, "HideSequence", new[] { Command(0, () => fired.Add("hide")) });
        joystick.StartShowSequence();
        Engine.RunFrame();

        // The tap ends the step and starts the hide before the show's delay ends, so only "hide"
        // fires in the forty frames.
        Tap("JoystickButton");
        Engine.RunFrames(40);
        Assert.Equal(new[] { "hide" }, fired);
        // Ending the take step shows the take-all step as well, so three sequences are active.
        Tap("TakeButton");
        Engine.RunFrames(3);
        Assert.Equal(new[] { "JoystickStep", "TakeStep", "TakeAllStep" }, Shown());
        // The take button's trigger was removed when its step ended, so this Tap does nothing; the
        // take-all tap ends the last step.
        Tap("TakeButton");
        Tap("TakeAllButton");
        Engine.RunFrames(3);

        // Three finished steps give the progress value 0b111, which is 7.
        Assert.Equal(0b111, TutorialController.TutorialProgress);
        Assert.Equal((TutorialStage.InventoryItem1, TutorialStep.HighlightTakeAllButton), (tutorial.tutorialData.tutorialStage, tutorial.tutorialData.tutorialStep));
        // The saved record for the tutorial key holds the same stage as the controller.
        PrefRecord record = prefs.recordsList.prefRecords.Single(r => r.prefKey == TutorialController.tutorialDataKey);
        Assert.Equal(TutorialStage.InventoryItem1, JsonUtility.FromJson<TutorialSaveData>(record.prefValue).tutorialStage);
        Assert.Equal(3, Shown().Count);
        // A finished step is not shown again.
        Assert.False(tutorial.TryShowStep(TutorialStep.HighlightTakeButton));
    }

    [Fact]
    public void AFinishedTutorialDoesNotReplayAndAnUnfinishedOneResumesOnceThePrefRecordsAreLoaded()
    {
        MakeWorld();
        PlayerPrefsStorage prefs = Prefs(true);
        TutorialController tutorial = MakeTutorial(prefs);
        Engine.RunFrames(3);
        Tap("JoystickButton");
        Engine.RunFrames(3);
        // The next start on another device: only the server's pref-records hold the progress.
        string records = JsonUtility.ToJson(prefs.recordsList);
        UnityEngine.Object.Destroy(tutorial.transform.root.gameObject);
        Engine.RunFrame();
        PlayerPrefs.DeleteAll();
        prefs = Prefs(false);
        tutorial = MakeTutorial(prefs);
        Engine.RunFrames(3);
        // While the prefs are not loaded, the new tutorial starts no sequence beyond the two
        // already active.
        Assert.Empty(Shown().Skip(2));
        // As GameDownloader.DownloadPlayerPrefs hands the server's records over.
        prefs.Init(records);
        prefs.IsUpdated = true;
        Engine.RunFrames(3);
        Assert.Equal(TutorialStage.TakeButton, tutorial.tutorialData.tutorialStage);
        Assert.Equal("TakeStep", Shown().Last());

        tutorial.CompleteTutor();
        UnityEngine.Object.Destroy(tutorial.transform.root.gameObject);
        Engine.RunFrame();
        int shown = Shown().Count;
        // Created before the tutorial, so the tutorial can find it by its obstacleName.
        GameObject obstacle = new GameObject("Obstacle");
        MakeTutorial(prefs);
        Engine.RunFrames(3);
        // A completed tutorial starts no sequence and turns the obstacle off.
        Assert.Equal(shown, Shown().Count);
        Assert.True(TutorialController.IsTutorialComplete);
        Assert.False(obstacle.activeSelf);
    }

    // ---- the diary ----

    [Fact]
    public void PickingUpAStoryItemAddsANoteWithItsPopupTheDiaryListsItAndOpeningItMarksItRead()
    {
        MakeWorld();
        // The diary notes are posted under this localID at the end of the test.
        player.currentPlayerStats.localID = GameManager.currentID;
        PlayerDiaryManager popup = MakeDiaryPopup();
        Engine.RunFrame();
        List<int> unread = new List<int>();
        // OnDiaryItemChange is static, so the handler is removed before the test ends and does not
        // outlive this instance.
        PlayerDiary.DiaryPower count = n => unread.Add(n);
        PlayerDiary.OnDiaryItemChange += count;
        // The page adds note 1, reports one unread note, opens the popup with a shortened subject,
        // and still puts the page in the bag.
        PickUp(diaryPageId);
        Assert.Equal(1, unread.Last());
        Assert.Equal(new[] { 1 }, diary.playerDiary.diaryNotes.Select(n => n.noteID));
        Assert.True(popup.popupCanva.gameObject.activeSelf);
        Assert.Equal("EN diary_note_1 ...", popup.subjectText.text);
        Assert.Equal(1, inventory.inventorySlots.Count(s => s.ItemID == diaryPageId));

        DiaryDisplayer book = MakeDiaryBook();
        // Opening the diary shows the note's text, marks it read and reports zero unread.
        book.ShowDiary();
        Assert.Equal("EN diary_note_1 text", book.noteText.text);
        PlayerDiary.OnDiaryItemChange -= count;
        Assert.Equal(NoteState.Read, diary.playerDiary.diaryNotes[0].noteState);
        Assert.Equal(0, unread.Last());
        DiaryNoteDisplayer row = book.diaryContainer.GetComponentInChildren<DiaryNoteDisplayer>();
        // A read row uses the old-note background.
        Assert.Equal(("EN diary_note_1", "old"), (row.subjectText.text, row.background.sprite.name));
        // 5 × 30 + 5 = 155 frames, after which the popup is hidden.
        Engine.RunFrames(5 * 30 + 5);
        Assert.False(popup.popupCanva.gameObject.activeSelf);

        // Saved through player-diary-notes as the upload sends it, and loaded back as the download does.
        Assert.NotNull(TestServer.Shared.Post("player-diary-notes", JsonUtility.ToJson(diary.playerDiary)));
        diary.json = TestServer.Shared.Get("player-diary-notes?localID=" + GameManager.currentID);
        // Clears the diary so that only the JSON fetched from the server can bring note 1 back.
        diary.playerDiary = new Diary();
        diary.Load();
        Assert.Equal(NoteState.Read, diary.playerDiary.diaryNotes.Single(n => n.noteID == 1).noteState);
    }

    // ---- localization ----

    [Fact]
    public void TheLanguageComesFromTheSavedChoiceOrTheSystemLanguageAndSwitchingRelocalizesTheTexts()
    {
        // With no saved choice, LoadLanguage takes the system language, and the test expects
        // English here.
        PlayerPrefs.DeleteKey("curent_game_language");
        LocalizationDictionary dictionary = BothLanguages();
        dictionary.LoadLanguage();
        Assert.Equal(Languages.English, dictionary.language);
        GameObject panel = new GameObject("Panel", typeof(RectTransform));
        Text label = UI<Text>("Label", panel.transform);
        // The label is inactive while LocalizedUIText is added, so its key and dictionary are set
        // before it enables and localizes "wood".
        label.gameObject.SetActive(false);
        LocalizedUIText localized = label.gameObject.AddComponent<LocalizedUIText>();
        localized.key = "wood";
        localized.currentDictionary = dictionary;
        label.gameObject.SetActive(true);
        Assert.Equal("Wood", label.text);

        // Switching the language does not change an enabled label; toggling the panel re-enables
        // the label, which localizes again.
        dictionary.LoadLocalizedText(Languages.Russian);
        panel.SetActive(false);
        panel.SetActive(true);
        Assert.Equal("Дерево", label.text);

        // The next start keeps the chosen language, whatever the system's.
        dictionary = BothLanguages();
        // The new dictionary finds the Russian choice saved by the earlier switch.
        dictionary.LoadLanguage();
        Assert.Equal(Languages.Russian, dictionary.language);
        localized.LocalizeImmediatly("stone");
        Assert.Equal("Камень", label.text);
        // A key that is not in the dictionary shows the component's fallbackText.
        localized.LocalizeImmediatly("no_such_key");
        Assert.Equal(localized.fallbackText, label.text);
    }

    // ---- the world: the boot object, the player, the panels ----

    void MakeWorld()
    {
        // The player's scripts find the boot object by its tag when they start, so it must exist
        // first.
        MakeGameManager();
        MakePlayer();
    }

    /// <summary>
    /// The object tagged GameManager with the components the quest scripts look up. Its own boot
    /// (version check, downloads, scenes) belongs to the start, so it is switched off before its
    /// Start would run.
    /// </summary>
    void MakeGameManager()
    {
        GameObject go = new GameObject("GameManager");
        // Kept inactive while its fields are wired; activation then runs its components with
        // everything set.
        go.SetActive(false);
        go.tag = "GameManager";
        gameManager = go.AddComponent<GameManager>();
        gameManager.buildVersion = UI<Text>("Version", go.transform);
        ShoppingManager shopping = go.AddComponent<ShoppingManager>();
        shopping.cloudStorage = cloud;
        shopping.playerStatsSO = stats;
        shopping.reloadCloud = ScriptableObject.CreateInstance<GameEvent>();
        go.SetActive(true);
    }

    /// <summary>
    /// The player prefab as far as the quests read it: stats, the bag, technologies, rewards and
    /// both quest controllers.
    /// </summary>
    void MakePlayer(Action<GameObject> more = null)
    {
        GameObject go = new GameObject("Player");
        // Kept inactive until every component and asset is wired, so their OnEnable and Start see
        // complete fields.
        go.SetActive(false);
        go.tag = "Player";
        player = go.AddComponent<PlayerManager>();
        player.currentPlayerStatsSO = stats;
        player.manModel = Child(go, "Man");
        player.womanModel = Child(go, "Woman");
        player.notificationEvent = notifications;
        Events(player);
        GameObject model = Child(go, "Model");
        Child(model, "Hair");
        Child(model, "Default_Pants");
        Child(model, "Default_Chest");
        inventory = AddInventory(go, stats, items, model.transform);
        inventory.notificationEvent = notifications;
        inventory.playerDiary = diary;
        Events(inventory);
        PlayerTechnologies technologies = go.AddComponent<PlayerTechnologies>();
        technologies.technologiesTree = tree;
        technologies.playerStatsSO = stats;
        technologies.playerTechnologiesSO = techList;
        technologies.notificationEndBuildingEvent = notifications;
        Events(technologies);
        go.AddComponent<PlayerRewards>().rewardsStorage = rewards;
        daily = go.AddComponent<PlayerQuestsController>();
        daily.questStorage = dailyQuests;
        daily.rewardsStorage = rewards;
        daily.questsController = questsSO;
        daily.inventory = inventory;
        daily.playerDiary = diary;
        daily.restorableObjects = restorable;
        story = go.AddComponent<PlotSequenceController>();
        story.questStorage = storyQuests;
        story.questSequences = sequences;
        story.restorableObjects = restorable;
        story.rewardsStorage = rewards;
        story.playerDiary = diary;
        story.playerQuests = questsSO;
        story.stuffStorage = shipStuff;
        // Every sequence starts Closed; a saved PlotSeq, when present, decides the restored state.
        story.openedSequences = sequences.questSequences.Select(s => new OpenedSequence(s.ID, QuestSequenceState.Closed)).ToList();
        // An empty controller, which reads as id −1 until a sequence opens.
        story.currentQuest = new QuestController();
        // Lets a test add components, such as the PlotController, while the player is still
        // inactive.
        more?.Invoke(go);
        go.SetActive(true);
        // The bag and equipment load after activation, once the inventory's components have
        // started.
        inventory.LoadInventoryData();
        inventory.LoadEquipmentData();
        // Its boot is the start's; the player's scripts have found it by now.
        gameManager.enabled = false;
        // The first tick of the quest timer downloads the player's quests and loads them again.
        List<QuestController> before = daily.Quests;
        Assert.True(Until(() => daily.Quests != before));
    }

    /// <summary>
    /// The quests panel of the interface with its card prefabs.
    /// </summary>
    QuestsControllerDisplayer MakeQuestsPanel()
    {
        GameObject go = new GameObject("QuestsPanel", typeof(RectTransform));
        // Inactive until its prefabs, containers and sprites are set.
        go.SetActive(false);
        QuestsControllerDisplayer panel = go.AddComponent<QuestsControllerDisplayer>();
        panel.playerQuests = questsSO;
        panel.atlases = atlases;
        panel.localization = loc;
        panel.rewards = rewards;
        panel.notificaton = notifications;
        // RightTime localizes its unit letters through loc, which gives the d, h, m and s units.
        panel.rightTime = ScriptableObject.CreateInstance<RightTime>();
        panel.rightTime.localizationDictionary = loc;
        panel.questDisplayerPrefab = CardPrefab("DailyQuest");
        panel.linearQuestPrefab = CardPrefab("StoryQuest");
        panel.starQuestDisplayerPrefab = StarCardPrefab();
        panel.dailyContainer = UI<RectTransform>("Daily", go.transform);
        panel.starContainer = UI<RectTransform>("Star", go.transform);
        panel.plotContainer = UI<RectTransform>("Plot", go.transform);
        panel.questsEndTimerTextPro = UI<TextMeshProUGUI>("Timer", go.transform);
        // Named sprites, so assertions can tell which highlight or icon a card uses.
        panel.defaultIconForQuests = new Sprite("default");
        panel.commonHighlight = new Sprite("common");
        panel.rareHighlight = new Sprite("rare");
        panel.epicHighlight = new Sprite("epic");
        panel.legendaryHighlight = new Sprite("legendary");
        go.SetActive(true);
        return panel;
    }

    static List<QuestDisplayer> DailyCards(QuestsControllerDisplayer panel)
    {
        // GetComponentsInChildren skips inactive objects by default, so a hidden card is not
        // counted.
        return panel.dailyContainer.GetComponentsInChildren<QuestDisplayer>().ToList();
    }

    GameObject CardPrefab(string name)
    {
        // Parented under the inactive holder, so the template itself never runs; only its clones
        // do.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(prefabs.transform);
        QuestDisplayer card = go.AddComponent<QuestDisplayer>();
        card.questIcon = UI<Image>("Icon", go.transform);
        card.sliderImage = UI<Image>("Slider", go.transform);
        card.rewardImage = UI<Image>("Reward", go.transform);
        card.highlightIfDone = UI<Image>("Highlight", go.transform);
        card.questName = UI<Text>("Name", go.transform);
        card.questDescription = UI<Text>("Description", go.transform);
        card.progressText = UI<Text>("Progress", go.transform);
        return go;
    }

    GameObject StarCardPrefab()
    {
        // Same layout as the daily card, but without a quest icon.
        GameObject go = new GameObject("StarQuest", typeof(RectTransform));
        go.transform.SetParent(prefabs.transform);
        StarQuestDisplayer card = go.AddComponent<StarQuestDisplayer>();
        card.sliderImage = UI<Image>("Slider", go.transform);
        card.rewardImage = UI<Image>("Reward", go.transform);
        card.highlightIfDone = UI<Image>("Highlight", go.transform);
        card.questName = UI<Text>("Name", go.transform);
        card.questDescription = UI<Text>("Description", go.transform);
        card.progressText = UI<Text>("Progress", go.transform);
        return go;
    }

    /// <summary>
    /// The confirmation pop-up of the interface.
    /// </summary>
    PopUpController MakePopUp(QuestsControllerDisplayer panel)
    {
        GameObject go = new GameObject("Interface", typeof(RectTransform));
        PopUpController popUp = go.AddComponent<PopUpController>();
        popUp.localizationDictionary = loc;
        popUp.playerStatsSO = stats;
        // The pop-up and the panel point at each other; the pop-up's confirm acts on the panel's
        // pending change.
        popUp.questsControllerDisplayer = panel;
        popUp.changeQuestsForFreeSubject = "change_free";
        popUp.changeQuestForCoinsSubject = "change_coins";
        popUp.confirmText = "confirm";
        popUp.cancelText = "cancel";
        popUp.popUp = UI<Image>("PopUp", go.transform).transform;
        popUp.confirmButton = UI<Button>("Confirm", popUp.popUp).transform;
        popUp.confirmButtonText = UI<Text>("Text", popUp.confirmButton);
        popUp.canselButton = UI<Button>("Cancel", popUp.popUp).transform;
        popUp.cansecButtonText = UI<Text>("Text", popUp.canselButton);
        popUp.cancelBackGround = popUp.canselButton.gameObject.AddComponent<Image>();
        popUp.coinCount = UI<Image>("Coins", popUp.popUp).transform;
        popUp.coinCountText = UI<Text>("Text", popUp.coinCount);
        popUp.coinImage = UI<Image>("CoinImage", popUp.popUp).transform;
        popUp.popUpSubject = UI<Text>("Subject", popUp.popUp);
        popUp.popUpDescription = UI<Text>("Description", popUp.popUp);
        panel.popUpController = popUp;
        // One frame lets the pop-up's Start run before the test clicks.
        Engine.RunFrame();
        return popUp;
    }

    /// <summary>
    /// The notice column of the interface: a NotificationSystem hearing the shared event through
    /// its listener, with the notice prefab.
    /// </summary>
    void MakeNotices()
    {
        GameObject go = new GameObject("Notifications", typeof(RectTransform));
        // Inactive until the column, the template and the sprites are set.
        go.SetActive(false);
        notices = go.AddComponent<NotificationSystem>();
        notices.localizationDictionary = loc;
        notices.parrentTransform = UI<RectTransform>("Column", go.transform);
        GameObject message = new GameObject("Message", typeof(RectTransform));
        message.transform.SetParent(prefabs.transform);
        NotificationContainer container = message.AddComponent<NotificationContainer>();
        container.messageText = UI<Text>("Text", message.transform);
        container.iconImage = UI<Image>("Icon", message.transform);
        notices.transformMessage = message.transform;
        // Every public Sprite field gets a Sprite named after the field, so each notice type's
        // icon is a distinct object that can be compared.
        foreach (FieldInfo field in typeof(NotificationSystem).GetFields().Where(f => f.FieldType == typeof(Sprite)))
        {
            field.SetValue(notices, new Sprite(field.Name));
        }
        // The listener links the shared event to this system; disabling it cuts off later raises.
        NotificationEventListener listener = go.AddComponent<NotificationEventListener>();
        listener.Event = notifications;
        listener.notificationSystem = notices;
        go.SetActive(true);
    }

    List<string> NoticeTexts()
    {
        // The texts of the active notices, in child order, top of the column first.
        return notices.parrentTransform.GetComponentsInChildren<NotificationContainer>().Select(c => c.messageText.text).ToList();
    }

    /// <summary>
    /// The journal of the interface: the running story quest, then the locked ones.
    /// </summary>
    PlotSequenceDisplayer MakeJournal()
    {
        GameObject go = new GameObject("Journal", typeof(RectTransform));
        go.SetActive(false);
        PlotSequenceDisplayer journal = go.AddComponent<PlotSequenceDisplayer>();
        journal.playerQuests = questsSO;
        journal.questStorage = storyQuests;
        journal.rewards = rewards;
        journal.atlases = atlases;
        journal.localization = loc;
        journal.diaryStorage = diaryStorage;
        journal.linearQuestPrefab = CardPrefab("StoryQuest");
        journal.lockedQuestPrefab = CardPrefab("LockedQuest");
        journal.container = UI<RectTransform>("Quests", go.transform);
        journal.defaultIconForQuests = new Sprite("default");
        journal.questDesc = UI<ShowQuestDescription>("Description", go.transform);
        journal.questDesc.container = UI<RectTransform>("Blocks", journal.questDesc.transform);
        // An empty description list for the description block.
        journal.questDesc.questDescriptionsSrotage = ScriptableObject.CreateInstance<QuestDescriptionsSrotage>();
        journal.questDesc.questDescriptionsSrotage.questDescriptions = new List<QuestDescription>();
        go.SetActive(true);
        return journal;
    }

    static List<QuestDisplayer> JournalCards(PlotSequenceDisplayer journal)
    {
        return journal.container.GetComponentsInChildren<QuestDisplayer>().ToList();
    }

    /// <summary>
    /// The older story controller that the speaking objects and dialogs use, on the player.
    /// </summary>
    PlotController MakePlotController(GameObject go, int questID)
    {
        PlotController plot = go.AddComponent<PlotController>();
        plot.plotQuestsSO = plotSO;
        plot.plotStorage = storyQuests;
        plot.rewardsStorage = rewards;
        plot.restorableObjects = restorable;
        plot.dialogs = dialogs;
        plot.inventory = inventory;
        plot.technologies = go.GetComponent<PlayerTechnologies>();
        // First throws if the story storage has no quest with this id.
        plot.currentQuest = new QuestController(storyQuests.quests.First(q => q.questID == questID));
        return plot;
    }

    DialogDisplayer MakeDialog()
    {
        GameObject go = new GameObject("Dialog", typeof(RectTransform));
        go.SetActive(false);
        DialogDisplayer dialog = go.AddComponent<DialogDisplayer>();
        dialog.plot = plotSO;
        dialog.localization = loc;
        dialog.parrotSprite = new Sprite("parrot");
        dialog.jackSprite = new Sprite("jack");
        dialog.journalSprite = new Sprite("journal");
        dialog.playerImage = UI<Image>("Player", go.transform);
        dialog.otherSpeakerImage = UI<Image>("Other", go.transform);
        dialog.playerBubble = UI<Image>("PlayerBubble", go.transform).transform;
        dialog.otherspeakerBubble = UI<Image>("OtherBubble", go.transform).transform;
        dialog.playerText = UI<Text>("Text", dialog.playerBubble);
        dialog.otherSpeakerText = UI<Text>("Text", dialog.otherspeakerBubble);
        // Both speakers start hidden, so the dialog opens with nobody shown until a phrase is
        // played.
        dialog.HidePlayerImmediatly();
        dialog.HideOtherSpeakerImmediatly();
        go.SetActive(true);
        return dialog;
    }

    SpeakingObject MakeSpeaker(string name, int questID, Speaker speaker)
    {
        GameObject go = new GameObject(name);
        // Inactive while questID and speaker are set; on activation the speaker decides from the
        // running plot quest whether to stay visible.
        go.SetActive(false);
        SpeakingObject speaking = go.AddComponent<SpeakingObject>();
        speaking.plotQuestSO = plotSO;
        speaking.dialogsStorage = dialogs;
        speaking.questID = questID;
        speaking.speaker = speaker;
        go.SetActive(true);
        return speaking;
    }

    static PlayerPrefsStorage Prefs(bool loaded)
    {
        PlayerPrefsStorage prefs = ScriptableObject.CreateInstance<PlayerPrefsStorage>();
        prefs.Create();
        // False stands for records not yet downloaded; the tutorial waits until IsUpdated is set.
        prefs.IsUpdated = loaded;
        return prefs;
    }

    /// <summary>
    /// The tutorial object with the step assets of its first three steps; each asset wires its
    /// trigger through its events, as the step assets do, and shows a sequence named after it.
    /// </summary>
    TutorialController MakeTutorial(PlayerPrefsStorage prefs)
    {
        GameObject root = new GameObject("Tutorial");
        root.SetActive(false);
        foreach (string button in new[] { "JoystickButton", "TakeButton", "TakeAllButton" })
        {
            // The buttons are not under the tutorial root, so they survive its destruction, and
            // GameObject.Find reuses them on the next build.
            if (GameObject.Find(button) == null)
            {
                new GameObject(button, typeof(RectTransform));
            }
        }
        TutorialController tutorial = root.AddComponent<TutorialController>();
        // Every build starts from the first step; saved prefs can move it on.
        tutorial.tutorialData = new TutorialSaveData(TutorialStep.HighlightJoystick, TutorialStage.Joystick, false);
        tutorial.obstacleName = "Obstacle";
        // The prefs and the step list are private fields, so SetPrivate sets them by reflection.
        SetPrivate(tutorial, "prefs", prefs);
        SetPrivate(tutorial, "StepEntities", new List<TutorialStepEntity>
        {
            Step(TutorialStep.HighlightJoystick, "JoystickButton", "JoystickStep"),
            Step(TutorialStep.HighlightTakeButton, "TakeButton", "TakeStep"),
            Step(TutorialStep.HighlightTakeAllButton, "TakeAllButton", "TakeAllStep")
        });
        // Activation starts the tutorial with its prefs and steps in place.
        root.SetActive(true);
        return tutorial;
    }

    TutorialStepEntity Step(TutorialStep type, string trigger, string sequenceName)
    {
        TutorialStepEntity step = ScriptableObject.CreateInstance<TutorialStepEntity>();
        step.type = type;
        step.triggerPath = trigger;
        // The step ends on a pointer click on its trigger object, which is what Tap sends.
        step.triggerEventType = EventTriggerType.PointerClick;
        step.highlightObjcetPaths = new string[0];
        step.disabledObjectPaths = new string[0];
        step.OnInitEvent = new UnityEngine.Events.UnityEvent();
        // Initialising the step adds the trigger component; triggering it removes the component,
        // so a later Tap on the same button finds none.
        step.OnInitEvent.AddListener(step.AddTriggerComponent);
        step.OnTriggerEvent = new UnityEngine.Events.UnityEvent();
        step.OnTriggerEvent.AddListener(step.RemoveTriggerComponent);
        GameObject sequence = new GameObject(sequenceName);
        sequence.transform.SetParent(prefabs.transform);
        step.sequencePrefab = sequence.AddComponent<EventSequence>();
        // Empty command lists, so a shown sequence fires nothing unless a test gives it commands.
        SetPrivate(step.sequencePrefab, "ShowSequence", new EventSequence.SequenceCommand[0]);
        SetPrivate(step.sequencePrefab, "HideSequence", new EventSequence.SequenceCommand[0]);
        return step;
    }

    static EventSequence.SequenceCommand Command(float delay, UnityEngine.Events.UnityAction action)
    {
        // One delayed command whose event runs the given action.
        EventSequence.SequenceCommand command = new EventSequence.SequenceCommand { Delay = delay, Event = new UnityEngine.Events.UnityEvent() };
        command.Event.AddListener(action);
        return command;
    }

    /// <summary>
    /// The step sequences shown so far, oldest first.
    /// </summary>
    static List<string> Shown()
    {
        // Instantiate appends "(Clone)" to names, so removing it yields the step's sequence name;
        // inactive templates are not found.
        return UnityEngine.Object.FindObjectsOfType<EventSequence>().Select(s => s.name.Replace("(Clone)", "")).ToList();
    }

    static void Tap(string button)
    {
        EventTrigger trigger = GameObject.Find(button).GetComponent<EventTrigger>();
        // A step that ended has removed its trigger, and a step not yet started has none, so a tap
        // on such a button does nothing.
        if (trigger != null)
        {
            trigger.OnPointerClick(new PointerEventData(null));
        }
    }

    /// <summary>
    /// The note popup over the player, shown by the diary's new-note event.
    /// </summary>
    PlayerDiaryManager MakeDiaryPopup()
    {
        // A camera tagged MainCamera is in place before the popup starts.
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        GameObject go = new GameObject("DiaryPopup");
        go.SetActive(false);
        PlayerDiaryManager popup = go.AddComponent<PlayerDiaryManager>();
        popup.playerDiary = diary;
        popup.diaryStorage = diaryStorage;
        popup.playerStatsSO = stats;
        popup.localization = loc;
        popup.showQuestPanel = ScriptableObject.CreateInstance<GameEvent>();
        popup.popupCanva = UI<Canvas>("Canvas", go.transform).transform;
        popup.subjectText = UI<Text>("Subject", popup.popupCanva);
        // Links the diary's new-note event to ShowPopUp, so each added note opens the popup.
        GameEventListener listener = go.AddComponent<GameEventListener>();
        listener.Event = diary.getNewNoteEvent;
        listener.Response = new UnityEngine.Events.UnityEvent();
        listener.Response.AddListener(popup.ShowPopUp);
        go.SetActive(true);
        return popup;
    }

    DiaryDisplayer MakeDiaryBook()
    {
        GameObject go = new GameObject("Diary", typeof(RectTransform));
        DiaryDisplayer book = go.AddComponent<DiaryDisplayer>();
        book.diaryStorage = diaryStorage;
        book.playerDiary = diary;
        book.localization = loc;
        book.diaryContainer = UI<RectTransform>("Notes", go.transform);
        book.subjectText = UI<Text>("Subject", go.transform);
        book.noteText = UI<Text>("Note", go.transform);
        // GetField finds public fields only, so each name must match a public field of
        // DiaryDisplayer.
        foreach (string part in new[] { "lettersContainer", "letterContent", "questContainer", "questContent", "letterHighlighte", "questHighlighte" })
        {
            typeof(DiaryDisplayer).GetField(part).SetValue(book, UI<RectTransform>(part, go.transform));
        }
        GameObject row = new GameObject("Note", typeof(RectTransform));
        row.transform.SetParent(prefabs.transform);
        DiaryNoteDisplayer note = row.AddComponent<DiaryNoteDisplayer>();
        note.diaryStorage = diaryStorage;
        note.playerDiary = diary;
        note.localization = loc;
        note.subjectText = UI<Text>("Subject", row.transform);
        // The row's own Image takes the new-note or old-note sprite.
        note.background = row.AddComponent<Image>();
        note.newNoteImg = new Sprite("new");
        note.oldNoteImg = new Sprite("old");
        note.highLighte = UI<Image>("Highlight", row.transform).transform;
        // The row template that the book clones for each note.
        book.collapsedNote = row;
        return book;
    }

    /// <summary>
    /// A dictionary with both languages as the start downloads them from the server's files.
    /// </summary>
    static LocalizationDictionary BothLanguages()
    {
        LocalizationDictionary dictionary = ScriptableObject.CreateInstance<LocalizationDictionary>();
        dictionary.AddLocalization(Languages.English, ReadData("start/localization-English.json"));
        dictionary.AddLocalization(Languages.Russian, ReadData("start/localization-Russian.json"));
        return dictionary;
    }

    // ---- helpers ----

    /// <summary>
    /// Puts items into the bag as a pick-up does: notice and quest event included.
    /// </summary>
    void Give(int itemId, int count)
    {
        InventorySlot slot = new InventorySlot();
        slot.ItemInfo = items.Items.First(i => i.Id == itemId);
        slot.CurrentCount = count;
        // ComplexAdd raises the collect notice and the quest event as well as filling the bag.
        inventory.ComplexAdd(slot, new EventItemInfo());
    }

    /// <summary>
    /// Opens a hidden loot box holding the item: its story note and the item reach the player.
    /// </summary>
    void PickUp(int itemId)
    {
        GameObject box = new GameObject("Box");
        DropContainer drop = box.AddComponent<DropContainer>();
        drop.storage = items;
        // The box is marked generated and given its loot directly.
        drop.isGenerated = true;
        InventorySlot slot = new InventorySlot();
        slot.ItemInfo = items.Items.First(i => i.Id == itemId);
        slot.CurrentCount = 1;
        drop.loot = new List<InventorySlot> { slot };
        inventory.AddItems(drop);
    }

    /// <summary>
    /// Stores the player's daily quests on the server as the upload sends them.
    /// </summary>
    void PostDailyQuests((int id, int progress)[] slots, int starId, int starProgress)
    {
        AllQuestControllersData data = new AllQuestControllersData();
        data.localID = GameManager.currentID;
        // Each slot is stored as its id plus a QuestController serialized with only the progress
        // set.
        data.questsData = slots.Select(s => Slot(s.id, s.progress)).ToList();
        data.starQuest = Slot(starId, starProgress);
        Assert.NotNull(TestServer.Shared.Post("player-quests", JsonUtility.ToJson(data)));
    }

    static QuestControllerData Slot(int id, int progress)
    {
        QuestController controller = new QuestController();
        controller.progress = progress;
        return new QuestControllerData { questID = id, questControllerData = JsonUtility.ToJson(controller) };
    }

    /// <summary>
    /// Reads RightTime's "1h:2m:3s" back.
    /// </summary>
    static TimeSpan ParseTimer(string text)
    {
        TimeSpan span = TimeSpan.Zero;
        // "1h:2m:3s" splits into "1h", "2m" and "3s"; the last letter picks the unit and the rest
        // is the number, giving 3723 seconds. Any letter other than d, h or m counts as seconds.
        foreach (string part in text.Split(':'))
        {
            int value = int.Parse(part.Substring(0, part.Length - 1));
            span += part.EndsWith("d") ? TimeSpan.FromDays(value) : part.EndsWith("h") ? TimeSpan.FromHours(value)
                : part.EndsWith("m") ? TimeSpan.FromMinutes(value) : TimeSpan.FromSeconds(value);
        }
        return span;
    }

    static T UI<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // worldPositionStays false keeps the new RectTransform's local values as created under the
        // parent.
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }
}
