/*
 * Exercises the game's interface from menu panels to rewarded ads by building the objects the
 * scenes hold and driving them frame by frame. The constructor resets the static store, ad,
 * address and volume settings and builds the assets every test shares: items, rewards,
 * localization tables, atlases, catalogue storage, scene names and the crate quest. Most tests
 * then call World, which loads the catalogue and creates the camera, the GameManager object, the
 * player and the interface in that order, since the interface reads components off the player.
 * Assertions read the screen directly or go through Rows, Tile and PurchaseStages, which list the
 * shop's rows and the server's purchase records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using UnityEngine.U2D;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The interface: menu panels, HUD modes, pop-ups, the shop and its purchases, the cloud of delivered
/// items, the chest roulette, the earned crates, settings, rewarded ads and the game events that join
/// them. Each test builds the interface prefab, the GameManager object and the player as the scenes
/// hold them, with the server stand-in behind the game's requests.
/// </summary>
public class InterfaceTests : GameTest
{
    /// <summary>
    /// Ids matched against inventory slots' ItemID and used for the craft queue entry; woodId is
    /// also how the cloud test sums the wood that taking a delivery put into the bag.
    /// </summary>
    const int woodId = 1;
    const int stoneId = 2;

    /// <summary>
    /// The catalogue World loads into shopStorage. From the tab tests, shopItemCategory 1 puts an
    /// offer on the resources tab, 0 on equipment and 2 on coin; hot also puts it on the hot tab.
    /// inGold true charges gold, false goes through the store. shopItemType sets how the row layout
    /// treats the offer: 1 for a single offer, 4 for the pack, 8 for the super pack. Each price
    /// feeds the gold arithmetic, e.g. pack_res at 30 takes 50 gold to 20.
    /// </summary>
    const string catalogue = @"{""shopItemSerializeTypes"":[
        {""shopID"":""wood_5"",""shopItemType"":1,""shopItemCategory"":1,""inGold"":true,""price"":5,""hot"":true,""shopItem"":[{""imageName"":""wood"",""inStuck"":true,""count"":5}]},
        {""shopID"":""stone_5"",""shopItemType"":1,""shopItemCategory"":1,""inGold"":true,""price"":6,""shopItem"":[{""imageName"":""stone"",""inStuck"":true,""count"":5}]},
        {""shopID"":""berries_3"",""shopItemType"":1,""shopItemCategory"":1,""inGold"":true,""price"":3,""shopItem"":[{""imageName"":""berries"",""inStuck"":true,""count"":3}]},
        {""shopID"":""arrow_10"",""shopItemType"":1,""shopItemCategory"":1,""inGold"":true,""price"":4,""shopItem"":[{""imageName"":""arrow"",""inStuck"":true,""count"":10}]},
        {""shopID"":""wood_20"",""shopItemType"":1,""shopItemCategory"":1,""inGold"":true,""price"":15,""shopItem"":[{""imageName"":""wood"",""inStuck"":true,""count"":20}]},
        {""shopID"":""pack_res"",""shopItemType"":4,""shopItemCategory"":1,""inGold"":true,""price"":30,""hot"":true,""shopItem"":[{""imageName"":""wood"",""inStuck"":true,""count"":10},{""imageName"":""stone"",""inStuck"":true,""count"":10}]},
        {""shopID"":""spear_1"",""shopItemType"":1,""shopItemCategory"":0,""inGold"":true,""price"":40,""shopItem"":[{""imageName"":""spear"",""inStuck"":false,""count"":1}]},
        {""shopID"":""super_1"",""shopItemType"":8,""shopItemCategory"":0,""inGold"":false,""price"":6,""sale"":40,""hot"":true,""shopItem"":[{""imageName"":""spear"",""inStuck"":false,""count"":1},{""imageName"":""leather_helmet"",""inStuck"":false,""count"":1},{""imageName"":""small_bag"",""inStuck"":false,""count"":1}],""dateTime"":{""value"":700000000000000000}},
        {""shopID"":""keys_3"",""shopItemType"":1,""shopItemCategory"":2,""inGold"":true,""price"":20,""shopItem"":[{""imageName"":""keyCoinPurchase"",""inStuck"":true,""count"":3}]},
        {""shopID"":""gold_100"",""shopItemType"":1,""shopItemCategory"":2,""inGold"":false,""price"":2,""shopItem"":[{""imageName"":""goldCoinPurchase"",""inStuck"":true,""count"":100}]}
    ]}";

    /// <summary>
    /// English texts under the keys the interface asks for: the _popup_ keys are the ones MakePopUp
    /// and the exit test assign, the _shop_ keys label the Buy and Take buttons, and Connected and
    /// Dissconnected are the settings connection status. A key that is not here, such as CommonBox,
    /// is expected to show as "not localized" in the cloud list.
    /// </summary>
    const string english = @"{""localizationItems"":[
        {""key"":""wood"",""name"":""Wood"",""description"":""Logs""},
        {""key"":""stone"",""name"":""Stone"",""description"":""Rocks""},
        {""key"":""Crab_dead_you_dead"",""name"":""A crab got you"",""description"":""""},
        {""key"":""pack_res"",""name"":""Builder pack"",""description"":""Wood and stone""},
        {""key"":""_shop_buy"",""name"":""Buy"",""description"":""""},
        {""key"":""_shop_take"",""name"":""Take"",""description"":""""},
        {""key"":""_popup_confirm"",""name"":""Confirm"",""description"":""""},
        {""key"":""_popup_cancel"",""name"":""Cancel"",""description"":""""},
        {""key"":""_popup_shop"",""name"":""To the shop"",""description"":""""},
        {""key"":""_popup_ok"",""name"":""OK"",""description"":""""},
        {""key"":""_popup_video"",""name"":""Watch"",""description"":""""},
        {""key"":""_popup_energy"",""name"":""Energy"",""description"":""Refill your energy""},
        {""key"":""_popup_gold"",""name"":""Not enough gold"",""description"":""Get gold in the shop""},
        {""key"":""_popup_google_add"",""name"":""Link Google"",""description"":""Keep your save""},
        {""key"":""_popup_google_remove"",""name"":""Unlink Google"",""description"":""""},
        {""key"":""_popup_exit"",""name"":""Leave the island?"",""description"":""Your progress is saved""},
        {""key"":""Connected"",""name"":""Linked"",""description"":""""},
        {""key"":""Dissconnected"",""name"":""Not linked"",""description"":""""}
    ]}";

    /// <summary>
    /// Only the wood entry, which is all the settings test needs to see its wood label switch
    /// language.
    /// </summary>
    const string russian = @"{""localizationItems"":[{""key"":""wood"",""name"":""Дерево"",""description"":""Брёвна""}]}";

    /// <summary>
    /// Built once per test in the constructor and handed to every object World wires, so the stats,
    /// catalogue and cloud that a test changes are the ones the shop, pop-ups and roulette read.
    /// </summary>
    readonly PlayerStatsSO statsSO;
    readonly ItemsStorage itemsStorage;
    readonly RewardsStorage rewardsStorage;
    readonly LocalizationDictionary localization;
    readonly SpriteAtlasContainer atlases;
    readonly CloudStorage cloud;
    readonly ShopItemStorage shopStorage;
    readonly ScenesManager scenesManager;
    readonly InterfaceControllerSO interfaceSO;
    readonly DeffaultMenuState menuState;
    readonly OpenCrateQuest crateQuest;
    // Inactive, so what it holds plays the part of the prefab assets.
    readonly GameObject prefabs;

    /// <summary>
    /// Set by World and its builders so tests can drive and inspect the scene; tests that skip
    /// World, such as the listener, cloud-loading, music and empty-tile ones, leave them unset, and
    /// the exit test sets only popUp.
    /// </summary>
    GameManager gameManager;
    ShoppingManager shopping;
    PurchaseManager purchases;
    PlayerManager player;
    PlayerRewards playerRewards;
    PlotSequenceController plot;
    InterfaceController ui;
    PopUpController popUp;
    AppodealManager ads;
    ShopDisplay shop;
    RouletteDisplayer roulette;
    AllRewardsDisplayer crates;
    SettingsController settings;
    MusicSoundManager music;

    public InterfaceTests()
    {
        // Static settings persist from one test to the next, so each is put back: ads ready and
        // finishing, store purchases failing with no prices, requests aimed at the test server,
        // and a new player id so the server's records for purchases and saves are never shared
        // with an earlier test.
        StandInAds.Ready = true;
        StandInAds.Result = ShowResult.Finished;
        StandInStore.NextPurchaseSucceeds = false;
        StandInStore.Prices.Clear();
        GameManager.webAddress = TestServer.BaseUrl;
        GameManager.currentID = "ui-" + Guid.NewGuid().ToString("N");
        GUIUtility.systemCopyBuffer = string.Empty;
        AudioListener.volume = 1f;

        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        statsSO = ScriptableObject.CreateInstance<PlayerStatsSO>();
        // LocReporter reads the stats through a static field, so it is pointed at this test's
        // asset before anything can report.
        LocReporter.playerStatsSO = statsSO;
        itemsStorage = LoadItems();
        rewardsStorage = Asset<RewardsStorage>("RewardsStorage.json");
        localization = ScriptableObject.CreateInstance<LocalizationDictionary>();
        // Both languages are registered, but English is loaded, so texts resolve from the english
        // table until a test switches; the settings test loads English again right after its
        // Russian check.
        localization.AddLocalization(Languages.English, english);
        localization.AddLocalization(Languages.Russian, russian);
        localization.LoadLocalizedText(Languages.English);
        atlases = ScriptableObject.CreateInstance<SpriteAtlasContainer>();
        atlases.storage = itemsStorage;
        atlases.rewardsStorage = rewardsStorage;
        // The item atlas holds one sprite per item name, so an icon looked up by an item's name
        // resolves, e.g. the pack's content cells show sprites named wood and stone. The other
        // atlas holds the offer images and the boxes atlas one sprite per reward, named as the
        // crate tile shows them (RareBox).
        atlases.ItemsAtlases = new List<SpriteAtlas> { Atlas(itemsStorage.Items.Select(i => i.Name).ToArray()) };
        atlases.TechnologyAtlases = new List<SpriteAtlas>();
        atlases.otherAtlases = new List<SpriteAtlas> { Atlas("pack_res", "super_1", "keys_3", "gold_100") };
        atlases.boxes = Atlas(rewardsStorage.rewards.Select(r => r.name).ToArray());
        cloud = ScriptableObject.CreateInstance<CloudStorage>();
        shopStorage = ScriptableObject.CreateInstance<ShopItemStorage>();
        scenesManager = ScriptableObject.CreateInstance<ScenesManager>();
        // Home is both the home scene and the current one, which the close button and the map's
        // island marker compare with; one menu test switches currentScene to the map scene to
        // check closing there.
        scenesManager.homeScene = "Home";
        scenesManager.globalMapScene = "GlobalMap";
        scenesManager.currentScene = "Home";
        scenesManager.gameScenes = new List<string>();
        scenesManager.iventScene = new List<string> { "EventIsland" };
        interfaceSO = ScriptableObject.CreateInstance<InterfaceControllerSO>();
        menuState = ScriptableObject.CreateInstance<DeffaultMenuState>();
        crateQuest = ScriptableObject.CreateInstance<OpenCrateQuest>();
        // No test opens more than two crates, so the quest never completes at three, and
        // plot.currentQuest.progress reads as a plain count of the crates opened: 1 after one, 2
        // after two.
        crateQuest.countToDo = 3;
    }

    /// <summary>
    /// Puts the static store, ad and volume settings back before the base class resets the engine
    /// and deletes the prefs file, so the next test's constructor starts from the same values.
    /// </summary>
    public override void Dispose()
    {
        StandInStore.NextPurchaseSucceeds = false;
        StandInStore.Prices.Clear();
        StandInAds.Ready = true;
        StandInAds.Result = ShowResult.Finished;
        AudioListener.volume = 1f;
        base.Dispose();
    }

    // ---- jobs ----

    [Fact]
    public void MenuPanelsZoomInFromPlaySlideBetweenEachOtherAndCloseBackToPlay()
    {
        // Opening the inventory from play zooms the back panel in: ten frames later its scale is
        // one and the menu state holds the bag on the left and equipment on the right.
        World();
        ui.ShowInventory();
        Engine.RunFrames(10);
        Assert.True(ui.backDeffInterface.gameObject.activeSelf && ui.inventory.gameObject.activeSelf && ui.equipment.gameObject.activeSelf);
        Assert.Equal(Vector3.one, ui.backDeffInterface.localScale);
        Assert.Equal((ItemCellType.Bag, ItemCellType.Equipmant), (menuState.leftPanel, menuState.rightPanel));

        // From the inventory to a container: its own panel slides in from the left.
        RectTransform loot = (RectTransform)ui.playerLootPannel;
        // The one-frame check catches the slide at its start, the panel past -3000 on x and so off
        // to the left; thirty frames later it rests at zero and has replaced equipment as the
        // right panel.
        ui.ShowPlayerLoot();
        Engine.RunFrame();
        Assert.True(loot.anchoredPosition.x < -3000);
        Engine.RunFrames(30);
        Assert.Equal(Vector2.zero, loot.anchoredPosition);
        Assert.True(loot.gameObject.activeSelf);
        Assert.False(ui.equipment.gameObject.activeSelf);
        Assert.Equal((ItemCellType.Bag, ItemCellType.PlayerLoot), (menuState.leftPanel, menuState.rightPanel));

        // Each container panel is first moved to x = 77, so reaching far left after one frame
        // shows the slide starts from the left whatever position the panel was left at.
        foreach ((Action show, Transform panel, ItemCellType right) in new (Action, Transform, ItemCellType)[]
        {
            (ui.ShowShipChest, ui.shipChestTransform, ItemCellType.ShipChest),
            (ui.ShowWorkbench, ui.workbenchPannel, ItemCellType.Workbench)
        })
        {
            ((RectTransform)panel).anchoredPosition = new Vector2(77, 0);
            show();
            Engine.RunFrame();
            Assert.True(((RectTransform)panel).anchoredPosition.x < -3000);
            Engine.RunFrames(30);
            Assert.Equal(Vector2.zero, ((RectTransform)panel).anchoredPosition);
            Assert.Equal(right, menuState.rightPanel);
        }

        // To a later window the panel comes from the right.
        ui.ShowSettingsPannel();
        // Settings counts as a later window than the workbench, so its slide starts past +3000 on
        // the right, and it replaces the workbench once in place.
        Engine.RunFrame();
        Assert.True(((RectTransform)ui.settingsPanel).anchoredPosition.x > 3000);
        Engine.RunFrames(30);
        Assert.Equal(Vector2.zero, ((RectTransform)ui.settingsPanel).anchoredPosition);
        Assert.True(ui.settingsPanel.gameObject.activeSelf && !ui.workbenchPannel.gameObject.activeSelf);

        // From the quests, the diary opens on the same panel.
        DiaryDisplayer diary = ui.questsPannel.GetComponent<DiaryDisplayer>();
        // The diary opens on the quest panel, so both the panel and the diary's letters container
        // are expected active after the two calls.
        ui.ShowQuestPannel();
        Engine.RunFrames(30);
        ui.ShowDiaryPannel();
        Engine.RunFrames(30);
        Assert.True(ui.questsPannel.gameObject.activeSelf && diary.lettersContainer.gameObject.activeSelf);

        // Closing restores play, hides the back panel and its windows, and leaves the back panel
        // at scale one, so the next opening zooms in from play again.
        ui.CloseButton();
        Engine.RunFrames(10);
        Assert.True(ui.mainGameInterface.gameObject.activeSelf);
        Assert.False(ui.backDeffInterface.gameObject.activeSelf || ui.settingsPanel.gameObject.activeSelf);
        Assert.Equal(Vector3.one, ui.backDeffInterface.localScale);
        // Back in play, the next panel zooms in again rather than sliding.
        ((RectTransform)ui.questsPannel).anchoredPosition = new Vector2(55, 0);
        ui.ShowQuestPannel();
        Engine.RunFrames(10);
        Assert.Equal(new Vector2(55, 0), ((RectTransform)ui.questsPannel).anchoredPosition);
        Assert.True(ui.questsPannel.gameObject.activeSelf);

        // On the map scene closing returns to the map.
        scenesManager.currentScene = scenesManager.globalMapScene;
        ui.CloseButton();
        Engine.RunFrames(10);
        Assert.True(ui.globalMapInterface.gameObject.activeSelf && ui.mapButton.gameObject.activeSelf);
        Assert.False(ui.backDeffInterface.gameObject.activeSelf || ui.questsPannel.gameObject.activeSelf);
        // The base class records each log as its type, a colon and the message, so any exception
        // thrown during the transitions appears as an entry starting with "Exception".
        Assert.DoesNotContain(logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void TheHudFollowsItsGameEventsThroughLoadingPlayAndTheDeathScreen()
    {
        World();
        // reborn is a fresh event only this test raises; the listener list is built on an inactive
        // child of the interface, so ListenList's activation is what registers the five pairs.
        GameEvent playerDeath = player.playerDeath;
        GameEvent reborn = ScriptableObject.CreateInstance<GameEvent>();
        GameObject events = UI("Events", ui.transform);
        events.SetActive(false);
        ListenList(events,
            (gameManager.showLoadingScreen, ui.ShowLoadingScreen),
            (gameManager.showUIScreen, ui.ShowMainUI),
            (gameManager.showMapUI, ui.ShowGlobalMap),
            (playerDeath, ui.ShowDieScreen),
            (reborn, ui.HideDieScreen));

        // The loading screen sits on the back panel, so both are active while play, close and top
        // buttons are hidden.
        gameManager.showLoadingScreen.Raise();
        Assert.True(ui.loadingNewScene.gameObject.activeSelf && ui.backDeffInterface.gameObject.activeSelf);
        Assert.False(ui.mainGameInterface.gameObject.activeSelf || ui.closeButton.gameObject.activeSelf || ui.topButtons.gameObject.activeSelf);

        // The map mode hides the back panel and shows the map with its paths and button.
        gameManager.showMapUI.Raise();
        Assert.True(ui.globalMapInterface.gameObject.activeSelf && ui.globalMapPathes.gameObject.activeSelf && ui.mapButton.gameObject.activeSelf);
        Assert.False(ui.backDeffInterface.gameObject.activeSelf);
        // The map shows the island the player is on, and the canvas renders through the camera.
        GlobalMap map = ui.GetComponentInChildren<GlobalMap>();
        // The marker is on because the island is named Home, the current scene, and World puts the
        // player's fromIsland and toIsland there too.
        Assert.True(map.mapContainer.Find("Home").GetComponent<IslandManager>().currentIslandMarker.gameObject.activeSelf);
        Assert.Equal(RenderMode.ScreenSpaceCamera, ui.GetComponent<Canvas>().renderMode);

        // Returning to play hides both the back panel and the map.
        gameManager.showUIScreen.Raise();
        Assert.True(ui.mainGameInterface.gameObject.activeSelf);
        Assert.False(ui.backDeffInterface.gameObject.activeSelf || ui.globalMapInterface.gameObject.activeSelf);

        // Killed with a menu open.
        ui.ShowInventory();
        Engine.RunFrames(10);
        // The killer's name selects the Crab_dead_you_dead entry, so the die text is expected to
        // be its English name even though a menu was open at death.
        player.killer = "Crab";
        playerDeath.Raise();
        Assert.True(ui.deathScreen.gameObject.activeSelf && ui.backDeffInterface.gameObject.activeSelf);
        Assert.False(ui.mainGameInterface.gameObject.activeSelf || ui.closeButton.gameObject.activeSelf);
        Assert.Equal("A crab got you", ui.dieText.text);

        // Rebirth drops the back panel that the death screen brought up and returns to the play
        // interface.
        reborn.Raise();
        Assert.True(ui.mainGameInterface.gameObject.activeSelf);
        Assert.False(ui.backDeffInterface.gameObject.activeSelf);

        // The next menu zooms in with its close and top buttons, and the death screen stays hidden.
        ui.ShowQuestPannel();
        Engine.RunFrames(10);
        Assert.True(ui.questsPannel.gameObject.activeSelf && ui.closeButton.gameObject.activeSelf && ui.topButtons.gameObject.activeSelf);
        Assert.False(ui.deathScreen.gameObject.activeSelf);
    }

    [Fact]
    public void TheEnergyPopUpShowsItsPriceAndRefillsForGoldOrForAnAd()
    {
        World();
        PlayerStats stats = player.currentPlayerStats;
        // 40 of 100 energy leaves 60% missing; the asserted price of 15 and the confirm that
        // follows take gold from 100 to 85 and energy to 100.
        stats.goldCoin = 100;
        stats.playerCurrentPower = 40;

        popUp.AddEnergy();
        Assert.True(popUp.popUp.gameObject.activeSelf);
        Assert.Equal(("Energy", "Refill your energy"), (popUp.popUpSubject.text, popUp.popUpDescription.text));
        // 60% of the energy is missing: 60% of 25 gold.
        Assert.Equal("15", popUp.coinCountText.text);
        Assert.True(popUp.confirmButton.gameObject.activeSelf && popUp.coinImage.gameObject.activeSelf);
        // The cancel button doubles as the ad offer, labelled with the _popup_video text.
        Assert.Equal("Watch", popUp.cansecButtonText.text);
        popUp.ConfirmButton();
        Assert.Equal((100, 85), (stats.playerCurrentPower, stats.goldCoin));
        Assert.False(popUp.popUp.gameObject.activeSelf || popUp.confirmButton.gameObject.activeSelf);

        // Too poor for the refill: only the ad is offered, and it adds its share of energy.
        stats.goldCoin = 5;
        stats.playerCurrentPower = 10;
        popUp.AddEnergy();
        Assert.False(popUp.confirmButton.gameObject.activeSelf);
        Assert.True(popUp.canselButton.gameObject.activeSelf);
        popUp.CanselButton();
        Engine.RunFrame();
        Assert.Equal((35, 5), (stats.playerCurrentPower, stats.goldCoin));
    }

    [Fact]
    public void TheCraftQueuePopUpsChargeTheirPriceForTheSkipOfTheQueueThatAskedAndForALockedSlot()
    {
        // withQueue adds a disabled queue controller, so the in-progress wood entry placed in its
        // first slot cannot be changed by its own timer during the test.
        World(withQueue: true);
        CraftQueueController queue = player.GetComponent<CraftQueueController>();
        queue.craftQueue[0] = new ItemInCraft(10, 2, woodId, ItemInQueueType.InProgress, 0);
        player.currentPlayerStats.goldCoin = 150;
        ui.ShowCraftPannel();
        Engine.RunFrames(10);
        CraftQueueDisplayer queueDisplayer = ui.craftPannel.GetComponent<CraftQueueDisplayer>();

        // Asking to skip shows the 10-gold price; confirming takes 150 to 140 and sets the entry's
        // timeToCraft to zero.
        queueDisplayer.ShowPopUp();
        Assert.True(popUp.confirmButton.gameObject.activeSelf);
        Assert.Equal("10", popUp.coinCountText.text);
        popUp.ConfirmButton();

        Assert.Equal((140, 0), (player.currentPlayerStats.goldCoin, queue.craftQueue[0].timeToCraft));
        Assert.False(popUp.popUp.gameObject.activeSelf);

        // A locked slot is offered at its price and bought on confirm.
        queueDisplayer.BuyQueueSlot(queueDisplayer.queue[1], EventArgs.Empty);
        Assert.Equal("100", popUp.coinCountText.text);
        popUp.ConfirmButton();
        Assert.Equal((40, ItemInQueueType.Available), (player.currentPlayerStats.goldCoin, queue.craftQueue[2].type));
    }

    /// <summary>
    /// Exit, the confirm left to test here: the instant build's is CraftingTests'
    /// (TechnologyBuildIsFinishedAtOnceForGold); the chest-page one is never opened, the chest having
    /// one page, open from the start (PlayerChest's list counts are both 1). Exit saves a loaded player
    /// first, so the game behind the pop-up is the host's start scene, booted for a known player.
    /// </summary>
    [Fact]
    public void TheBackKeyOpensTheExitPopUpAndConfirmSavesThePlayerAndQuits()
    {
        using TestServer server = new TestServer();
        // Seeding the server with a named player under SystemInfo.deviceUniqueIdentifier gives the
        // boot a saved player to load before exit has something to save.
        server.Post("player", "{\"localID\":\"" + SystemInfo.deviceUniqueIdentifier + "\",\"playerName\":\"Ann\"}");
        StartScene.Build(server.Url);
        Engine.RunFrame();
        GameManager game = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        Transform notice = game.startingNotifications.startingNotificationsPanel;
        // Each starting notice must be confirmed before the player load finishes, so the loop
        // presses confirm until the panel is no longer in the hierarchy.
        Assert.True(Engine.RunUntil(() => notice.gameObject.activeInHierarchy));
        while (notice.gameObject.activeInHierarchy)
        {
            game.startingNotifications.ConfirmButton();
        }
        Assert.True(Engine.RunUntil(() => game.playerLoaded, 3000));
        // The boot loaded the server's texts; the pop-up's are the test's.
        localization.LoadLocalizedText(Languages.English);
        // The pop-up is built on its own new root, outside the booted scene, and given the exit
        // subject key the English table resolves.
        popUp = MakePopUp(UI("Interface"));
        popUp.exitButtonSubject = "_popup_exit";
        Engine.RunFrame();

        // Android's back key.
        RuntimePlatform platform = Application.platform;
        Application.platform = RuntimePlatform.Android;
        Input.SetKey(KeyCode.Escape, true);
        // The platform and key are restored in finally, so a frame that throws still leaves later
        // tests with the real platform and no held back key.
        try
        {
            Engine.RunFrame();
        }
        finally
        {
            Input.SetKey(KeyCode.Escape, false);
            Application.platform = platform;
        }
        Assert.True(popUp.popUp.gameObject.activeSelf && popUp.confirmButton.gameObject.activeSelf);
        Assert.Equal(("Leave the island?", "Your progress is saved", "Confirm"), (popUp.popUpSubject.text, popUp.popUpDescription.text, popUp.confirmButtonText.text));

        // A gold value changed just before confirming must show up in the server's saved player,
        // which shows exit saved the current stats before the application stopped playing.
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerManager>().currentPlayerStats.goldCoin = 77;
        popUp.ConfirmButton();
        Assert.False(popUp.popUp.gameObject.activeSelf);
        Assert.True(Engine.RunUntil(() => !Application.isPlaying, 3000));
        Assert.Contains("\"goldCoin\":77", server.Get("player?localID=" + GameManager.currentID));
    }

    [Fact]
    public void TheShopSortsTheCatalogueIntoRowsByTabAndTheOfferPopUpShowsContentsAndPrice()
    {
        World();
        // The price must be set before InitializePurchasing runs again, so the store reports "4.99
        // USD" for the money offer when its tile is opened.
        StandInStore.SetPrice("super_1", 4.99m, "USD");
        purchases.InitializePurchasing();
        Engine.RunFrame();

        ui.ShowShopPannel();
        Engine.RunFrame();
        // Hot: the super pack fills a row; the pack and the single offer share the next one.
        Assert.Equal(new[] { new[] { "super_1" }, new[] { "pack_res", "wood_5" } }, Rows());

        shop.ShowResources();
        Engine.RunFrame();
        // A pack beside four single offers fills a row of 8; the fifth single offer starts a new row.
        Assert.Equal(new[] { new[] { "pack_res", "arrow_10", "berries_3", "stone_5", "wood_20" }, new[] { "wood_5" } }, Rows());
        shop.ShowEquipmant();
        Engine.RunFrame();
        Assert.Equal(new[] { new[] { "super_1" }, new[] { "spear_1" } }, Rows());
        shop.ShowCoin();
        Engine.RunFrame();
        // The coin tab sets isCoinPage, which the not-enough-gold pop-up later relies on to land
        // there.
        Assert.Equal(new[] { new[] { "gold_100", "keys_3" } }, Rows());
        Assert.True(shop.isCoinPage);

        shop.ShowResources();
        Engine.RunFrame();
        ShopSlotDisplay packTile = Tile("pack_res");
        // The tile shows the gold price as a plain number and the pack's English description.
        Assert.Equal("30", packTile.price.text);
        Assert.Equal("Wood and stone", packTile.slotDescription.text);
        packTile.OnPointerClick(null);
        Assert.True(shop.popupPanel.gameObject.activeSelf);
        Assert.Equal(("Builder pack", "30", "Buy"), (shop.itemName.text, shop.price.text, shop.buyText.text));
        Assert.True(shop.coinImage.gameObject.activeSelf);
        // Only the pack's two content cells are active, in the pack's listed order, and each shows
        // its count; the other two of the four cells stay hidden.
        Assert.Equal(new[] { "wood", "stone" }, shop.buyingItems.Where(c => c.gameObject.activeSelf).Select(c => c.icon.sprite.name));
        Assert.Equal("10", shop.buyingItems[1].countText.text);
        // Pressing a content cell shows its item's description, releasing hides it.
        List<string> described = new List<string>();
        // ShopItemDisplay's events are static, so the handlers are removed right after use and
        // cannot fire in later tests.
        ShopItemDisplay.ShopItemInfoShow show = (id, position) => described.Add(id);
        ShopItemDisplay.ShopItemInfoHide hide = () => described.Add("-");
        ShopItemDisplay.ShowDescriptionEvent += show;
        ShopItemDisplay.ItemInfoHideEvent += hide;
        shop.buyingItems[1].OnPointerDown(null);
        shop.buyingItems[1].OnPointerUp(null);
        ShopItemDisplay.ShowDescriptionEvent -= show;
        ShopItemDisplay.ItemInfoHideEvent -= hide;
        Assert.Equal(new[] { "stone", "-" }, described);

        // Closing the offer hides every content cell, so a smaller offer opened next cannot show
        // cells left from this one.
        shop.ClosePopup();
        Assert.All(shop.buyingItems, c => Assert.False(c.gameObject.activeSelf));
        // A money offer shows the store's price and no coin.
        shop.ShowHot();
        Engine.RunFrame();
        Tile("super_1").OnPointerClick(null);
        Assert.Equal("4.99 USD", shop.price.text);
        Assert.False(shop.coinImage.gameObject.activeSelf);
        Assert.Equal(3, shop.buyingItems.Count(c => c.gameObject.activeSelf));
    }

    [Fact]
    public void BuyingForGoldTakesTheGoldAndDeliversToTheCloudAndTooLittleGoldOpensTheAddGoldPopUp()
    {
        World();
        // reloads counts the raises of reloadCloud; the test expects two once the pack's two items
        // are delivered.
        player.currentPlayerStats.goldCoin = 50;
        Func<int> reloads = Listen(shopping.reloadCloud);
        OpenShop();

        // Buying pack_res takes its 30 gold from 50, leaving 20, and closes the offer before the
        // server's answer adds the deliveries.
        Tile("pack_res").OnPointerClick(null);
        shop.BuyButton();
        Assert.Equal(20, player.currentPlayerStats.goldCoin);
        Assert.False(shop.popupPanel.gameObject.activeSelf);
        Assert.True(Wait(() => cloud.cloudItems.cloudItems.Count == 2));
        // Sorting by name descending puts wood before stone whatever order the server's answers
        // arrived in.
        Assert.Equal(new[] { ("wood", 10), ("stone", 10) }, cloud.cloudItems.cloudItems.Select(c => (c.imageName, c.count)).OrderByDescending(c => c.imageName));
        Assert.All(cloud.cloudItems.cloudItems, c => Assert.Equal((CloudItemType.GoldPurchase, false), (c.sourceID, c.isTaken)));
        // Each delivery carries its own id from the server.
        Assert.All(cloud.cloudItems.cloudItems, c => Assert.Matches("^[0-9a-f]{32}$", c.id));
        Assert.NotEqual(cloud.cloudItems.cloudItems[0].id, cloud.cloudItems.cloudItems[1].id);
        Assert.Equal(2, reloads());
        // The cloud is kept where the game's download puts it.
        Assert.Contains("\"stone\"", PlayerPrefs.GetString("cloud_storage"));

        // Keys are a currency: they land in the purse, and the cloud keeps them as taken.
        int keys = player.currentPlayerStats.keyCoin;
        // keys_3 costs 20, the last of the gold: gold ends at 0 and keyCoin rises by 3, with the
        // cloud entry already marked taken.
        shop.ShowCoin();
        Engine.RunFrame();
        Tile("keys_3").OnPointerClick(null);
        shop.BuyButton();
        Assert.True(Wait(() => cloud.cloudItems.cloudItems.Count == 3));
        Assert.Equal((0, keys + 3), (player.currentPlayerStats.goldCoin, player.currentPlayerStats.keyCoin));
        Assert.True(cloud.cloudItems.cloudItems[2].isTaken);

        // Not enough gold: nothing is taken and the 'add gold' pop-up leads to the coin page.
        shop.ShowResources();
        Engine.RunFrame();
        Tile("wood_5").OnPointerClick(null);
        shop.BuyButton();
        Engine.RunFrames(5);
        Assert.Equal(0, player.currentPlayerStats.goldCoin);
        Assert.Equal(3, cloud.cloudItems.cloudItems.Count);
        Assert.True(popUp.popUp.gameObject.activeSelf);
        Assert.Equal(("Not enough gold", "To the shop"), (popUp.popUpSubject.text, popUp.confirmButtonText.text));
        popUp.ConfirmButton();
        Assert.True(shop.isCoinPage);
        Engine.RunFrame();
        Assert.Equal(new[] { new[] { "gold_100", "keys_3" } }, Rows());
        // The server heard each purchase start and how it ended.
        Assert.True(Wait(() => PurchaseStages().Count == 6));
        Assert.Contains("{\"purchaseID\":\"wood_5\",\"stageOfPurchase\":2}", PurchaseStages());

        // Turned off and on again, the manager still delivers.
        shopping.enabled = false;
        shopping.enabled = true;
        player.currentPlayerStats.goldCoin = 40;
        Tile("keys_3").OnPointerClick(null);
        shop.BuyButton();
        Assert.True(Wait(() => cloud.cloudItems.cloudItems.Count == 4));
        Assert.Equal(keys + 6, player.currentPlayerStats.keyCoin);
        // A unique id the server can't give delivers nothing.
        GameManager.webAddress = TestServer.BaseUrl + "down/";
        Tile("keys_3").OnPointerClick(null);
        shop.BuyButton();
        Assert.True(Wait(() => logs.Contains("Log: 404 Not Found") || cloud.cloudItems.cloudItems.Count > 4));
        Assert.Equal((4, keys + 6), (cloud.cloudItems.cloudItems.Count, player.currentPlayerStats.keyCoin));
    }

    [Fact]
    public void BuyingForMoneyDeliversOnlyWhatTheStoreReportsPaid()
    {
        // The store fails purchases by default, so the first attempt logs a user-cancelled failure
        // and delivers nothing.
        World();
        StandInStore.SetPrice("super_1", 4.99m, "USD");
        purchases.InitializePurchasing();
        Engine.RunFrame();
        OpenShop();
        shop.ShowHot();
        Engine.RunFrame();

        Tile("super_1").OnPointerClick(null);
        shop.BuyButton();
        Engine.RunFrames(20);
        Assert.Empty(cloud.cloudItems.cloudItems);
        Assert.Contains(logs, l => l.Contains("OnPurchaseFailed") && l.Contains("UserCancelled"));

        // With one successful purchase allowed, the super pack's three items arrive and each is
        // tagged MoneyPurchase.
        StandInStore.NextPurchaseSucceeds = true;
        Tile("super_1").OnPointerClick(null);
        shop.BuyButton();
        Assert.True(Wait(() => cloud.cloudItems.cloudItems.Count == 3));
        Assert.Equal(new[] { "leather_helmet", "small_bag", "spear" }, cloud.cloudItems.cloudItems.Select(c => c.imageName).OrderBy(n => n));
        Assert.All(cloud.cloudItems.cloudItems, c => Assert.Equal(CloudItemType.MoneyPurchase, c.sourceID));
    }

    [Fact]
    public void TheCloudListsWhatIsDeliveredTakingAnItemPutsItInTheBagAndAQuestChestOpensTheRoulette()
    {
        World();
        // Three deliveries: untaken wood, an already taken gold purchase and an untaken quest
        // chest; the list is expected to show only the two untaken ones.
        cloud.AddToCloud(CloudItemType.BoxOpen, "a1", new ShopItem("wood", true, 5), false);
        cloud.AddToCloud(CloudItemType.GoldPurchase, "a2", new ShopItem("goldCoinPurchase", true, 10), true);
        cloud.AddToCloud(CloudItemType.QuestComplete, "a3", new ShopItem("CommonBox", false, 1), false);
        OpenShop();

        shop.ShowCloud();
        Engine.RunFrame();
        List<CloudItemDisplay> cells = shop.cloudParent.GetComponentsInChildren<CloudItemDisplay>().ToList();
        Assert.Equal(new[] { "Wood", "not localized" }, cells.Select(c => c.itemNameText.text));
        Assert.Equal("5", cells[0].countText.text);
        Assert.Equal("Take", cells[0].takeButtonText.text);

        // Taking the wood puts 5 into the bag, marks the delivery taken and rebuilds the list down
        // to the chest.
        cells[0].Get();
        Engine.RunFrame();
        Assert.Equal(5, player.playerInventory.inventorySlots.Where(s => s.ItemID == woodId).Sum(s => s.CurrentCount));
        Assert.True(cloud.cloudItems.cloudItems[0].isTaken);
        cells = shop.cloudParent.GetComponentsInChildren<CloudItemDisplay>().ToList();
        Assert.Equal(new[] { "CommonBox" }, cells.Select(c => c.cloudItem.imageName));

        // With 2 keys, opening the chest shows the roulette with its key count, and both the key
        // and the ad buttons are enabled.
        player.currentPlayerStats.keyCoin = 2;
        cells[0].Get();
        Engine.RunFrame();
        Assert.True(roulette.transform.parent.gameObject.activeSelf);
        Assert.Equal("2", roulette.keysCount.text);
        Assert.True(roulette.keyButton.interactable && roulette.watchButton.interactable);
        // The reel shows the chest's prizes.
        int[] common = rewardsStorage.rewards[0].rewardList.Select(r => r.itemID).ToArray();
        Assert.All(roulette.rewardsContainer.GetComponentsInChildren<ItemInRewardDisplayer>(), d => Assert.Contains(d.reward.itemID, common));
    }

    [Fact]
    public void SpinningTheRouletteWithAKeyTakesTheChestDeliversThePrizeAndCountsTheOpenedCrate()
    {
        World();
        // RareBox is rewards[1]; a single key is enough for one spin.
        cloud.AddToCloud(CloudItemType.QuestComplete, "c1", new ShopItem("RareBox", false, 1), false);
        player.currentPlayerStats.keyCoin = 1;
        OpenShop();
        shop.ShowCloud();
        Engine.RunFrame();
        shop.cloudParent.GetComponentInChildren<CloudItemDisplay>().Get();
        Engine.RunFrame();

        // Spinning with a key spends it (1 to 0), disables both buttons while the reel runs, marks
        // the chest taken and counts one opened crate.
        roulette.UseKeyAndSpin();
        Assert.Equal(0, player.currentPlayerStats.keyCoin);
        Assert.False(roulette.keyButton.interactable || roulette.watchButton.interactable);
        Assert.True(cloud.cloudItems.cloudItems[0].isTaken);
        Assert.Equal(1, plot.currentQuest.progress);
        Assert.True(Wait(() => cloud.cloudItems.cloudItems.Count == 2));
        // The prize is a new BoxOpen delivery whose item name and count match an entry of the
        // RareBox list, item ids mapped to names through itemsStorage.
        CloudItem prize = cloud.cloudItems.cloudItems[1];
        Assert.Equal(CloudItemType.BoxOpen, prize.sourceID);
        Assert.Contains(rewardsStorage.rewards[1].rewardList, r => itemsStorage.Items.First(i => i.Id == r.itemID).Name == prize.imageName && r.count == prize.count);
        // The prize is the one the reel stops on, and the screen closes after the highlight.
        Assert.True(Wait(() => !roulette.transform.parent.gameObject.activeSelf));
        Assert.DoesNotContain(logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void OpeningAnEarnedCrateShowsItsContentsRemovesItAndDeliversThePrize()
    {
        World();
        // Reward index 1 is RareBox, so the first tile shows that sprite and a count of 1; the
        // open button stays off until a tile is picked.
        playerRewards.AddReward(1);
        ui.ShowQuestPannel();
        Engine.RunFrame();
        RewardDisplayer tile = crates.rewardsContainer.GetComponentsInChildren<RewardDisplayer>()[0];
        Assert.Equal(("RareBox", "1"), (tile.boxImage.sprite.name, tile.countText.text));
        Assert.False(crates.openCrateButton.interactable);

        // Pressing a crate shows what it may give; releasing hides it.
        ItemsInCrateDisplayer contents = crates.itemsInCrateDisplayer;
        // Pressing shows the crate's possible items in reward-list order, read here as sprite
        // names; releasing hides them.
        tile.OnPointerDown(null);
        Assert.True(contents.gameObject.activeSelf);
        Assert.Equal(new[] { "wood", "stone_axe", "arrow" },
            contents.GetComponentsInChildren<ItemInRewardDisplayer>().Select(c => c.ItemImage.sprite.name));
        tile.OnPointerUp(null);
        Assert.False(contents.gameObject.activeSelf);

        // Clicking highlights the tile and enables the open button, whose onClick MakeCrates wired
        // to Spin.
        tile.OnPointerClick(null);
        Assert.True(tile.highlight.gameObject.activeSelf);
        Assert.True(crates.openCrateButton.interactable);
        // Spin removes the reward at once, hides the emptied tile's box, disables the button again
        // and counts one opened crate.
        crates.openCrateButton.onClick.Invoke();
        Assert.Empty(playerRewards.rewards);
        Assert.False(tile.boxImage.gameObject.activeSelf);
        Assert.False(crates.openCrateButton.interactable);
        Assert.Equal(1, plot.currentQuest.progress);
        // The strip stops after 3 s; the screen is closed during the 2 s highlight.
        Engine.RunFrames(100);
        ui.CloseButton();
        Assert.True(Wait(() => cloud.cloudItems.cloudItems.Count == 1));
        CloudItem prize = cloud.cloudItems.cloudItems[0];
        Assert.Equal(CloudItemType.BoxOpen, prize.sourceID);
        Assert.Contains(rewardsStorage.rewards[1].rewardList, r => itemsStorage.Items.First(i => i.Id == r.itemID).Name == prize.imageName);
        // The close grants nothing more.
        Assert.False(Engine.RunUntil(() => cloud.cloudItems.cloudItems.Count > 1, 300));
        Assert.DoesNotContain(logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void SettingsChangeLanguageNameSoundAndMusicCopyTheIdAndLinkGoogle()
    {
        World();
        player.currentPlayerStats.playerName = "Ann";
        ui.ShowSettingsPannel();
        Engine.RunFrame();
        // The dropdown lists the languages in enum order, and the name, id and unlinked status
        // come from the stats and the current id.
        Assert.Equal(new[] { "English", "Russian" }, settings.dropdown.options.Select(o => o.text));
        Assert.Equal(("Ann", GameManager.currentID, "Not linked"), (settings.inputField.text, settings.idText.text, settings.connctionStatusText.text));

        Text label = settings.GetComponentInChildren<LocalizedUIText>().GetComponent<Text>();
        Assert.Equal("Wood", label.text);
        // Choosing Russian loads that table, and the wood label shows its Russian text; English is
        // loaded again so later texts resolve as before.
        settings.dropdown.value = (int)Languages.Russian;
        settings.LanguageSelect();
        Assert.Equal(Languages.Russian, localization.language);
        Assert.Equal("Дерево", label.text);
        localization.LoadLocalizedText(Languages.English);

        // Confirming the same new name twice changes the name once and raises changeNameEvent
        // once.
        Func<int> renamed = Listen(player.changeNameEvent);
        settings.inputField.text = "Bob";
        settings.Confirm();
        settings.Confirm();
        Assert.Equal(("Bob", 1), (player.currentPlayerStats.playerName, renamed()));

        // Sound off sets the listener volume to zero and saves "off"; sound on restores 1 and
        // deletes the key rather than saving another value.
        settings.Sound();
        Assert.Equal((0f, "off"), (AudioListener.volume, PlayerPrefs.GetString("soundSetting")));
        Assert.Equal(Vector2.zero, ((RectTransform)settings.soundBack).anchoredPosition);
        settings.Sound();
        Assert.Equal(1f, AudioListener.volume);
        Assert.False(PlayerPrefs.HasKey("soundSetting"));

        // The camera's music is playing from World; the toggle stops it and saves "off" under
        // musicSetting.
        Assert.True(music.isPlay && music.audioSource.isPlaying);
        settings.Music();
        Assert.False(music.isPlay || music.audioSource.isPlaying);
        Assert.Equal("off", PlayerPrefs.GetString("musicSetting"));

        settings.CopyID();
        Assert.Equal(GameManager.currentID, GUIUtility.systemCopyBuffer);

        // Linking Google goes through the pop-up and the sign-in, then saves the player with the id.
        player.currentPlayerStats.localID = GameManager.currentID;
        settings.TryAddGoogleID();
        Assert.Equal("Link Google", popUp.popUpSubject.text);
        StandInSignIn.NextSignInUserId = "google-7";
        popUp.ConfirmButton();
        Assert.True(Wait(() => player.currentPlayerStats.googleID == "google-7"));
        Assert.True(Wait(() => (TestServer.Shared.Get("player?localID=" + GameManager.currentID) ?? "").Contains("google-7")));
        settings.SetConnectionText();
        Assert.Equal("Linked", settings.connctionStatusText.text);
        // Linked, the same button offers to unlink.
        settings.TryAddGoogleID();
        Assert.Equal("Unlink Google", popUp.popUpSubject.text);
    }

    [Fact]
    public void EachRewardedAdGivesItsRewardWhenTheAdFinishes()
    {
        // withTravel adds the travel controller that TravelVideo acts on; the stats start at 0
        // gold and 50 energy.
        World(withTravel: true);
        PlayerStats stats = player.currentPlayerStats;
        stats.localID = GameManager.currentID;
        stats.goldCoin = 0;
        stats.playerCurrentPower = 50;

        // The coin ad gives 1 gold and the energy ad 25 energy, 50 to 75, each applied over one
        // frame.
        ads.CoinVideo();
        Engine.RunFrame();
        ads.EnergyVideo();
        Engine.RunFrame();
        Assert.Equal((1, 75), (stats.goldCoin, stats.playerCurrentPower));

        // A skipped or failed ad gives nothing.
        StandInAds.Result = ShowResult.Skipped;
        ads.CoinVideo();
        Engine.RunFrame();
        StandInAds.Result = ShowResult.Finished;
        StandInAds.Ready = false;
        ads.CoinVideo();
        Engine.RunFrame();
        StandInAds.Ready = true;
        Assert.Equal(1, stats.goldCoin);

        // Travel: the journey's start moves back, so the arrival comes sooner.
        TravelController travel = player.GetComponent<TravelController>();
        // As on the map: the journey starts once the controller has the server's clock.
        Assert.True(Wait(() => travel.currentTimer != default(DateTime)));
        travel.StartTravel(600);
        Assert.True(Wait(() => travel.timeStartTraveling != default(DateTime)));
        DateTime started = travel.timeStartTraveling;
        // The ad moves the start back by travelTimeDecrement seconds, so the difference from the
        // earlier start is exactly minus that value.
        ads.TravelVideo();
        Assert.True(Wait(() => travel.timeStartTraveling != started));
        Assert.Equal(-ads.travelTimeDecrement, (travel.timeStartTraveling - started).TotalSeconds);

        // Loot box: the screen that asked spins.
        cloud.AddToCloud(CloudItemType.QuestComplete, "c1", new ShopItem("CommonBox", false, 1), false);
        OpenShop();
        shop.ShowCloud();
        Engine.RunFrame();
        shop.cloudParent.GetComponentInChildren<CloudItemDisplay>().Get();
        Engine.RunFrame();
        // The ad spin takes the chest and counts the first opened crate of this test; the wait
        // covers the reel and the highlight.
        roulette.WatchAdAndSpin();
        Engine.RunFrame();
        Assert.True(cloud.cloudItems.cloudItems[0].isTaken);
        Assert.Equal(1, plot.currentQuest.progress);
        Assert.True(Wait(() => !roulette.transform.parent.gameObject.activeSelf));

        // Reward 0 is CommonBox; the ad path removes it as the open button would and brings the
        // crate count to 2.
        playerRewards.AddReward(0);
        ui.ShowQuestPannel();
        Engine.RunFrame();
        crates.rewardsContainer.GetComponentsInChildren<RewardDisplayer>()[0].OnPointerClick(null);
        crates.OnWatchWithAdButtonClick();
        Engine.RunFrame();
        Assert.Empty(playerRewards.rewards);
        Assert.Equal(2, plot.currentQuest.progress);

        // Revive: the player comes back where it fell, through a reload of the scene.
        Func<int> loading = Listen(gameManager.showLoadingScreen);
        // Reviving marks the player to spawn where it fell and raises showLoadingScreen once for
        // the scene reload.
        ads.DieVideo();
        Engine.RunFrame();
        Assert.True(stats.isSpawnInLocation);
        Assert.Equal(1, loading());
    }

    [Fact]
    public void ARaisedGameEventReachesEachListenerOnceHoweverOftenTheyWereReEnabled()
    {
        // One plain listener and one list entry answer the same event on a host that stays
        // inactive until ListenList turns it on.
        GameEvent gameEvent = ScriptableObject.CreateInstance<GameEvent>();
        GameObject host = new GameObject("Listeners");
        host.SetActive(false);
        int single = 0;
        int listed = 0;
        GameEventListener listener = host.AddComponent<GameEventListener>();
        listener.Event = gameEvent;
        listener.Response = new UnityEvent();
        listener.Response.AddListener(() => single++);
        ListenList(host, (gameEvent, () => listed++));

        // Three more off and on cycles would add three registrations if enabling added one without
        // disabling removing it; each response must still run once per raise.
        for (int i = 0; i < 3; i++)
        {
            host.SetActive(false);
            host.SetActive(true);
        }
        gameEvent.Raise();
        Assert.Equal((1, 1), (single, listed));

        // An inactive host hears nothing, so both counts stay at 1.
        host.SetActive(false);
        gameEvent.Raise();
        Assert.Equal((1, 1), (single, listed));
    }

    [Fact]
    public void TheDeveloperPanelsHpButtonsTakeAndGiveBackHp()
    {
        World();
        // The panel's buttons are wired by hand as its scene wires them; each press changes HP by
        // 10, 100 to 90 and back to 100.
        ServicePanel panel = UI("ServicePanel").AddComponent<ServicePanel>();
        panel.playerStatsSO = statsSO;
        Button minus = UI<Button>("HPMinus", panel.transform);
        minus.onClick.AddListener(() => panel.ChangeHPButton(false));
        Button plus = UI<Button>("HPPlus", panel.transform);
        plus.onClick.AddListener(() => panel.ChangeHPButton(true));

        minus.onClick.Invoke();
        Assert.Equal(90, player.currentPlayerStats.playerCurrentHP);
        plus.onClick.Invoke();
        Assert.Equal(100, player.currentPlayerStats.playerCurrentHP);
    }

    // ---- rules ----

    [Fact]
    public void TheCloudLoadsTheDownloadedCopyAndAnUnreadableOrMissingCopyLeavesItEmpty()
    {
        // sourceID 1 is read as MoneyPurchase, and the stored localID is kept along with the
        // items.
        PlayerPrefs.SetString("cloud_storage", "{\"localID\":\"p1\",\"cloudItems\":[{\"id\":\"x\",\"imageName\":\"wood\",\"inStuck\":true,\"count\":4,\"sourceID\":1,\"isTaken\":false}]}");
        cloud.LoadItems();
        Assert.Equal(("p1", "wood", 4, CloudItemType.MoneyPurchase), (cloud.cloudItems.localID, cloud.cloudItems.cloudItems[0].imageName, cloud.cloudItems.cloudItems[0].count, cloud.cloudItems.cloudItems[0].sourceID));
        // Taking what is not there (IndexOf found nothing) changes nothing.
        cloud.TakeFromCloud(-1);
        Assert.False(cloud.cloudItems.cloudItems[0].isTaken);

        // Each unreadable or empty copy still leaves a non-null storage with an empty list, so
        // code reading cloudItems needs no null check.
        foreach (string copy in new[] { "", "{}", "not json" })
        {
            PlayerPrefs.SetString("cloud_storage", copy);
            cloud.LoadItems();
            Assert.NotNull(cloud.cloudItems);
            Assert.Empty(cloud.cloudItems.cloudItems);
        }
    }

    [Fact]
    public void TheMusicStartsAsTheSettingsSavedIt()
    {
        // With no saved setting, a new camera's music starts playing.
        MusicSoundManager playing = CameraObject("Camera1").GetComponent<MusicSoundManager>();
        Assert.True(playing.isPlay && playing.audioSource.isPlaying);
        PlayerPrefs.SetString("musicSetting", "off");
        // After "off" is saved, a second camera starts silent, and setting isPlay to true starts
        // its source.
        MusicSoundManager silent = CameraObject("Camera2").GetComponent<MusicSoundManager>();
        Assert.False(silent.isPlay || silent.audioSource.isPlaying);
        silent.isPlay = true;
        Assert.True(silent.audioSource.isPlaying);
    }

    [Fact]
    public void AnEmptyCrateTileShowsNothingAndAnswersNoClick()
    {
        // The tile is wired while inactive so its components wake with their fields set; both
        // click and press handlers add to one counter.
        GameObject go = UI("Tile");
        go.SetActive(false);
        RewardDisplayer tile = go.AddComponent<RewardDisplayer>();
        tile.boxImage = UI<Image>("Box", go.transform);
        tile.countTransform = UI("Count", go.transform).transform;
        tile.countText = tile.countTransform.gameObject.AddComponent<Text>();
        tile.highlight = UI("Highlight", go.transform).transform;
        go.SetActive(true);
        int clicks = 0;
        tile.onClick += (sender, args) => clicks++;
        tile.onPointerUpDown += (sender, args) => clicks++;

        // A count of 0 hides the box and the count, and neither a click nor a press raises an
        // event.
        tile.Reward = new RewardController { count = 0, reward = rewardsStorage.rewards[0] };
        tile.Display();
        tile.OnPointerClick(null);
        tile.OnPointerDown(null);
        Assert.False(tile.boxImage.gameObject.activeSelf || tile.countTransform.gameObject.activeSelf);
        Assert.Equal(0, clicks);
    }

    // ---- the scene ----

    void World(bool withTravel = false, bool withQueue = false)
    {
        // The catalogue goes in first so the shop and purchases find offers; MakePlayer must come
        // before MakeInterface, which reads the queue controller off the player, and the last
        // frame runs the new objects' first updates.
        shopStorage.LoadItems(catalogue);
        MakeCamera();
        MakeGameManager();
        // As the boot does once the starting parameters are in (GameManager.EndDownloadStartingInfo).
        purchases.InitializePurchasing();
        MakePlayer(withTravel, withQueue);
        player.currentPlayerStats.fromIsland = "Home";
        player.currentPlayerStats.toIsland = "Home";
        MakeInterface();
        Engine.RunFrame();
    }

    void OpenShop()
    {
        ui.ShowShopPannel();
        Engine.RunFrames(10);
    }

    MusicSoundManager MakeCamera()
    {
        // Keeps the camera's music manager so the settings test can check that the Music toggle
        // stops it.
        GameObject go = CameraObject("Main Camera");
        music = go.GetComponent<MusicSoundManager>();
        return music;
    }

    static GameObject CameraObject(string name)
    {
        // Built inactive with the MainCamera tag, an audio clip and the follower's three vector
        // assets set before activation, so the music manager wakes with its source ready.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.tag = "MainCamera";
        go.AddComponent<Camera>();
        go.AddComponent<AudioSource>().clip = new AudioClip("theme");
        CameraFollower follower = go.AddComponent<CameraFollower>();
        follower.targetPosition = ScriptableObject.CreateInstance<Vector3SO>();
        follower.Offset = ScriptableObject.CreateInstance<Vector3SO>();
        follower.Rotation = ScriptableObject.CreateInstance<Vector3SO>();
        go.AddComponent<MusicSoundManager>();
        go.SetActive(true);
        return go;
    }

    void MakeGameManager()
    {
        // Built inactive so its components wake only after the fields below are set; Events gives
        // each of its unset event fields an asset of its own.
        GameObject go = new GameObject("GameManager");
        go.SetActive(false);
        go.tag = "GameManager";
        gameManager = go.AddComponent<GameManager>();
        // Its boot (version check, downloads, scene routing) belongs to the start; the address is set
        // straight to the server stand-in.
        gameManager.enabled = false;
        gameManager.buildVersion = UI<Text>("Version", go.transform);
        gameManager.scenesManager = scenesManager;
        gameManager.playerStatsSO = statsSO;
        gameManager.localizationDictionary = localization;
        Events(gameManager);
        // The sign-in component needs its own googleLoginEvent, which the settings test's linking
        // path goes through.
        SocialLogin social = go.AddComponent<SocialLogin>();
        social.googleLoginEvent = ScriptableObject.CreateInstance<GameEvent>();
        purchases = go.AddComponent<PurchaseManager>();
        purchases.playerStatsSO = statsSO;
        purchases.itemList = new List<string>();
        purchases.itemStorage = shopStorage;
        // The shopping manager delivers purchases into the shared cloud and raises reloadCloud,
        // which the gold purchase test counts.
        shopping = go.AddComponent<ShoppingManager>();
        shopping.cloudStorage = cloud;
        shopping.playerStatsSO = statsSO;
        shopping.reloadCloud = ScriptableObject.CreateInstance<GameEvent>();
        shopping.adjustReporter = go.AddComponent<AdjustReporter>();
        shopping.adjustReporter.statsSO = statsSO;
        go.SetActive(true);
        // Set after activation because only the boot-disabled game manager reads it, and only when
        // a test calls into it.
        gameManager.purchaseManager = purchases;
    }

    void MakePlayer(bool withTravel, bool withQueue)
    {
        // The man model is the one AddInventory hands the equipment, with two named children; the
        // woman model stays empty.
        GameObject go = new GameObject("Player");
        go.SetActive(false);
        go.tag = "Player";
        GameObject man = new GameObject("Man");
        man.transform.SetParent(go.transform);
        new GameObject("Hair").transform.SetParent(man.transform);
        new GameObject("Default_Pants").transform.SetParent(man.transform);
        GameObject woman = new GameObject("Woman");
        woman.transform.SetParent(go.transform);
        go.AddComponent<AudioSource>();
        player = go.AddComponent<PlayerManager>();
        player.currentPlayerStatsSO = statsSO;
        player.manModel = man;
        player.womanModel = woman;
        // One notification event is shared by the player, the inventory and the craft queue.
        NotificationEvent notifications = ScriptableObject.CreateInstance<NotificationEvent>();
        player.notificationEvent = notifications;
        Events(player);
        Inventory inventory = AddInventory(go, statsSO, itemsStorage, man.transform);
        inventory.scenesManager = scenesManager;
        inventory.notificationEvent = notifications;
        playerRewards = go.AddComponent<PlayerRewards>();
        playerRewards.rewardsStorage = rewardsStorage;
        // The story quests are tested with the quests; here it only counts the opened crates of its
        // current quest.
        plot = go.AddComponent<PlotSequenceController>();
        // Disabled so its story logic never runs; only its currentQuest counts crates.
        plot.enabled = false;
        plot.currentQuest = new QuestController(crateQuest);
        if (withTravel)
        {
            TravelController travel = go.AddComponent<TravelController>();
            travel.playerStatsSO = statsSO;
            travel.scenesManager = scenesManager;
            travel.travelingTimerEvent = ScriptableObject.CreateInstance<GameEvent>();
            travel.startTravelingEvent = ScriptableObject.CreateInstance<GameEvent>();
            travel.endTravelingEvent = ScriptableObject.CreateInstance<GameEvent>();
        }
        if (withQueue)
        {
            // The queue's own timing (its countdown and the server's craft timer) is tested with the
            // crafting; here it only holds the queue that the pop-up skips.
            CraftQueueController queue = go.AddComponent<CraftQueueController>();
            queue.enabled = false;
            queue.storage = itemsStorage;
            queue.playerStatsSO = statsSO;
            queue.craftQContrSO = ScriptableObject.CreateInstance<CraftQueueControllerSO>();
            queue.notification = notifications;
            queue.InitCraftQueue();
        }
        go.SetActive(true);
        // Loading the bag and equipment waits for activation, when the inventory's components have
        // woken.
        inventory.LoadInventoryData();
        inventory.LoadEquipmentData();
    }

    void MakeInterface()
    {
        // The root stays inactive until every field is wired, so InterfaceController and the other
        // components wake with their panels set.
        GameObject root = UI("Interface");
        root.SetActive(false);
        root.AddComponent<Canvas>();
        AudioSource audio = root.AddComponent<AudioSource>();
        InterfaceSoundManager sounds = root.AddComponent<InterfaceSoundManager>();
        sounds.audioSource = audio;
        sounds.dieScreen = new AudioClip("die");
        sounds.openInventory = new AudioClip("open");
        root.AddComponent<InterfaceCameraController>().scenesManager = scenesManager;
        Transform r = root.transform;

        ui = root.AddComponent<InterfaceController>();
        ui.ICSO = interfaceSO;
        ui.menuState = menuState;
        ui.scenesManager = scenesManager;
        ui.playerStatsSO = statsSO;
        ui.localizationDictionary = localization;
        ui.mainGameInterface = UI("Main", r).transform;
        ui.backDeffInterface = Panel("Back", r);
        // These four map-mode parts go directly under the root, outside the back panel, so hiding
        // the back panel for the map leaves them visible.
        foreach (string name in new[] { "globalMapInterface", "globalMapOverInterface", "mapButton", "globalMapPathes" })
        {
            typeof(InterfaceController).GetField(name).SetValue(ui, Panel(name, r));
        }
        // Each menu window is a hidden child of the back panel and assigned through reflection by
        // field name, so a renamed field fails here at GetField.
        foreach (string name in new[] { "equipment", "inventory", "box", "restorableObject", "repairObject", "craftPannel",
            "technologiesPanel", "loadingNewScene", "playerChestTransform", "shipChestTransform", "questsPannel", "playerLootPannel", "workbenchPannel", "buildingsPannel", "deathScreen" })
        {
            typeof(InterfaceController).GetField(name).SetValue(ui, Panel(name, ui.backDeffInterface));
        }
        ui.closeButton = UI("Close", r).transform;
        // The die text is a child of the death screen, so it is shown and hidden with it.
        ui.dieTextString = UI("DieText", ui.deathScreen).transform;
        ui.dieText = ui.dieTextString.gameObject.AddComponent<Text>();
        ui.topButtons = TopButtons(r);
        CurrenciesController currencies = UI<CurrenciesController>("Currencies", r);
        currencies.goldTransform = UI("Gold", currencies.transform).transform;
        currencies.techTransform = UI("Tech", currencies.transform).transform;
        currencies.keyTransform = UI("Keys", currencies.transform).transform;
        ui.currenciesController = currencies;

        // The shop must be built before the ads below, since MakeShop is what creates the roulette
        // they are linked to.
        MakeMap(ui.globalMapInterface);
        ui.shopPanel = Panel("Shop", ui.backDeffInterface);
        shop = MakeShop(ui.shopPanel);
        ui.settingsPanel = Panel("Settings", ui.backDeffInterface);
        settings = MakeSettings(ui.settingsPanel);
        // Crates and the diary both live on the quest panel, so opening quests shows the earned
        // crates and the diary together.
        crates = MakeCrates(ui.questsPannel);
        DiaryDisplayer diary = ui.questsPannel.gameObject.AddComponent<DiaryDisplayer>();
        diary.playerDiary = ScriptableObject.CreateInstance<PlayerDiary>();
        foreach (string name in new[] { "diaryContainer", "lettersContainer", "letterContent", "letterHighlighte", "questContainer", "questContent", "questHighlighte" })
        {
            typeof(DiaryDisplayer).GetField(name).SetValue(diary, Panel(name, ui.questsPannel));
        }

        // The ad manager is linked both ways to the roulette and the crates, so an ad started from
        // either screen spins the screen that asked.
        ads = root.AddComponent<AppodealManager>();
        ads.rewardsDisplayer = crates;
        ads.rouletteDisplayer = roulette;
        roulette.appodealManager = ads;
        crates.appodealManager = ads;
        popUp = MakePopUp(root);
        // Only World(withQueue: true) adds a queue controller; without it the pop-up has no craft
        // displayer.
        CraftQueueController queueController = player.GetComponent<CraftQueueController>();
        if (queueController != null)
        {
            popUp.craft = MakeQueue(ui.craftPannel, queueController.craftQContrSO);
        }
        root.SetActive(true);
    }

    // The map screen with the one island the player is on.
    void MakeMap(Transform parent)
    {
        // Every public field still null and of type Transform, Text or Image gets a new child of
        // that kind; fields of other types keep what the map set itself.
        GameObject go = UI("GlobalMap", parent);
        GlobalMap map = go.AddComponent<GlobalMap>();
        foreach (FieldInfo field in typeof(GlobalMap).GetFields().Where(f => f.GetValue(map) == null))
        {
            if (field.FieldType == typeof(Transform))
            {
                field.SetValue(map, UI(field.Name, go.transform).transform);
            }
            else if (field.FieldType == typeof(Text) || field.FieldType == typeof(Image))
            {
                field.SetValue(map, UI(field.Name, go.transform).AddComponent(field.FieldType));
            }
        }
        map.localizationDictionary = localization;
        map.playerStatsSO = statsSO;
        map.locationName = new List<Text>();
        map.dangerLevelLine = new List<Transform>();
        // The bottom button was filled as a plain Transform, so it gets an Image added here.
        map.bottomButton.gameObject.AddComponent<Image>();
        GameObject targeter = UI("Targeter", go.transform);
        targeter.SetActive(false);
        MapTargeter arrow = targeter.AddComponent<MapTargeter>();
        arrow.targetIcon = UI("Arrow", targeter.transform).transform;
        // The screen's edges: top, right, bottom, left.
        arrow.directions = new[] { new Vector3(0, 100, 0), new Vector3(100, 0, 0), new Vector3(0, -100, 0), new Vector3(-100, 0, 0) }
            .Select(edge => { Transform t = UI("Edge", targeter.transform).transform; t.position = edge; return t; }).ToList();

        // Named Home to match the current scene, and kept inactive until its marker and activator
        // are wired.
        GameObject island = UI("Home", map.mapContainer);
        island.SetActive(false);
        IslandManager manager = island.AddComponent<IslandManager>();
        manager.newItemSprites = new List<Sprite>();
        manager.newItemsContainers = new List<Transform>();
        manager.newItemIcons = new List<Image>();
        manager.enterButtonPlace = UI("Enter", island.transform).transform;
        GameObject marker = UI("Marker", island.transform);
        marker.AddComponent<Image>();
        MapTargeterActivator activator = marker.AddComponent<MapTargeterActivator>();
        // The activator does not run at start; it links the marker to the targeter and the
        // island's rect.
        activator.workAfterStart = false;
        activator.targeter = targeter.transform;
        activator.target = island.transform;
        activator.targetRect = (RectTransform)island.transform;
        manager.currentIslandMarker = marker.transform;
        island.SetActive(true);
    }

    ShopDisplay MakeShop(Transform panel)
    {
        ShopDisplay display = panel.gameObject.AddComponent<ShopDisplay>();
        display.shopItemStorage = shopStorage;
        display.itemsStorage = itemsStorage;
        display.spriteAtlasContainer = atlases;
        display.localization = localization;
        display.cloudStorage = cloud;
        // Rows and offer tiles share one container, which is where Rows and Tile look for them.
        display.shopContainer = UI("Rows", panel).transform;
        display.purchaseContainer = display.shopContainer;
        // The row template is marked by its HorizontalLayoutGroup, which is how Rows tells rows
        // from other children of the container.
        display.productLine = UI("ProductLine", prefabs.transform);
        display.productLine.AddComponent<HorizontalLayoutGroup>();
        display.simpleLot = Lot("SimpleLot");
        display.packLot = Lot("PackLot");
        display.superPackLot = Lot("SuperPackLot");
        display.cloudParent = UI("Cloud", panel).transform;
        display.cloudSlider = UI("CloudSlider", panel).transform;
        display.cloudItem = CloudCell();
        display.highLightList = new List<Transform>();
        display.iconImageList = new List<Transform>();
        display.topTextList = new List<Transform>();

        Transform popup = Panel("Offer", panel);
        display.popupPanel = popup;
        display.mainImage = UI<Image>("Image", popup);
        display.itemName = UI<Text>("Name", popup);
        display.itemDescription = UI<Text>("Description", popup);
        display.buyingItems = new List<ShopItemDisplay>();
        // Four content cells, hidden until an offer fills them; the super pack uses three and the
        // pack two.
        for (int i = 0; i < 4; i++)
        {
            GameObject cell = UI("Content" + i, popup);
            cell.SetActive(false);
            ShopItemDisplay item = cell.AddComponent<ShopItemDisplay>();
            item.spriteAtlasContainer = atlases;
            item.icon = UI<Image>("Icon", cell.transform);
            item.countTransform = UI("Count", cell.transform).transform;
            item.countText = item.countTransform.gameObject.AddComponent<Text>();
            display.buyingItems.Add(item);
        }
        display.buyButton = UI("Buy", popup).transform;
        display.buyText = UI<Text>("BuyText", display.buyButton);
        display.coinImage = UI("Coin", display.buyButton).transform;
        display.price = UI<Text>("Price", display.buyButton);

        // The roulette screen, closed until a chest is opened from the cloud.
        Transform screen = Panel("RouletteScreen", panel);
        GameObject go = UI("Roulette", screen);
        roulette = go.AddComponent<RouletteDisplayer>();
        roulette.rewardsStorage = rewardsStorage;
        roulette.itemsStorage = itemsStorage;
        roulette.atlases = atlases;
        roulette.playerStats = statsSO;
        // The roulette reel has eight cells for the chest's prizes.
        roulette.rewardsContainer = Reel(go.transform, 8);
        roulette.watchButton = UI<Button>("Watch", go.transform);
        roulette.keyButton = UI<Button>("Key", go.transform);
        roulette.keysCount = UI<Text>("Keys", go.transform);
        roulette.scrollRect = UI<ScrollRect>("Scroll", go.transform);
        roulette.scrollRect.content = (RectTransform)roulette.rewardsContainer;
        roulette.shinigPrefab = Shining();
        display.rouletteDisplayer = roulette;
        return display;
    }

    AllRewardsDisplayer MakeCrates(Transform panel)
    {
        // Four crate tiles, which the crate tests index from the first.
        GameObject go = UI("Crates", panel);
        AllRewardsDisplayer display = go.AddComponent<AllRewardsDisplayer>();
        display.atlases = atlases;
        display.itemsStorage = itemsStorage;
        display.rewardsContainer = UI("Tiles", go.transform).transform;
        for (int i = 0; i < 4; i++)
        {
            GameObject cell = UI("Tile" + i, display.rewardsContainer);
            RewardDisplayer tile = cell.AddComponent<RewardDisplayer>();
            tile.boxImage = UI<Image>("Box", cell.transform);
            tile.countTransform = UI("Count", cell.transform).transform;
            tile.countText = tile.countTransform.gameObject.AddComponent<Text>();
            tile.highlight = Panel("Highlight", cell.transform);
        }
        display.rouletteItemsContainer = Reel(go.transform, 6);
        display.scrollRect = UI<ScrollRect>("Scroll", go.transform);
        display.scrollRect.content = (RectTransform)display.rouletteItemsContainer;
        display.openCrateButton = UI<Button>("Open", go.transform);
        // The open button is wired to Spin as a listener, since the crate test opens through
        // onClick.
        display.openCrateButton.onClick.AddListener(display.Spin);
        display.openWithAdButton = UI<Button>("OpenWithAd", go.transform);
        display.openNextButton = UI<Button>("OpenNext", go.transform);
        display.shinigPrefab = Shining();
        GameObject contents = UI("CrateContents", go.transform);
        contents.SetActive(false);
        display.itemsInCrateDisplayer = contents.AddComponent<ItemsInCrateDisplayer>();
        display.itemsInCrateDisplayer.atlases = atlases;
        // Four cells for a crate's possible items; RareBox fills three.
        display.itemsInCrateDisplayer.itemsContainer = Reel(contents.transform, 4);
        return display;
    }

    CraftQueueDisplayer MakeQueue(Transform panel, CraftQueueControllerSO queueSO)
    {
        // Four queue cells, each with its own lock image, the cells that BuyQueueSlot is given.
        CraftQueueDisplayer display = panel.gameObject.AddComponent<CraftQueueDisplayer>();
        display.craftQueue = queueSO;
        display.rightTime = ScriptableObject.CreateInstance<RightTime>();
        display.rightTime.localizationDictionary = localization;
        display.atlases = atlases;
        display.queueContainer = UI("Queue", panel).transform;
        for (int i = 0; i < 4; i++)
        {
            ItemInCraftDisplayer cell = UI<ItemInCraftDisplayer>("Slot" + i, display.queueContainer);
            cell.ItemImage = UI<Image>("Image", cell.transform);
            cell.countText = UI<Text>("Count", cell.transform);
            cell.notificationPanel = UI("Notification", cell.transform).transform;
            cell.notificationText = cell.notificationPanel.gameObject.AddComponent<Text>();
            cell.LockImageTransform = UI("Lock", cell.transform).transform;
        }
        display.currentItem = UI<Image>("Current", panel);
        display.timerText = UI<Text>("Timer", panel);
        display.countText = UI<Text>("Count", panel);
        display.skipButton = UI<Button>("Skip", panel).transform;
        display.skipPriceText = UI<Text>("SkipPrice", display.skipButton);
        display.PlayerCoins = UI<Text>("Coins", panel);
        display.popUpController = popUp;
        return display;
    }

    SettingsController MakeSettings(Transform panel)
    {
        // The settings read and write the shared stats and localization; the label keyed wood is
        // the text the language test watches.
        SettingsController controller = panel.gameObject.AddComponent<SettingsController>();
        controller.localizationDictionary = localization;
        controller.statsSO = statsSO;
        controller.settingsPanel = panel;
        controller.interfaceControllerSO = interfaceSO;
        controller.dropdown = UI<Dropdown>("Language", panel);
        controller.inputField = UI<InputField>("Name", panel);
        controller.exeptionButton = UI("Exceptions", panel).transform;
        controller.connctionStatusText = UI<Text>("Connection", panel);
        controller.connIcon = UI("ConnectionIcon", panel).transform;
        controller.musicBack = UI("Music", panel).transform;
        controller.soundBack = UI("Sound", panel).transform;
        controller.idText = UI<Text>("ID", panel);
        LocalizedUIText label = UI<LocalizedUIText>("Label", panel);
        label.gameObject.AddComponent<Text>();
        label.key = "wood";
        label.currentDictionary = localization;
        return controller;
    }

    PopUpController MakePopUp(GameObject root)
    {
        // The cancel button also carries the ad icon and a background that can switch between the
        // normal and video sprites.
        PopUpController controller = root.AddComponent<PopUpController>();
        Transform box = UI("PopUp", root.transform).transform;
        controller.popUp = box;
        controller.canselButton = Panel("Cancel", box);
        controller.cansecButtonText = UI<Text>("Text", controller.canselButton);
        controller.cancelBackGround = controller.canselButton.gameObject.AddComponent<Image>();
        controller.addsIcon = UI("Ads", controller.canselButton).transform;
        controller.confirmButton = Panel("Confirm", box);
        controller.confirmButtonText = UI<Text>("Text", controller.confirmButton);
        controller.coinCount = Panel("Coins", box);
        controller.coinCountText = UI<Text>("Text", controller.coinCount);
        controller.coinImage = Panel("Coin", box);
        controller.popUpSubject = UI<Text>("Subject", box);
        controller.popUpDescription = UI<Text>("Description", box);
        controller.normalSprite = new Sprite("normal");
        controller.videoSprite = new Sprite("video");
        controller.InterfaceControllerSO = interfaceSO;
        controller.localizationDictionary = localization;
        controller.playerStatsSO = statsSO;
        // Keys that the pop-ups look up in the localization dictionary, matching the english table
        // above.
        controller.energyGetSubject = "_popup_energy";
        controller.goldGetSubject = "_popup_gold";
        controller.addGoogleSubject = "_popup_google_add";
        controller.removeGoogleSubject = "_popup_google_remove";
        controller.confirmText = "_popup_confirm";
        controller.cancelText = "_popup_cancel";
        controller.shopText = "_popup_shop";
        controller.okText = "_popup_ok";
        controller.showVideoText = "_popup_video";
        return controller;
    }

    SelectedButtonController TopButtons(Transform parent)
    {
        // Five tabs, the first selected; the title is placed under the parent rather than the tab
        // bar.
        GameObject go = UI("TopButtons", parent);
        go.SetActive(false);
        SelectedButtonController controller = go.AddComponent<SelectedButtonController>();
        controller.textMeshPro = UI<TextMeshProUGUI>("Title", parent);
        for (int i = 0; i < 5; i++)
        {
            GameObject b = UI("Tab" + i, go.transform);
            SelectedButton button = b.AddComponent<SelectedButton>();
            button.icon = b.AddComponent<Image>();
            button.textMesh = UI<TextMeshProUGUI>("Text", b.transform);
            button.textMesh.text = "tab " + i;
            button.controller = controller;
        }
        controller.currentButton = go.transform.GetChild(0).GetComponent<SelectedButton>();
        go.SetActive(true);
        return controller;
    }

    GameObject Lot(string name)
    {
        // Created under the inactive prefabs root, so the template's components stay asleep until
        // the shop places a copy.
        GameObject go = UI(name, prefabs.transform);
        ShopSlotDisplay slot = go.AddComponent<ShopSlotDisplay>();
        slot.spriteAtlasContainer = atlases;
        slot.localizationDictionary = localization;
        slot.rightTime = ScriptableObject.CreateInstance<RightTime>();
        slot.rightTime.localizationDictionary = localization;
        slot.slotName = UI<TextMeshProUGUI>("Name", go.transform);
        slot.slotDescription = UI<Text>("Description", go.transform);
        slot.dateOfProposition = UI<TextMeshProUGUI>("Date", go.transform);
        slot.priceLayout = UI("PriceLayout", go.transform).transform;
        slot.price = UI<Text>("Price", slot.priceLayout);
        slot.oldPrice = UI<Text>("OldPrice", slot.priceLayout);
        slot.sale = UI<Text>("Sale", go.transform);
        slot.icon = UI<Image>("Icon", go.transform);
        slot.countTransform = UI("Count", go.transform).transform;
        slot.countText = slot.countTransform.gameObject.AddComponent<Text>();
        slot.currencyIcon = UI("Currency", slot.priceLayout).transform;
        slot.currency = slot.currencyIcon.gameObject.AddComponent<Image>();
        return go;
    }

    GameObject CloudCell()
    {
        // The cloud cell template, also under the prefabs root, reads and marks the shared cloud
        // and the stats.
        GameObject go = UI("CloudCell", prefabs.transform);
        CloudItemDisplay cell = go.AddComponent<CloudItemDisplay>();
        cell.spriteAtlasContainer = atlases;
        cell.playerStatsSO = statsSO;
        cell.cloudStorage = cloud;
        cell.localization = localization;
        cell.icon = UI<Image>("Icon", go.transform);
        cell.countTransform = UI("Count", go.transform).transform;
        cell.countText = cell.countTransform.gameObject.AddComponent<Text>();
        cell.takeButtonTransform = UI("Take", go.transform).transform;
        cell.takeButtonText = cell.takeButtonTransform.gameObject.AddComponent<Text>();
        cell.itemNameText = UI<Text>("Name", go.transform);
        return go;
    }

    Transform Reel(Transform parent, int cells)
    {
        // A container with the given number of item cells, each with an image and a count text.
        Transform reel = UI("Reel", parent).transform;
        for (int i = 0; i < cells; i++)
        {
            ItemInRewardDisplayer cell = UI<ItemInRewardDisplayer>("Cell" + i, reel);
            cell.ItemImage = UI<Image>("Image", cell.transform);
            cell.countText = UI<Text>("Count", cell.transform);
        }
        return reel;
    }

    GameObject Shining()
    {
        // An empty object used as the highlight prefab.
        return UI("Shining", prefabs.transform);
    }

    // ---- reading the screen ----

    string[][] Rows()
    {
        // Each child with a HorizontalLayoutGroup is a row, read as its tiles' shop ids in child
        // order; other children of the container are skipped.
        return shop.shopContainer.Cast<Transform>()
            .Where(row => row.GetComponent<HorizontalLayoutGroup>() != null)
            .Select(row => row.Cast<Transform>().Select(t => t.GetComponent<ShopSlotDisplay>().shopItem.ShopID()).ToArray())
            .ToArray();
    }

    ShopSlotDisplay Tile(string shopID)
    {
        // First throws when no tile has the id, so a missing offer fails the test right at the
        // lookup.
        return shop.shopContainer.GetComponentsInChildren<ShopSlotDisplay>().First(s => s.shopItem.ShopID() == shopID);
    }

    static List<string> PurchaseStages()
    {
        // The server adds records from its own thread, so the list is copied under the state's
        // lock; an id with no records gives an empty list.
        GameServer.ServerState state = TestServer.Shared.State;
        lock (state)
        {
            List<string> stages;
            return state.purchaseStages.TryGetValue(GameManager.currentID, out stages) ? stages.ToList() : new List<string>();
        }
    }

    // ---- helpers ----

    // Runs frames until the condition holds, long enough for the server stand-in to answer.
    static bool Wait(Func<bool> condition)
    {
        // All waits that depend on the server share this one limit.
        return Engine.RunUntil(condition, 3000);
    }

    // The host is inactive, as a prefab is before it is placed; it is activated afterwards.
    static GameEventListenerList ListenList(GameObject host, params (GameEvent gameEvent, UnityAction response)[] units)
    {
        // The host's activation at the end is what registers the pairs, so a host that is already
        // active registers nothing new through it.
        GameEventListenerList list = host.AddComponent<GameEventListenerList>();
        list.gameEvents = new List<GameEventUnit>();
        foreach ((GameEvent gameEvent, UnityAction response) in units)
        {
            GameEventUnit unit = new GameEventUnit { gameEvent = gameEvent, gameResponse = new UnityEvent() };
            unit.gameResponse.AddListener(response);
            list.gameEvents.Add(unit);
        }
        host.SetActive(true);
        return list;
    }

    static GameObject UI(string name, Transform parent = null)
    {
        // Adds a RectTransform as interface objects have; with no parent the object stays at the
        // scene's root.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
        {
            go.transform.SetParent(parent);
        }
        return go;
    }

    static T UI<T>(string name, Transform parent = null) where T : Component
    {
        // Creates a UI object with the component added.
        return UI(name, parent).AddComponent<T>();
    }

    static Transform Panel(string name, Transform parent)
    {
        // A hidden UI object, so windows start closed until the interface shows them.
        GameObject go = UI(name, parent);
        go.SetActive(false);
        return go.transform;
    }
}
