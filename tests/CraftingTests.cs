/*
 * Each test builds only the scene it needs, from helpers that share state through fields. The
 * constructor loads the item, recipe, technology and localization assets, MakePlayer fills player
 * and inventory, and MakePopUp fills popUp, which the screen makers take, so MakePopUp must come
 * before them. AddTechnologies, passed to MakePlayer as its extra step, sets techs and techList,
 * which MakeTechnologyScreen and MakeShip read. Objects are built inactive, wired by hand or by
 * Widgets, then activated, so their Awake and OnEnable see complete fields. Game time moves
 * through Engine.RunFrame and RunUntil and real waits through Until, while the queue, workbench
 * and cloud parts talk to TestServer at GameManager.webAddress with a fresh player id for each
 * call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Crafting, workbenches, technologies, ship building, repair and restorable objects: each job through
/// the game's own classes, with the recipes, technologies and items shipped in data/.
/// </summary>
public class CraftingTests : GameTest
{
    // ---- shared assets, loaded from data/ as the host loads them ----

    ItemsStorage items;
    /// <summary>
    /// xUnit makes a new CraftingTests for each test, so these fields and the ones further down
    /// start empty every time, and the constructor reloads the assets for each test.
    /// </summary>
    RecipesStorage recipes;
    TechnologiesTree tree;
    PlayerStatsSO stats;
    InventorySO inventorySO;
    LocalizationDictionary loc;
    SpriteAtlasContainer atlases;
    PlayerLearnedRecipes learned;
    PlayerQuestsScriptableObject quests;
    PlotSequenceController plot;
    PopUpController popUp;
    PlayerManager player;
    Inventory inventory;

    public CraftingTests()
    {
        items = LoadItems();
        recipes = ScriptableObject.CreateInstance<RecipesStorage>();
        recipes.UpdateData(ReadData("RecipesStorage.json"));
        tree = Asset<TechnologiesTree>("TechnologiesTree.json");
        recipes.Storage = items;
        recipes.Technologies = tree;

        stats = ScriptableObject.CreateInstance<PlayerStatsSO>();
        // LocReporter.playerStatsSO is static, so each test points it at its own stats asset here.
        LocReporter.playerStatsSO = stats;
        inventorySO = ScriptableObject.CreateInstance<InventorySO>();

        // Every text shows its own key, so a test can tell which pop-up or label was set.
        loc = ScriptableObject.CreateInstance<LocalizationDictionary>();
        // These are the keys the assertions look for: the pop-up subjects that MakePopUp sets and
        // the text of the queue's finished-craft notice.
        string[] keys = { "Craft end", "_low_level", "_tech_coin_get", "_spend_gold", "_upgrade_workbench", "_buy_slot", "_no_space" };
        LocalizationData data = new LocalizationData();
        data.localizationItems = keys.Select(k => new LocalizationItem { key = k, name = k, description = k }).ToArray();
        loc.AddLocalization(Languages.English, JsonUtility.ToJson(data));
        loc.LoadLocalizedText(Languages.English);

        atlases = ScriptableObject.CreateInstance<SpriteAtlasContainer>();
        atlases.storage = items;
        atlases.technologies = tree;
        atlases.ItemsAtlases = new List<SpriteAtlas>();
        atlases.TechnologyAtlases = new List<SpriteAtlas>();
        atlases.otherAtlases = new List<SpriteAtlas>();
        atlases.boxes = new SpriteAtlas();

        learned = ScriptableObject.CreateInstance<PlayerLearnedRecipes>();
        learned.recipesStorage = recipes;
        // This loads an empty save. A test that needs a recipe learned before a screen opens calls
        // LearnRecipe first, as the workbench and berry tests do.
        learned.LoadData(string.Empty);

        // The story quest controller, without an active quest: craft events reach it and change nothing.
        GameObject plotObject = new GameObject("Plot");
        // The object is never activated, so neither controller on it gets Awake or Start; only
        // their fields are read.
        plotObject.SetActive(false);
        plot = plotObject.AddComponent<PlotSequenceController>();
        plot.currentQuest = new QuestController();
        quests = ScriptableObject.CreateInstance<PlayerQuestsScriptableObject>();
        quests.sequenceController = plot;
        quests.playerQuests = plotObject.AddComponent<PlayerQuestsController>();
    }

    /// <summary>
    /// The player prefab as far as crafting reads it: stats, the bag and the equipment, loaded empty.
    /// </summary>
    void MakePlayer(int techCoin = 10, int gold = 50, int level = 1, Action<GameObject> more = null)
    {
        GameObject go = new GameObject("Player");
        go.tag = "Player";
        // The object stays inactive while components are added and wired, so their Awake and
        // OnEnable run on the finished setup when it is activated below.
        go.SetActive(false);
        player = go.AddComponent<PlayerManager>();
        player.currentPlayerStatsSO = stats;
        player.manModel = Child(go, "Man");
        player.womanModel = Child(go, "Woman");
        Events(player);
        GameObject model = Child(go, "Model");
        Child(model, "Hair");
        Child(model, "Default_Pants");
        Child(model, "Default_Chest");
        inventory = AddInventory(go, stats, items, model.transform, inventorySO);
        Events(inventory);
        // This runs while the object is still inactive, so components a test adds here (queue,
        // technologies, tech coin manager) are wired before their first Awake, in the same pass as
        // the rest.
        more?.Invoke(go);
        go.SetActive(true);
        inventory.LoadInventoryData();
        inventory.LoadEquipmentData();
        // The defaults give 10 tech coins, 50 gold and level 1. A call such as
        // MakePlayer(techCoin: 5) changes only the value it names.
        player.currentPlayerStats.techCoin = techCoin;
        player.currentPlayerStats.goldCoin = gold;
        player.currentPlayerStats.playerCurrentLevel = level;
    }

    /// <summary>
    /// The whole count goes to ComplexAdd as one slot. The id is looked up in the shipped item
    /// table, and an id that is not there makes First throw, so the test fails during setup.
    /// </summary>
    void Give(int itemId, int count)
    {
        InventorySlot slot = new InventorySlot();
        slot.ItemInfo = items.Items.First(i => i.Id == itemId);
        slot.CurrentCount = count;
        inventory.ComplexAdd(slot, new EventItemInfo(), false, false, false);
    }

    /// <summary>
    /// This sums every slot that holds the item, so a stack spread over several slots counts in
    /// full; berries held as 10, 10 and 8 give 28.
    /// </summary>
    int Count(int itemId)
    {
        return inventory.inventorySlots.Where(s => s.ItemID == itemId).Sum(s => s.CurrentCount);
    }

    /// <summary>
    /// The confirmation pop-up of the menu; its Start hooks the boot objects, which these tests don't make.
    /// </summary>
    void MakePopUp()
    {
        GameObject go = new GameObject("PopUp", typeof(RectTransform));
        go.SetActive(false);
        popUp = go.AddComponent<PopUpController>();
        // The component is disabled so Start does not run. Awake still runs on activation, because
        // Unity calls it for disabled components of an active object.
        popUp.enabled = false;
        Widgets(popUp);
        popUp.localizationDictionary = loc;
        popUp.playerStatsSO = stats;
        popUp.lowLevel = "_low_level";
        popUp.techCoinGetSubject = "_tech_coin_get";
        popUp.spendGoldConfirmSubject = "_spend_gold";
        popUp.upgradeWorkbench = "_upgrade_workbench";
        popUp.noSpaceSubject = "_no_space";
        // Each public string field that is still null gets its own name after an underscore (a
        // field x becomes "_x"), so any subject the tests leave unset is still a readable key.
        // This runs before activation, so Awake already sees the values.
        foreach (FieldInfo field in typeof(PopUpController).GetFields().Where(f => f.FieldType == typeof(string) && f.GetValue(popUp) == null))
        {
            field.SetValue(popUp, "_" + field.Name);
        }
        go.SetActive(true);
        // Closed until a job opens it, its buttons hidden.
        popUp.Close();
    }

    string PopUpShown()
    {
        // This gives null while the pop-up's panel is inactive, so a closed pop-up compares equal
        // to null. Otherwise it gives the subject text: the key set above, with the needed level
        // added in the low-level case.
        return popUp.popUp.gameObject.activeSelf ? popUp.popUpSubject.text : null;
    }

    /// <summary>
    /// The notice strip listening to a notification event; gives the texts of the notices shown.
    /// </summary>
    Func<string[]> Notices(NotificationEvent notificationEvent)
    {
        GameObject go = new GameObject("Notifications", typeof(RectTransform));
        go.SetActive(false);
        NotificationSystem system = go.AddComponent<NotificationSystem>();
        system.localizationDictionary = loc;
        system.timeMessageLive = 1000;
        system.parrentTransform = Child(go, "Strip").transform;
        // The notice template sits under the inactive prefab holder, so only the clones the system
        // makes under the strip are live.
        GameObject notice = Prefab("Notice");
        Widgets(notice.AddComponent<NotificationContainer>());
        system.transformMessage = notice.transform;
        NotificationEventListener listener = go.AddComponent<NotificationEventListener>();
        listener.Event = notificationEvent;
        listener.notificationSystem = system;
        go.SetActive(true);
        // The strip is read each time the function is called, so it sees notices shown after
        // Notices returned. GetComponentsInChildren without includeInactive skips containers that
        // are inactive.
        return () => system.parrentTransform.GetComponentsInChildren<NotificationContainer>().Select(n => n.messageText.text).ToArray();
    }

    // ---- scene-making helpers ----

    /// <summary>
    /// Gives each unset engine widget field (Text, Image, Button, Transform, GameObject ...) of a
    /// component an object of its own under the component, as the scene's wiring would.
    /// </summary>
    static T Widgets<T>(T component) where T : Component
    {
        // GetFields on the runtime type returns that type's own private fields and the public ones
        // it inherits, but not private fields declared on base classes, so those are never filled
        // here.
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            // A private field counts only when it has [SerializeField], since only those can be
            // wired in a scene.
            if (field.IsPrivate && field.GetCustomAttribute<SerializeField>() == null)
            {
                continue;
            }
            Type type = field.FieldType;
            // Unity's overloaded != treats a destroyed object as unset. A field that already holds
            // a live object is kept, so any wiring by hand must come before Widgets. Fields of
            // types that are not Objects give null here and fall through to the type checks.
            if (field.GetValue(component) as UnityEngine.Object != null)
            {
                continue;
            }
            if (type == typeof(GameObject))
            {
                field.SetValue(component, Child(component.gameObject, field.Name));
            }
            else if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                field.SetValue(component, Child(component.gameObject, field.Name).transform);
            }
            else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type.Namespace != null && (type.Namespace.StartsWith("UnityEngine") || type.Namespace == "TMPro"))
            {
                GameObject go = Child(component.gameObject, field.Name);
                // The Image goes on first so the Button has a graphic on its own object. The
                // Selectable stub returns that graphic as targetGraphic and image when none is
                // set.
                if (type == typeof(Button))
                {
                    go.AddComponent<Image>();
                }
                field.SetValue(component, go.AddComponent(type));
            }
        }
        return component;
    }

    /// <summary>
    /// A grid of component cells (count texts under their own panel, as the prefab has them).
    /// </summary>
    static GameObject ComponentsGrid(GameObject parent, int cells)
    {
        GameObject grid = Child(parent, "Components");
        // Each cell stays inactive while its displayer is wired and is then activated, so its
        // Awake sees both images and both count texts.
        for (int i = 0; i < cells; i++)
        {
            GameObject cell = Child(grid, "Cell" + i);
            cell.SetActive(false);
            CraftComponentDisplayer displayer = cell.AddComponent<CraftComponentDisplayer>();
            displayer.MainImage = Child(cell, "Image").AddComponent<Image>();
            displayer.Background = Child(cell, "Background").AddComponent<Image>();
            GameObject counts = Child(cell, "Counts");
            displayer.CurrentCountText = Child(counts, "Current").AddComponent<Text>();
            displayer.MaxCount = Child(counts, "Max").AddComponent<Text>();
            cell.SetActive(true);
        }
        return grid;
    }

    static LocalizedUIText Localized(GameObject parent, string name, LocalizationDictionary dictionary)
    {
        GameObject go = Child(parent, name);
        // The Text is added before LocalizedUIText, so it is already on the object when that
        // component arrives.
        go.AddComponent<Text>();
        LocalizedUIText text = go.AddComponent<LocalizedUIText>();
        text.currentDictionary = dictionary;
        return text;
    }

    /// <summary>
    /// A prefab: an active object parked under an inactive holder, so only its clones live.
    /// </summary>
    GameObject Prefab(string name)
    {
        // The holder is made on first use and then shared by every prefab of the same test
        // instance.
        if (prefabs == null)
        {
            prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
        }
        return Child(prefabs, name);
    }

    GameObject prefabs;

    GameObject RecipePrefab<T>() where T : RecipeDisplayer
    {
        GameObject prefab = Prefab("RecipePrefab");
        // Widgets fills the template's own child widgets. Instantiate remaps references inside the
        // copied hierarchy, so each tile's fields point at that tile's own children.
        Widgets(prefab.AddComponent<T>());
        return prefab;
    }

    // ---- recipe book ----

    CraftRecipesDisplayer MakeRecipeBook()
    {
        GameObject go = new GameObject("CraftPanel", typeof(RectTransform));
        go.SetActive(false);
        CraftRecipesDisplayer book = go.AddComponent<CraftRecipesDisplayer>();
        book.recipesContainer = Child(go, "Recipes").transform;
        book.recipePrefab = RecipePrefab<RecipeDisplayer>();
        book.NoRecipe = Prefab("NoRecipe");
        book.atlases = atlases;
        book.playerLearnedRecipes = learned;
        book.AllRecipes = recipes;
        book.localizationDictionary = loc;
        book.inventory = inventorySO;
        book.storage = items;
        book.playerStatsSO = stats;
        book.quests = quests;
        book.popUpController = popUp;
        GameObject statsPanel = Child(go, "Stats");
        // The six stat lines and, further down, the four component cells are made by hand, because
        // Widgets makes only single widgets, not rows.
        for (int i = 0; i < 6; i++)
        {
            Child(statsPanel, "Stat" + i).AddComponent<Text>();
        }
        book.StatsContainer = statsPanel.transform;
        book.ComponentsGrid = ComponentsGrid(go, 4).transform;
        book.craftButtonText = Localized(go, "CraftButtonText", loc);
        GameObject pause = Child(go, "Pause");
        book.buttonPause = pause.AddComponent<ButtonPauseAnimation>();
        Widgets(book.buttonPause);
        // Widgets runs last on the book, so it makes objects only for the fields not wired above.
        Widgets(book);
        go.SetActive(true);
        return book;
    }

    static RecipeDisplayer Tile(Transform container, string name)
    {
        // Only active tiles are searched. First throws when no shown tile has the name, which
        // fails the test at that point.
        return container.GetComponentsInChildren<RecipeDisplayer>().First(d => d.recipe.Name == name);
    }

    [Fact]
    public void RecipeBookLearnsForTechCoinsThenCraftsByHand()
    {
        MakePlayer(techCoin: 5);
        MakePopUp();
        Give(1, 10);
        Give(2, 10);
        CraftRecipesDisplayer book = MakeRecipeBook();
        RecipeDisplayer axeTile = Tile(book.recipesContainer, "stone_axe");
        CraftRecipe axe = axeTile.recipe;
        CraftQuest craftAxe = ScriptableObject.CreateInstance<CraftQuest>();
        // A daily quest to craft two of the axe is registered with the player's quests, so the
        // craft below shows up in its progress.
        craftAxe.itemID = axe.ItemID;
        craftAxe.countToDo = 2;
        QuestController daily = new QuestController(craftAxe);
        quests.playerQuests.Quests.Add(daily);
        // This selects the tile as a tap would; CraftSelectedObject acts on the selection.
        axeTile.DisplayRecipe();

        // The axe is not learned yet, so this press learns it for axe.price tech coins and crafts
        // nothing.
        book.CraftSelectedObject();
        Assert.True(learned.IsLearned(axe.ItemID));
        Assert.Equal(5 - axe.price, player.currentPlayerStats.techCoin);
        Assert.Equal(0, Count(axe.ItemID));

        // Now that the axe is learned, the same press crafts one. The counts show the recipe takes
        // 2 of item 1 and 3 of item 2 from the 10 of each given.
        book.CraftSelectedObject();
        Assert.Equal(1, Count(axe.ItemID));
        Assert.Equal(8, Count(1));
        Assert.Equal(7, Count(2));
        // This is one of the two crafts the quest asks for.
        Assert.Equal(1, daily.progress);
    }

    [Fact]
    public void LearningARecipeChecksLevelThenCoinsAndSpendsNothingOnFailure()
    {
        MakePlayer(techCoin: 0, level: 1);
        MakePopUp();
        CraftRecipesDisplayer book = MakeRecipeBook();
        RecipeDisplayer tile = Tile(book.recipesContainer, "spear");

        // The recipe needs level 3 and the player is level 1, so the pop-up subject is the key
        // followed by the needed level.
        tile.recipe.Level = 3;
        tile.DisplayRecipe();
        book.CraftSelectedObject();
        Assert.Equal("_low_level 3", PopUpShown());

        // The tile's own recipe object is changed and not selected again. The book's selection now
        // sees level 1, so the next check is the coins.
        tile.recipe.Level = 1;
        book.CraftSelectedObject();
        // With no tech coins the coin pop-up comes up, the recipe stays unlearned and the count
        // stays at 0.
        Assert.Equal("_tech_coin_get", PopUpShown());
        Assert.False(learned.IsLearned(tile.recipe.ItemID));
        Assert.Equal(0, player.currentPlayerStats.techCoin);
    }

    [Fact]
    public void CountButtonsGoUpToTheStackSizeAndCraftThatManyStacks()
    {
        // A hand recipe for a stackable item (berries stack by 10), two per craft.
        StackableRecipe mash = new StackableRecipe { ItemID = 9, Name = "berries", Level = 1, price = 0, recipeType = RecipeType.Food, InStack = 2 };
        mash.Components.Add(new RecipeComponent { id = 1, neededCount = 1 });
        // The recipe is added as a serialized entry before the book is made, so the book lists a
        // berries tile among the shipped recipes.
        recipes.RecepiesDataList.Add(new RecipesStorage.RecipeData(typeof(StackableRecipe).Name, JsonUtility.ToJson(mash)));
        // The recipe is learned in advance, so the first press crafts rather than learns.
        learned.LearnRecipe(9);
        MakePlayer();
        MakePopUp();
        Give(1, 20);
        CraftRecipesDisplayer book = MakeRecipeBook();
        Tile(book.recipesContainer, "berries").DisplayRecipe();

        for (int i = 0; i < 12; i++)
        {
            // Twelve presses stop at the stack size, 10. Ten crafts, each using one of item 1,
            // give 20 berries from 10 of item 1, which leaves 10.
            book.UpdateCount(true);
        }
        book.CraftSelectedObject();

        Assert.Equal(20, Count(9));
        Assert.Equal(10, Count(1));

        // Four more berries, then a full bag with room for two more: a craft of two (four berries)
        // is refused before anything is spent.
        for (int i = 0; i < 6; i++)
        {
            // The count goes from 10 down to 4. The craft below then gives 8 berries (28 held, in
            // stacks of 10, 10 and 8) and spends 4 of item 1, leaving 6.
            book.UpdateCount(false);
        }
        book.CraftSelectedObject();
        // Twenty of item 2 go into each empty available slot. After that, the only room left in
        // the bag is the two places in the berry stack that holds 8.
        Give(2, 20 * inventory.inventorySlots.Count(s => s.available && s.ItemID == InventorySlot.noItemId));
        book.UpdateCount(false);
        // The count goes from 4 down to 2 crafts, which is four berries, more than the two places
        // left. The craft is refused before anything is spent, so the counts stay at 6 and 28.
        book.UpdateCount(false);
        book.CraftSelectedObject();
        Assert.Equal("_no_space", PopUpShown());
        Assert.Equal(6, Count(1));
        Assert.Equal(28, Count(9));
    }

    // ---- craft queue ----

    CloudStorage cloud;
    CraftQueueControllerSO queueSO;
    CraftQueueController queue;

    /// <summary>
    /// The boot object with the shop manager that sends finished crafts to the cloud, and the player
    /// with its craft queue, pointed at the server stand-in.
    /// </summary>
    void MakeQueue(int gold = 50)
    {
        // webAddress is static, so each test that talks to the server sets it again.
        GameManager.webAddress = TestServer.BaseUrl;
        GameObject boot = new GameObject("GameManager");
        boot.tag = "GameManager";
        boot.SetActive(false);
        ShoppingManager shop = boot.AddComponent<ShoppingManager>();
        cloud = ScriptableObject.CreateInstance<CloudStorage>();
        shop.cloudStorage = cloud;
        shop.playerStatsSO = stats;
        shop.reloadCloud = ScriptableObject.CreateInstance<GameEvent>();
        // The boot object is activated before MakePlayer below, so it exists when the player's
        // components wake.
        boot.SetActive(true);
        // A fresh queue asset is made on each call; the player's queue and the panel both use it.
        queueSO = ScriptableObject.CreateInstance<CraftQueueControllerSO>();
        MakePlayer(gold: gold, more: go =>
        {
            queue = go.AddComponent<CraftQueueController>();
            queue.storage = items;
            queue.craftQContrSO = queueSO;
            queue.playerStatsSO = stats;
            queue.notification = ScriptableObject.CreateInstance<NotificationEvent>();
        });
        // A new id is made on each call, so what the server holds for this player belongs to this
        // test alone.
        player.currentPlayerStats.localID = "crafter-" + Guid.NewGuid().ToString("N");
    }

    CraftQueueDisplayer MakeQueuePanel()
    {
        GameObject go = new GameObject("QueuePanel", typeof(RectTransform));
        go.SetActive(false);
        CraftQueueDisplayer panel = go.AddComponent<CraftQueueDisplayer>();
        panel.craftQueue = queueSO;
        panel.atlases = atlases;
        panel.rightTime = ScriptableObject.CreateInstance<RightTime>();
        panel.rightTime.localizationDictionary = loc;
        panel.popUpController = popUp;
        GameObject container = Child(go, "Queue");
        // These are four queue slots, each an ItemInCraftDisplayer with its own widgets.
        for (int i = 0; i < 4; i++)
        {
            Widgets(Child(container, "Slot" + i).AddComponent<ItemInCraftDisplayer>());
        }
        panel.queueContainer = container.transform;
        Widgets(panel);
        // Widgets has already filled skipButton by this point; a Button is put on its object as
        // well.
        panel.skipButton.gameObject.AddComponent<Button>();
        popUp.craft = panel;
        go.SetActive(true);
        return panel;
    }

    [Fact]
    public void QueuedItemCountsDownAndEndsInTheCloud()
    {
        MakeQueue();
        Func<string[]> notices = Notices(queue.notification);
        // This queues item 10 with 2 seconds of craft time and a count of 5. The wait below gives
        // it up to ten real seconds.
        queue.AddToCraft(10, 2, 5);

        Assert.True(Until(() => cloud.cloudItems.cloudItems.Count > 0, seconds: 10));
        // Exactly one notice is shown, and its text is the "Craft end" key.
        Assert.Equal(new[] { "Craft end" }, notices());

        CloudItem done = cloud.cloudItems.cloudItems[0];
        Assert.Equal("arrow", done.imageName);
        Assert.Equal(5, done.count);
        // After the hand-over the slot is emptied: its item id is -1 and it is free again.
        Assert.Equal(-1, queue.craftQueue[0].itemID);
        Assert.Equal(ItemInQueueType.Available, queue.craftQueue[0].type);
    }

    [Fact]
    public void OfflineTimeFromTheServerTimerIsTakenOffTheQueue()
    {
        MakeQueue();
        string id = player.currentPlayerStats.localID;
        // This queues one item with 500 seconds of craft time, so it is still in progress when the
        // resumes below run.
        queue.AddToCraft(10, 500, 1);
        Engine.RunUntil(() => queue.craftQueue[0].type == ItemInQueueType.InProgress);
        // The start's own recalculation ends before the timer is pushed, so it takes nothing off.
        FieldInfo lastTime = typeof(CraftQueueController).GetField("LastTimeCor", BindingFlags.Instance | BindingFlags.NonPublic);
        // deltaTime 0 runs frames without game time, so timeToCraft does not count down while
        // waiting.
        Assert.True(Until(() => lastTime.GetValue(queue) == null, deltaTime: 0f));
        // The craft timer was last pushed 100 seconds ago.
        using (var form = new System.Net.Http.FormUrlEncodedContent(new Dictionary<string, string> { ["localID"] = id, ["seconds"] = "100" }))
        {
            new System.Net.Http.HttpClient().PostAsync(TestServer.BaseUrl + "timer/craft", form).Result.EnsureSuccessStatusCode();
        }
        int before = queue.craftQueue[0].timeToCraft;

        // The engine sends focus with the resume; it leaves the saved time for the resume to read.
        Engine.SendApplicationFocus(true);
        // This is only a pause: the condition is never true, so it runs one real second of frames
        // with no game time.
        Until(() => false, deltaTime: 0f, seconds: 1);
        queue.OnApplicationPause(false);
        Assert.True(Until(() => queue.craftQueue[0].timeToCraft <= before - 100, deltaTime: 0f, seconds: 10));

        // Between 100 and 105 seconds come off: the 100 seconds posted, plus the few real seconds
        // the waits take. No game time is spent.
        Assert.InRange(queue.craftQueue[0].timeToCraft, before - 105, before - 100);

        // Offline, the resume fails quietly and the craft goes on counting down.
        SetPrivate(queue, "urlString", "http://127.0.0.1:9/api/");
        queue.OnApplicationPause(false);
        // This is only a pause of up to one second. Its result is ignored, and the next line
        // requires that no log line starts with "Exception".
        Until(() => logs.Any(l => l.StartsWith("Exception")), deltaTime: 0f, seconds: 1);
        Assert.DoesNotContain(logs, l => l.StartsWith("Exception"));
        // The time stays in the same window, so the failed resume neither took time off nor added
        // any.
        Assert.InRange(queue.craftQueue[0].timeToCraft, before - 105, before - 100);
    }

    [Fact]
    public void LockedQueueSlotIsBoughtForGold()
    {
        MakeQueue(gold: 100);
        MakePopUp();
        CraftQueueDisplayer panel = MakeQueuePanel();
        // This takes the first slot that is locked when the panel opens.
        ItemInCraftDisplayer locked = panel.queue.First(q => q.ItemInCraft.type == ItemInQueueType.Unavailable);

        // The slot's own click handler is called; null is passed because the tests build no event
        // data.
        locked.OnPointerClick(null);
        Assert.Equal("_spend_gold", PopUpShown());
        Assert.True(popUp.confirmButton.gameObject.activeSelf && popUp.canselButton.gameObject.activeSelf);
        popUp.ConfirmButton();

        // The slot took all 100 gold. The queue now has three open slots, so two were open before
        // the purchase.
        Assert.Equal(0, player.currentPlayerStats.goldCoin);
        Assert.Equal(ItemInQueueType.Available, locked.ItemInCraft.type);
        Assert.Equal(3, queue.craftQueue.Count(q => q.type == ItemInQueueType.Available));

        // The next scene's player keeps the bought slot and the queued craft.
        queue.AddToCraft(10, 500, 1);
        // Destroy takes effect at the end of the frame, so a frame is run before the next player
        // is made.
        UnityEngine.Object.Destroy(player.gameObject);
        Engine.RunFrame();
        // This makes a new boot object, queue asset and player with a new id. Only the stats, item
        // and inventory assets are kept from the first player.
        MakeQueue();
        Assert.Equal(2, queue.craftQueue.Count(q => q.type == ItemInQueueType.Unavailable));
        Assert.Equal(10, queue.craftQueue[0].itemID);
    }

    [Fact]
    public void QueueWaitIsSkippedForGold()
    {
        MakeQueue(gold: 3);
        MakePopUp();
        CraftQueueDisplayer panel = MakeQueuePanel();
        // At 60 seconds a coin, the 150 seconds left cost 3 gold (2.5 rounded up), which is all
        // the player has.
        panel.secondsPerCoin = 60;
        queue.AddToCraft(10, 150, 2);
        Engine.RunUntil(() => queue.craftQueue[0].type == ItemInQueueType.InProgress);

        panel.ShowPopUp();
        Assert.True(popUp.confirmButton.gameObject.activeSelf && popUp.canselButton.gameObject.activeSelf);
        popUp.ConfirmButton();

        Assert.Equal(0, player.currentPlayerStats.goldCoin);
        Assert.True(Until(() => cloud.cloudItems.cloudItems.Count > 0, seconds: 10));
        // Both queued items reach the cloud in a single entry.
        Assert.Equal(2, cloud.cloudItems.cloudItems[0].count);
    }

    // ---- workbench ----

    WorkbenchManager benches;
    WorkbenchTimer benchTimer;

    /// <summary>
    /// The workbench storage and the boot object's one-second timer that counts its benches down.
    /// </summary>
    void MakeBenchTimer()
    {
        GameManager.webAddress = TestServer.BaseUrl;
        // currentID is static and new on each call, so the server holds no workbench records for
        // it at the start.
        GameManager.currentID = "bench-" + Guid.NewGuid().ToString("N");
        benches = ScriptableObject.CreateInstance<WorkbenchManager>();
        GameObject boot = new GameObject("GameManager");
        boot.tag = "GameManager";
        boot.SetActive(false);
        benchTimer = boot.AddComponent<WorkbenchTimer>();
        benchTimer.workbenchManager = benches;
        boot.SetActive(true);
        // The start's download, as GameDownloader runs it: a new player has no benches on the server.
        benchTimer.StartCoroutine(benchTimer.DownloadWorkbenches());
        Assert.True(Until(() => benches.IsUpdated, seconds: 10));
    }

    /// <summary>
    /// A level-1 workbench on the ship (floor 0, cell 2), the boot object's one-second timer, and the
    /// bench screen opened on it.
    /// </summary>
    WorkbenchDisplayer MakeWorkbench(int techLevel = 1, bool showHigherRecipes = false)
    {
        // This makes a new workbench storage and boot timer, so each call starts clean.
        MakeBenchTimer();

        GameObject benchObject = new GameObject("workbench_1");
        // The bench stays inactive while it and its timer display are wired.
        benchObject.SetActive(false);
        Workbench bench = benchObject.AddComponent<Workbench>();
        bench.workbenchManager = benches;
        bench.technologyType = TechnologyType.Workbench;
        bench.techLevel = techLevel;
        bench.floorIndex = 0;
        bench.cellIndex = 2;
        bench.showHigherRecipes = showHigherRecipes;
        RightTime rightTime = ScriptableObject.CreateInstance<RightTime>();
        rightTime.localizationDictionary = loc;
        bench.timerDisplayer = Widgets(Child(benchObject, "Timer").AddComponent<OverWorkbenchTimerDisplayer>());
        bench.timerDisplayer.rightTime = rightTime;
        bench.timerDisplayer.localization = loc;
        benchObject.SetActive(true);
        // Frames run until the bench has added itself to the manager's list.
        Engine.RunUntil(() => benches.workbenches.Count > 0, 10);
        // The player taps the bench.
        benches.currentWorkbench = bench;

        GameObject go = new GameObject("WorkbenchPanel", typeof(RectTransform));
        go.SetActive(false);
        WorkbenchDisplayer screen = go.AddComponent<WorkbenchDisplayer>();
        screen.localization = loc;
        screen.sprites = atlases;
        screen.quests = quests;
        screen.playerLearnedRecipes = learned;
        screen.rightTime = rightTime;
        screen.workbenchManager = benches;
        screen.technologiesTree = tree;
        screen.recipesStorage = recipes;
        screen.playerStatsSO = stats;
        screen.inventory = inventorySO;
        screen.storage = items;
        screen.popUpController = popUp;
        // WorkbenchRecipeDisplayer is a RecipeDisplayer, so this returns the workbench tile on the
        // template.
        screen.recipePrefab = RecipePrefab<WorkbenchRecipeDisplayer>().GetComponent<RecipeDisplayer>();
        screen.NoRecipe = Prefab("NoRecipe");
        screen.componentsContainer = ComponentsGrid(go, 4).transform;
        screen.craftButtonText = Localized(go, "CraftButtonText", loc);
        screen.itemInCraftDisplayer = Widgets(Child(go, "InCraft").AddComponent<ItemInCraftDisplayer>());
        GameObject bag = Child(go, "Bag");
        // The bag is wired while inactive, so InventoryDisplayer wakes with its asset and pockets
        // already set.
        bag.SetActive(false);
        screen.inventoryDisplayer = bag.AddComponent<InventoryDisplayer>();
        screen.inventoryDisplayer.inventorySO = inventorySO;
        screen.inventoryDisplayer.pocketsParent = Child(bag, "Pockets").transform;
        bag.SetActive(true);
        Widgets(screen);
        // The menu's craft queue panel is closed while the bench screen is open.
        GameObject closedQueue = Child(go, "QueuePanel");
        closedQueue.SetActive(false);
        // The queue panel's object is never activated, so its CraftQueueDisplayer never wakes; it
        // serves only as the pop-up's craft reference.
        popUp.craft = closedQueue.AddComponent<CraftQueueDisplayer>();
        popUp.workbenchDisplayer = screen;
        go.SetActive(true);
        return screen;
    }

    [Fact]
    public void WorkbenchCraftsABatchTakesOneMoreAndHandsTheBatchOver()
    {
        learned.LearnRecipe(10);
        MakePlayer();
        MakePopUp();
        Give(1, 20);
        Give(2, 20);
        WorkbenchDisplayer screen = MakeWorkbench();
        CraftQuestEventArgs crafted = null;
        screen.onCraftEvent += (s, e) => crafted = e as CraftQuestEventArgs;
        // This is the bench's one craft slot; its fields show the batch as it runs.
        ItemInCraft inCraft = benches.currentWorkbench.itemInCraft;

        // Two presses from the starting count of one make a batch of three.
        screen.PlusCraft();
        screen.PlusCraft();
        // This starts the batch. Three items at 10 seconds each make 30 seconds, one of item 1 is
        // taken per item (20 down to 17), and the craft event reports 3.
        screen.OnCraftTakeButtonClick();
        Assert.Equal(ItemInQueueType.InProgress, inCraft.type);
        Assert.Equal(10, inCraft.itemID);
        Assert.Equal(3, inCraft.countToCraft);
        Assert.Equal(30, inCraft.timeToCraft);
        Assert.Equal(17, Count(1));
        Assert.Equal(3, crafted.value);

        // A press while the batch runs adds a fourth item. That makes 40 seconds and takes one
        // more of each component, so item 2 is at 16, which is 20 - 4.
        screen.PlusCraft();
        Assert.Equal(4, inCraft.countToCraft);
        Assert.Equal(40, inCraft.timeToCraft);
        Assert.Equal(16, Count(2));

        Assert.True(Engine.RunUntil(() => inCraft.type == ItemInQueueType.Ready, 2000));
        // The same button now takes the finished batch: four of item 10 go to the bag and the slot
        // is emptied.
        screen.OnCraftTakeButtonClick();

        Assert.Equal(4, Count(10));
        Assert.Equal(ItemInQueueType.Available, inCraft.type);
        Assert.Equal(-1, inCraft.itemID);
    }

    [Fact]
    public void WorkbenchWaitIsSkippedForTheShownPrice()
    {
        learned.LearnRecipe(10);
        MakePlayer(gold: 50);
        MakePopUp();
        Give(1, 20);
        Give(2, 20);
        WorkbenchDisplayer screen = MakeWorkbench();
        screen.secondsPerCoin = 60;
        ItemInCraft inCraft = benches.currentWorkbench.itemInCraft;
        // Eleven presses from one give twelve items, which is 120 seconds at 10 seconds each.
        for (int i = 0; i < 11; i++)
        {
            screen.PlusCraft();
        }
        screen.OnCraftTakeButtonClick();
        Assert.Equal(120, inCraft.timeToCraft);

        // At 60 seconds a coin, 120 seconds cost 2 gold. That is the price both the pop-up and the
        // bench's own skip label show, and confirming takes the gold from 50 to 48 and makes the
        // batch ready.
        screen.ShowPopUp();
        Assert.Equal("_spend_gold", PopUpShown());
        Assert.Equal(popUp.coinCountText.text, screen.skipPriceText.text);
        popUp.ConfirmButton();

        Assert.Equal(48, player.currentPlayerStats.goldCoin);
        Assert.Equal(ItemInQueueType.Ready, inCraft.type);
    }

    [Fact]
    public void RecipeOfAHigherBenchLevelAsksForAnUpgrade()
    {
        // Recipe 7 is learned and the player is level 2, so only the bench's level stands in the
        // way.
        learned.LearnRecipe(7);
        MakePlayer(level: 2);
        MakePopUp();
        Give(1, 20);
        // showHigherRecipes lists recipes above the bench's level 1, so the leather helmet gets a
        // tile.
        WorkbenchDisplayer screen = MakeWorkbench(showHigherRecipes: true);

        Tile(screen.recipesContainer, "leather_helmet").DisplayRecipe();

        Assert.Equal("_upgrade_workbench", PopUpShown());
        Assert.False(screen.craftButton.interactable);
    }

    [Fact]
    public void ItemsInCraftAreSavedOnTheServerAndComeBack()
    {
        learned.LearnRecipe(10);
        MakePlayer();
        MakePopUp();
        Give(1, 20);
        Give(2, 20);
        WorkbenchDisplayer screen = MakeWorkbench();
        // One item of recipe 10 starts crafting on the bench.
        screen.OnCraftTakeButtonClick();

        // SendMessage calls OnApplicationPause on every script of the boot object that has it, as
        // the engine does on pausing. With true the benches are saved to the server; with false,
        // below, they are loaded again.
        benchTimer.SendMessage("OnApplicationPause", true);
        Assert.True(Until(() => TestServer.Shared.Get("items-in-craft?localID=" + GameManager.currentID) != null, seconds: 10));
        // A bench built after the save gets its record too.
        Workbench second = UnityEngine.Object.Instantiate(benches.currentWorkbench);
        second.cellIndex = 3;
        Assert.True(Until(() => benches.workbenches.Any(w => w.cellIndex == 3), seconds: 10));
        // The storage is emptied so that only the reload's result is left to check.
        benches.Clear();
        benchTimer.SendMessage("OnApplicationPause", false);
        Assert.True(Until(() => benches.IsUpdated && benches.workbenches.Count > 0, seconds: 10));

        // One record comes back: the bench saved by the pause, still crafting item 10 on cell 2.
        WorkbenchIndexer saved = benches.workbenches.Single();
        Assert.Equal(GameManager.currentID, benches.localID);
        Assert.Equal(2, saved.cellIndex);
        Assert.Equal(10, saved.itemInCraft.itemID);
        Assert.Equal(ItemInQueueType.InProgress, saved.itemInCraft.type);

        // A resume while offline keeps the bench's progress.
        GameManager.webAddress = "http://127.0.0.1:9/api/";
        benchTimer.SendMessage("OnApplicationPause", false);
        Assert.True(Until(() => benches.IsUpdated, seconds: 10));
        Assert.Equal(10, benches.workbenches.Single().itemInCraft.itemID);
    }

    // ---- technology screen ----

    PlayerTechnologies techs;
    PlayerTechnologiesList techList;

    /// <summary>
    /// The player's technologies component with a fresh list from the tree (as a new player gets).
    /// </summary>
    void AddTechnologies(GameObject go)
    {
        techList = ScriptableObject.CreateInstance<PlayerTechnologiesList>();
        techList.technologiesTreeSO = tree;
        techList.playerStatsSO = stats;
        // The list is emptied before Create, so it holds only what Create makes from the tree.
        techList.playerTechnologies.playerTechList = new List<CurrentPlayerTechnology>();
        techList.Create();
        techs = go.AddComponent<PlayerTechnologies>();
        techs.technologiesTree = tree;
        techs.playerStatsSO = stats;
        techs.playerTechnologiesSO = techList;
        Events(techs);
    }

    TechnologiesDisplay MakeTechnologyScreen()
    {
        GameObject prefab = Prefab("TechPrefab");
        // This is the tile template, with three star images of each kind made by hand, because
        // Widgets does not fill lists.
        TechnologyDisplayer tile = prefab.AddComponent<TechnologyDisplayer>();
        tile.localizationDictionary = loc;
        tile.allStarImages = new List<Image>();
        tile.buildStarImages = new List<Image>();
        for (int i = 0; i < 3; i++)
        {
            tile.allStarImages.Add(Child(prefab, "AllStar" + i).AddComponent<Image>());
            tile.buildStarImages.Add(Child(prefab, "BuildStar" + i).AddComponent<Image>());
        }
        Widgets(tile);

        // An inactive plot controller with an empty quest supplies the screen's plot field.
        GameObject plotObject = new GameObject("OldPlot");
        plotObject.SetActive(false);
        PlotQuestsSO plotSO = ScriptableObject.CreateInstance<PlotQuestsSO>();
        plotSO.plotController = plotObject.AddComponent<PlotController>();
        plotSO.plotController.currentQuest = new QuestController();

        // The screen sits in the menu under the pop-up controller, which it finds as its parent.
        GameObject go = Child(popUp.gameObject, "Technologies");
        go.SetActive(false);
        TechnologiesDisplay screen = go.AddComponent<TechnologiesDisplay>();
        screen.playerStatsSO = stats;
        screen.localizationDictionary = loc;
        screen.rightTime = ScriptableObject.CreateInstance<RightTime>();
        screen.rightTime.localizationDictionary = loc;
        screen.techPrefab = prefab;
        screen.atlases = atlases;
        screen.allRecipes = recipes;
        screen.inventory = inventorySO;
        screen.storage = items;
        screen.technologiesTree = tree;
        screen.componentsGrid = ComponentsGrid(go, 4).transform;
        GameObject opening = Child(go, "Opening");
        for (int i = 0; i < 3; i++)
        {
            Widgets(Child(opening, "Opened" + i).AddComponent<OppenedItemDisplayer>());
        }
        screen.oppeningGrid = opening.transform;
        screen.allStar = new List<Image>();
        screen.buildStar = new List<Image>();
        for (int i = 0; i < 3; i++)
        {
            screen.allStar.Add(Child(go, "AllStar" + i).AddComponent<Image>());
            screen.buildStar.Add(Child(go, "BuildStar" + i).AddComponent<Image>());
        }
        screen.plot = plotSO;
        screen.quests = quests;
        Widgets(screen);
        popUp.technologiesDisplay = screen;
        // The screen reloads when a build ends.
        GameEventListener listener = go.AddComponent<GameEventListener>();
        listener.Event = techs.endBuildingEvent;
        listener.Response = new UnityEngine.Events.UnityEvent();
        // techs is read here, so the player must have been made with AddTechnologies before this
        // helper is called.
        listener.Response.AddListener(screen.ReloadScreen);
        go.SetActive(true);
        return screen;
    }

    static TechnologyDisplayer TechTile(TechnologiesDisplay screen, string name)
    {
        // Unlike Tile, this gives null when no shown tile has the name.
        return screen.techContainer.GetComponentsInChildren<TechnologyDisplayer>().FirstOrDefault(t => t.recipe.Name == name);
    }

    [Fact]
    public void TechnologyScreenListsLearnsAndBuildsATechnology()
    {
        MakePlayer(techCoin: 10, level: 1, more: AddTechnologies);
        // An empty save gives the tree's technologies, none learned.
        techList.Init(string.Empty);
        Assert.Equal(tree.technologies.Select(t => t.id), techList.playerTechnologies.playerTechList.Select(t => t.id));
        MakePopUp();
        Give(1, 10);
        Give(2, 10);
        TechnologiesDisplay screen = MakeTechnologyScreen();
        TechQuestEventArgs built = null;
        techs.onBuildEvent += (s, e) => built = e as TechQuestEventArgs;

        screen.LoadRecipesTable();
        Engine.RunFrame();
        // Only the first level of each technology is listed, with chest_1 before workbench_1.
        Assert.Equal(new[] { "chest_1", "workbench_1" }, screen.techContainer.GetComponentsInChildren<TechnologyDisplayer>().Select(t => t.recipe.Name));
        TechnologyDisplayer bench = TechTile(screen, "workbench_1");
        // The workbench has two levels, and none is built yet.
        Assert.Equal(2, bench.allStarImages.Count(i => i.gameObject.activeSelf));
        Assert.Equal(0, bench.buildStarImages.Count(i => i.gameObject.activeSelf));

        bench.DisplayRecipe();
        Assert.True(screen.learningButton.interactable);
        // Learning costs 2 tech coins (10 down to 8) and marks technology 1 as studied.
        screen.LearningSelectedObject();
        Assert.Equal(8, player.currentPlayerStats.techCoin);
        Assert.Equal(TechnologyState.Studied, stats.TechnologyState(1));
        // After a frame the tile is looked up again rather than reused, and it now offers building
        // instead of learning.
        Engine.RunFrame();
        TechTile(screen, "workbench_1").DisplayRecipe();
        Assert.False(screen.learningButton.interactable);
        Assert.True(screen.buildButton.interactable);

        // The build takes 4 of item 1 and 2 of item 2. It then runs until technology 1 counts as
        // built and its build event is raised.
        screen.BuildSelectedObject();
        Assert.Equal(6, Count(1));
        Assert.Equal(8, Count(2));
        Assert.True(Engine.RunUntil(() => stats.IsBuild(1), 3000));
        Assert.Equal(QuestType.Build, built.questType);
        Assert.Equal(1, built.techID);

        // The workbench entry moves on to its next level, with one star built, locked until level 2.
        TechnologyDisplayer next = TechTile(screen, "workbench_2");
        Assert.Equal(2, next.allStar);
        Assert.Equal(1, next.buildStar);
        Assert.True(next.lockImage.gameObject.activeSelf);
        // The player goes up a level. Switching the screen off and on refreshes it, which lifts
        // the lock.
        player.ChangePlayerLevel();
        screen.gameObject.SetActive(false);
        screen.gameObject.SetActive(true);
        Assert.False(next.lockImage.gameObject.activeSelf);
        // Learned, it can be built on the built workbench_1.
        next.DisplayRecipe();
        screen.LearningSelectedObject();
        Engine.RunFrame();
        TechTile(screen, "workbench_2").DisplayRecipe();
        Assert.True(screen.buildButton.interactable);
    }

    [Fact]
    public void TechnologyBuildIsFinishedAtOnceForGold()
    {
        // The player has four gold, exactly the price the build timer shows below.
        MakePlayer(techCoin: 10, gold: 4, more: AddTechnologies);
        MakePopUp();
        Give(1, 10);
        TechnologiesDisplay screen = MakeTechnologyScreen();
        screen.LoadRecipesTable();
        Engine.RunFrame();
        // chest_1, technology 0, is learned and then its build is started, each step followed by a
        // frame as in the test above.
        TechTile(screen, "chest_1").DisplayRecipe();
        screen.LearningSelectedObject();
        Engine.RunFrame();
        TechTile(screen, "chest_1").DisplayRecipe();
        screen.BuildSelectedObject();
        Engine.RunFrame();

        screen.ShowTimer();
        Assert.Equal("4", screen.goldCoinCost.text);
        // The button only asks; ConfirmButton is what spends the gold and finishes the build.
        screen.ImmediatlyBuild();
        Assert.Equal("_spend_gold", PopUpShown());
        Assert.True(popUp.confirmButton.gameObject.activeSelf && popUp.canselButton.gameObject.activeSelf);
        popUp.ConfirmButton();
        Engine.RunFrame();

        Assert.Equal(0, player.currentPlayerStats.goldCoin);
        Assert.True(stats.IsBuild(0));
    }

    [Fact]
    public void LearningATechnologyWithoutCoinsAsksForCoins()
    {
        // The player has one coin, fewer than the 2 that learning workbench_1 costs in the test
        // above.
        MakePlayer(techCoin: 1, more: AddTechnologies);
        MakePopUp();
        TechnologiesDisplay screen = MakeTechnologyScreen();
        screen.LoadRecipesTable();
        Engine.RunFrame();
        TechTile(screen, "workbench_1").DisplayRecipe();

        screen.LearningSelectedObject();

        Assert.Equal("_tech_coin_get", PopUpShown());
        Assert.Equal(1, player.currentPlayerStats.techCoin);
        Assert.Equal(TechnologyState.None, stats.TechnologyState(1));
    }

    // ---- tech coin pickups ----

    [Fact]
    public void TechCoinPickupIsRaisedOnAResourceAndGatheringItGivesATechCoin()
    {
        TechCoinSettingsStorage settings = ScriptableObject.CreateInstance<TechCoinSettingsStorage>();
        settings.techCoinSettings = new TechCoinSettings();
        // These are the tech coin settings shipped under data/start.
        settings.Init(ReadData(Path.Combine("start", "tech-coin-settings.json")));
        ScenesManager scenes = ScriptableObject.CreateInstance<ScenesManager>();
        // The active scene is made the home scene for the regrowing resource.
        scenes.homeScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        scenes.iventScene = new List<string>();

        // A tech-coin spot on the island: the regrowing resource and its pickup.
        GameObject spot = new GameObject("TechSpot");
        spot.SetActive(false);
        GameObject bush = Child(spot, "Bush");
        bush.layer = 13;
        CollectableGameObject collectable = bush.AddComponent<CollectableGameObject>();
        collectable.playerStatsSO = stats;
        collectable.notificationEvent = ScriptableObject.CreateInstance<NotificationEvent>();
        RecoverableResource recoverable = spot.AddComponent<RecoverableResource>();
        recoverable.resource = bush.transform;
        recoverable.scenesManager = scenes;
        TechCoinItemController pickup = spot.AddComponent<TechCoinItemController>();
        pickup.settingsStorageSO = settings;
        pickup.collectable = collectable;
        spot.SetActive(true);
        // Until a TechCoinManager exists, the pickup has no chance on this resource.
        Assert.Equal(0f, collectable.techChance);

        PlayerStateController state = null;
        MakePlayer(techCoin: 0, more: go =>
        {
            TechCoinManager coins = go.AddComponent<TechCoinManager>();
            coins.playerStatsSO = stats;
            coins.recipesStorage = recipes;
            coins.techCoinSettingsSO = settings;
            // The player's state, animator and detector, resting: the test plays the collect animation's event.
            state = go.AddComponent<PlayerStateController>();
            // The state controller is disabled, and so is the resource detector, so neither acts
            // on its own between frames; the test sets the resource itself.
            state.enabled = false;
            state.playerStatsSO = stats;
            go.AddComponent<PlayerAnimationController>();
            go.AddComponent<ResourceDetector>().enabled = false;
            GameObject model = Child(go, "Animations");
            model.AddComponent<Animator>();
            Events(model.AddComponent<PlayerAnimationsEvents>());
        });
        // The first roll comes with the manager: nothing collected yet, so the pickup shows.
        Assert.Equal(1f, collectable.techChance);

        Engine.RunFrame();
        // The test sets the resource being collected, then fires the collect animation's event as
        // the animator would.
        state.currentResource = bush.transform;
        player.GetComponentInChildren<PlayerAnimationsEvents>().TakeResource();

        // The player gets one tech coin, which is counted as collected, and the bush is hidden.
        Assert.Equal(1, player.currentPlayerStats.techCoin);
        Assert.Equal(1, player.currentPlayerStats.collectedTechCoin);
        Assert.False(bush.activeSelf);

        // The cap, 0.8 of the level-1 prices (6), stays when the manager is enabled again.
        player.currentPlayerStats.collectedTechCoin = 6;
        TechCoinManager manager = player.GetComponent<TechCoinManager>();
        // Turning the manager off and on reruns OnDisable and OnEnable, and the collected count
        // still stops further collecting.
        manager.enabled = false;
        manager.enabled = true;
        Assert.False(stats.CanCollectTechCoin());
    }

    // ---- ship build mode ----

    PlayerShipStuffStorage ship;
    RepairStorage repairs;
    FloorsManager floors;
    List<MeshInteraction> decks;

    /// <summary>
    /// The ship scene: two decks of 2 x 2 cells (the player on the upper one), their grids and cell
    /// managers, the storages they wait for, the build-mode camera and the building prefabs.
    /// </summary>
    void MakeShip(Action<ShipDecks> layout = null)
    {
        // This also makes a fresh workbench storage and timer, which the workbench prefabs below
        // use.
        MakeBenchTimer();

        repairs = ScriptableObject.CreateInstance<RepairStorage>();
        repairs.repairItemList.repairItems = new List<RepairItem>();
        // The storages are empty and marked updated, so code that waits for them to load goes
        // ahead at once.
        repairs.isUpdated = true;
        PlayerChestsStorage chests = ScriptableObject.CreateInstance<PlayerChestsStorage>();
        chests.storage = items;
        chests.playerChests = new List<OneChest>();
        chests.isUpdated = true;

        ship = ScriptableObject.CreateInstance<PlayerShipStuffStorage>();
        ship.repairStorageSO = repairs;
        ship.chestsStorageSO = chests;
        // techList comes from AddTechnologies, so the player must be made first, with
        // AddTechnologies or AddShipPlayer.
        ship.playerTechnologiesSO = techList;
        ship.playerStatsSO = stats;
        ship.inventorySO = inventorySO;
        ship.technologiesTreeSO = tree;
        ship.recipesStorageSO = recipes;
        ship.workbenchSO = benches;
        ship.currentBuildPos = ScriptableObject.CreateInstance<Vector3SO>();
        ship.buildEvent = ScriptableObject.CreateInstance<GameEvent>();
        ship.notificationEndBuildingEvent = ScriptableObject.CreateInstance<NotificationEvent>();
        // The menu, closed: finishing a build asks it to close.
        GameObject menu = new GameObject("Menu");
        menu.SetActive(false);
        ship.interfaceControllerSO = ScriptableObject.CreateInstance<InterfaceControllerSO>();
        ship.interfaceControllerSO.interfaceController = menu.AddComponent<InterfaceController>();
        ship.interfaceControllerSO.interfaceController.shopPanel = Child(menu, "Shop").transform;
        ship.interfaceControllerSO.interfaceController.shopPanel.gameObject.AddComponent<ShopDisplay>();

        ShipDecks shipDecks = new ShipDecks();
        shipDecks.shipFloors = new List<ShipFloor>();
        // This makes two floors of four cells each, all empty, with 2 passed as each floor's
        // second argument.
        for (int f = 0; f < 2; f++)
        {
            List<ShipCell> cells = new List<ShipCell>();
            for (int c = 0; c < 4; c++)
            {
                cells.Add(new ShipCell(c, ShipCellType.Empty, TechnologyType.None));
            }
            shipDecks.shipFloors.Add(new ShipFloor(f, 2, cells));
        }
        // There is one count per kind of building, each starting at 0 built.
        shipDecks.concreteItemsCounts = new List<ConcreteItemCount>
        {
            new ConcreteItemCount(TechnologyType.Chest, 0, 2),
            new ConcreteItemCount(TechnologyType.Workbench, 0, 1),
            new ConcreteItemCount(TechnologyType.Trash, 0, 4),
        };
        // A test's layout edits the decks before they are serialized, so its cells load as if they
        // had been saved.
        layout?.Invoke(shipDecks);
        ship.decks = new ShipDecks();
        // The decks go through a JSON round trip, the form a save is read in.
        ship.InitDecks(JsonUtility.ToJson(shipDecks));

        RightTime rightTime = ScriptableObject.CreateInstance<RightTime>();
        rightTime.localizationDictionary = loc;
        foreach (Technology tech in tree.technologies)
        {
            // Every technology in the tree gets a building prefab, found by name under
            // BuildingsPrefabs/. Workbench prefabs also get a Workbench with its timer display.
            GameObject prefab = Prefab(tech.name);
            prefab.AddComponent<MeshRenderer>();
            if (tech.technologyType == TechnologyType.Workbench)
            {
                Workbench bench = prefab.AddComponent<Workbench>();
                bench.workbenchManager = benches;
                bench.technologyType = tech.technologyType;
                bench.timerDisplayer = Widgets(Child(prefab, "Timer").AddComponent<OverWorkbenchTimerDisplayer>());
                bench.timerDisplayer.rightTime = rightTime;
                bench.timerDisplayer.localization = loc;
            }
            Resources.Register("BuildingsPrefabs/" + tech.name, prefab);
        }

        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.SetActive(false);
        camera.AddComponent<Camera>();
        // Dragger and CameraFollower stay disabled, so the camera does not move during the tests.
        Dragger dragger = camera.AddComponent<Dragger>();
        dragger.isMouseOver = ScriptableObject.CreateInstance<BoolSO>();
        dragger.cameraFollower = camera.AddComponent<CameraFollower>();
        dragger.cameraFollower.enabled = false;
        dragger.cameraFollower.targetPosition = ScriptableObject.CreateInstance<Vector3SO>();
        dragger.cameraFollower.Offset = ScriptableObject.CreateInstance<Vector3SO>();
        dragger.cameraFollower.Rotation = ScriptableObject.CreateInstance<Vector3SO>();
        dragger.enabled = false;
        camera.SetActive(true);

        GameObject shipObject = new GameObject("Ship");
        shipObject.SetActive(false);
        floors = shipObject.AddComponent<FloorsManager>();
        floors.ship = ship;
        floors.meshes = new List<MeshInteraction>();
        floors.floors = new List<GameObject>();
        floors.colliders = new List<GameObject>();
        decks = floors.meshes;
        for (int f = 0; f < 2; f++)
        {
            GameObject deck = Child(shipObject, "Deck" + f);
            floors.floors.Add(deck);
            floors.colliders.Add(Child(deck, "Collider"));
            GameObject grid = Child(deck, "Grid");
            // Each grid is wired while inactive and is activated only after the ship object.
            grid.SetActive(false);
            MeshInteraction mesh = grid.AddComponent<MeshInteraction>();
            mesh.shipStuff = ship;
            mesh.gridGenerator = grid.AddComponent<GridGenerator>();
            mesh.gridGenerator.shipStuff = ship;
            mesh.gridGenerator.floorIndex = f;
            mesh.cells = new List<ShipCellManager>();
            for (int c = 0; c < 4; c++)
            {
                // Each deck gets four cell managers, in cell order, all sharing the ship, repair
                // and chest storages.
                ShipCellManager cell = Child(deck, "Cell" + c).AddComponent<ShipCellManager>();
                cell.playerShipStuffSO = ship;
                cell.repairStorageSO = repairs;
                cell.technologiesTreeSO = tree;
                cell.chestsStorageSO = chests;
                cell.ghostMaterial = new Material(Shader.Find("Standard"));
                mesh.cells.Add(cell);
            }
            decks.Add(mesh);
        }
        shipObject.SetActive(true);
        foreach (MeshInteraction mesh in decks)
        {
            mesh.gameObject.SetActive(true);
        }
        // The grids set up their cells and draw; build mode hides them again.
        Engine.RunFrames(3);
        foreach (MeshInteraction mesh in decks)
        {
            mesh.gameObject.SetActive(false);
        }
    }

    void AddShipPlayer(GameObject go)
    {
        AddTechnologies(go);
        // The story quests listen to build-mode upgrades; no story quest is active here.
        PlotSequenceController story = go.AddComponent<PlotSequenceController>();
        story.enabled = false;
        story.currentQuest = new QuestController();
    }

    BuildingsDisplayer MakeBuildMode()
    {
        GameObject prefab = Prefab("BuildingPrefab");
        Widgets(prefab.AddComponent<BuildingDisplayer>());

        GameObject go = new GameObject("BuildMode", typeof(RectTransform));
        go.SetActive(false);
        BuildingsDisplayer mode = go.AddComponent<BuildingsDisplayer>();
        mode.sprites = atlases;
        mode.localization = loc;
        mode.shipStuff = ship;
        mode.isMouseOver = ScriptableObject.CreateInstance<BoolSO>();
        mode.recipesStorage = recipes;
        mode.technologiesTree = tree;
        mode.inventory = inventorySO;
        mode.learnedRecipes = learned;
        mode.storage = items;
        mode.buildingPosition = ScriptableObject.CreateInstance<Vector3SO>();
        mode.buildEvent = ScriptableObject.CreateInstance<GameEvent>();
        mode.popUpController = popUp;
        mode.buildingDisplayerPrefab = prefab.GetComponent<BuildingDisplayer>();
        mode.componentsContainer = ComponentsGrid(go, 4).transform;
        mode.buttonText = Localized(go, "ButtonText", loc);
        Widgets(mode);
        popUp.buildingsDisplayer = mode;
        go.SetActive(true);
        return mode;
    }

    /// <summary>
    /// A tap on a cell's tile of the shown deck.
    /// </summary>
    void Tap(int floor, int cell)
    {
        MeshInteraction mesh = decks[floor];
        UnityEngine.EventSystems.PointerEventData tap = new UnityEngine.EventSystems.PointerEventData(null);
        // The hit is set to the deck's tile at that index, so no raycast runs.
        tap.pointerCurrentRaycast = new UnityEngine.EventSystems.RaycastResult { gameObject = mesh.gridGenerator.tiles[cell] };
        mesh.OnPointerClick(tap);
    }

    static BuildingDisplayer BuildingTile(BuildingsDisplayer mode, string name)
    {
        return mode.buildingsContainer.GetComponentsInChildren<BuildingDisplayer>().First(b => b.technology.name == name);
    }

    [Fact]
    public void GhostIsPlacedSuppliedWithItsPartsAndBuilt()
    {
        MakePlayer(more: AddShipPlayer);
        MakePopUp();
        MakeShip();
        Give(1, 10);
        Give(2, 10);
        TechQuestEventArgs built = null;
        ship.buildEventHandler += (s, e) => built = e as TechQuestEventArgs;
        BuildingsDisplayer mode = MakeBuildMode();
        Engine.RunFrame();
        ((UnityEngine.EventSystems.IPointerClickHandler)BuildingTile(mode, "workbench_1")).OnPointerClick(null);

        // Tapping cell 0 of the upper deck turns it into a workbench ghost. A Workbench object
        // appears under its manager, found with inactive objects included in the search.
        Tap(1, 0);
        ShipCell cell = ship.decks.shipFloors[1].floorCells[0];
        Assert.Equal(ShipCellType.Ghost, cell.cellType);
        Assert.Equal(TechnologyType.Workbench, cell.technologyType);
        ShipCellManager manager = decks[1].cells[0];
        Assert.NotNull(manager.GetComponentInChildren<Workbench>(true));
        // The ghost has two parts, and neither is supplied yet.
        Assert.Equal(new[] { 0, 0 }, repairs.GetRepairItem(1, 0).repairParts.Select(p => p.count));
        mode.Confirm();
        mode.gameObject.SetActive(false);
        // Confirming and then leaving build mode both keep the ghost.
        Assert.Equal(ShipCellType.Ghost, cell.cellType);

        // The player walks up to the ghost and opens its repair panel.
        ship.SetCurrentCellManager(manager);
        RepairItemDispaly panel = MakeRepairPanel();
        // Each TryAddItem hands one bag slot to the panel. One kind of part is not enough; both
        // enable the build, which takes four of item 1 and two of item 2, leaving 6 and 8 from 10
        // each.
        panel.TryAddItem(inventory.inventorySlots.First(s => s.ItemID == 1));
        Assert.False(panel.buildButton.interactable);
        panel.TryAddItem(inventory.inventorySlots.First(s => s.ItemID == 2));
        Assert.True(panel.buildButton.interactable);
        Assert.Equal(6, Count(1));
        Assert.Equal(8, Count(2));

        // The ghost becomes the built item, technology 1 counts as built and the build event is
        // raised.
        ship.BuildItem();
        Assert.Equal(ShipCellType.Item, cell.cellType);
        Assert.Equal(TechnologyState.Built, techList.StateTechnology(1));
        Assert.Equal(QuestType.Build, built.questType);
        Assert.Equal(1, built.techID);
        // After a frame the workbench under the cell is enabled and the cell's repair record is
        // gone.
        Engine.RunFrame();
        Workbench bench = manager.GetComponentInChildren<Workbench>();
        Assert.True(bench.enabled);
        Assert.Equal(22, bench.gameObject.layer);
        Assert.Null(repairs.GetRepairItem(1, 0));
    }

    RepairItemDispaly MakeRepairPanel()
    {
        GameObject go = new GameObject("RepairPanel", typeof(RectTransform));
        go.SetActive(false);
        RepairItemDispaly panel = go.AddComponent<RepairItemDispaly>();
        panel.spriteAtlasSO = atlases;
        panel.localizationSO = loc;
        panel.shipStuffStorageSO = ship;
        panel.itemsStorageSO = items;
        GameObject parts = Child(go, "Parts");
        for (int i = 0; i < 4; i++)
        {
            RepairPartDisplay part = Child(parts, "Part" + i).AddComponent<RepairPartDisplay>();
            part.gameObject.AddComponent<Image>();
            part.Sprites = atlases;
            Widgets(part);
        }
        panel.partsCellsParent = parts.transform;
        GameObject description = Child(go, "Description");
        description.SetActive(false);
        panel.descriptionDisplayer = description.AddComponent<ShowDescriptionOfItem>();
        Widgets(panel);
        go.SetActive(true);
        return panel;
    }

    [Fact]
    public void BuiltWorkbenchIsUpgradedRotatedMovedAndDeletedAcrossFloors()
    {
        MakePlayer(techCoin: 10, level: 2, more: AddShipPlayer);
        // Technology 1 is already marked built, to match the workbench placed below.
        techList.playerTechnologies.playerTechList.First(t => t.id == 1).technologyState = TechnologyState.Built;
        MakePopUp();
        MakeShip(layout: d =>
        {
            ShipCell built = d.shipFloors[1].floorCells[0];
            built.cellType = ShipCellType.Item;
            built.technologyType = TechnologyType.Workbench;
            built.techLevel = 1;
            // The workbench count matches the one built cell, and cell 3 holds trash.
            d.concreteItemsCounts[1].itemCount = 1;
            d.shipFloors[1].floorCells[3] = new ShipCell(3, ShipCellType.Trash, TechnologyType.Trash);
        });
        Give(1, 10);
        Give(2, 10);
        BuildingsDisplayer mode = MakeBuildMode();
        Engine.RunFrames(2);
        ((UnityEngine.EventSystems.IPointerClickHandler)BuildingTile(mode, "workbench_1")).OnPointerClick(null);
        ShipCell first = ship.decks.shipFloors[1].floorCells[0];
        ShipCell second = ship.decks.shipFloors[1].floorCells[1];

        // Upgrade: the next level is learned for tech coins, then built from its components.
        Tap(1, 0);
        Assert.True(mode.upgradeWindow.gameObject.activeSelf);
        // The first press learns level 2 for 5 tech coins (10 down to 5). The second press builds
        // it from the bag, taking 6 of item 1 and 4 of item 2.
        mode.Upgrade();
        Assert.Equal(5, player.currentPlayerStats.techCoin);
        Assert.True(learned.IsLearned(2));
        mode.Upgrade();
        Assert.Equal(2, first.techLevel);
        Assert.Equal(4, Count(1));
        Assert.Equal(6, Count(2));

        mode.Rotate();
        // After one rotation from north the workbench faces the next direction given by
        // MeshInteraction.
        Assert.Equal(MeshInteraction.GetNextDirection(Direction.Norht), first.dir);

        // Move to the next cell and confirm.
        mode.Replace();
        Tap(1, 1);
        mode.Confirm();
        Assert.Equal(ShipCellType.Empty, first.cellType);
        Assert.Equal(ShipCellType.Item, second.cellType);
        Assert.Equal(2, second.techLevel);
        // The workbench objects follow the move after a frame.
        Engine.RunFrame();
        Assert.NotNull(decks[1].cells[1].GetComponentInChildren<Workbench>());
        Assert.Null(decks[1].cells[0].GetComponentInChildren<Workbench>());

        // A move dropped on an empty cell, then stopped by a taken one, is undone on closing.
        mode.Replace();
        Tap(1, 2);
        // Cell 2 is empty, so the move lands there; cell 3 holds trash and stops it.
        Tap(1, 3);
        mode.gameObject.SetActive(false);
        Assert.Equal(ShipCellType.Item, second.cellType);
        Assert.Equal(ShipCellType.Empty, ship.decks.shipFloors[1].floorCells[2].cellType);
        // No bench record is left for cell 2 either.
        Assert.DoesNotContain(benches.workbenches, w => w.cellIndex == 2);
        mode.gameObject.SetActive(true);
        // Cell 1 is selected again before the delete.
        Tap(1, 1);

        // Delete: the freed cell shows a ghost of the selected kind, which leaving build mode drops.
        mode.Delete();
        Assert.Equal(ShipCellType.Ghost, second.cellType);
        mode.gameObject.SetActive(false);
        Assert.Equal(ShipCellType.Empty, second.cellType);
        // The workbench count drops back to 0.
        Assert.Equal(0, ship.decks.concreteItemsCounts[1].itemCount);

        // Floors: build mode opens on the player's deck; the lower one is reached and back.
        mode.gameObject.SetActive(true);
        Assert.True(decks[1].gameObject.activeSelf);
        mode.DownFloor();
        Assert.Equal(0, floors.currentFloorIndex);
        Assert.True(decks[0].gameObject.activeSelf);
        Assert.False(decks[1].gameObject.activeSelf);
        mode.UpFloor();
        Assert.Equal(1, floors.currentFloorIndex);
    }

    // ---- restorable objects ----

    RestorableObjectsItemsStorage restItems;
    RestorableObjects restored;

    RestorableObject MakeRestorable(string key)
    {
        // These are made once per test instance, so a second MakeRestorable with the same key
        // shares the saved data.
        if (restItems == null)
        {
            restItems = Asset<RestorableObjectsItemsStorage>("RestorableObjectsItemsStorage.json");
            restored = ScriptableObject.CreateInstance<RestorableObjects>();
            restored.restorableObjects = new List<RestorableObjectData>();
            restored.IsUpdated = true;
        }
        GameObject go = new GameObject(key);
        go.SetActive(false);
        RestorableObject restorable = go.AddComponent<RestorableObject>();
        restorable.SaveKey = key;
        restorable.itemsStorage = items;
        restorable.restItemsStorage = restItems;
        restorable.restorableObjects = restored;
        GameObject container = Child(go, "Model");
        // This is the broken model the container starts with.
        Child(container, "Broken");
        restorable.restoreContainer = container.transform;
        restorable.donePrefab = Prefab("Restored");
        restorable.buildEvent = ScriptableObject.CreateInstance<GameEvent>();
        restorable.buildingPosition = ScriptableObject.CreateInstance<Vector3SO>();
        go.SetActive(true);
        return restorable;
    }

    void AddStory(GameObject go)
    {
        PlotSequenceController story = go.AddComponent<PlotSequenceController>();
        story.enabled = false;
        story.currentQuest = new QuestController();
    }

    [Fact]
    public void RestorableObjectTakesItsItemsIsRestoredAndStaysRestored()
    {
        MakePlayer(more: AddStory);
        RestoreObjectQuest quest = ScriptableObject.CreateInstance<RestoreObjectQuest>();
        quest.objectToRestore = "island_bridge";
        quest.countToDo = 2;
        // A story quest asks for this object to be restored, with two to do.
        QuestController story = player.GetComponent<PlotSequenceController>().currentQuest = new QuestController(quest);
        Give(1, 8);
        Give(2, 3);
        RestorableObject bridge = MakeRestorable("island_bridge");
        Engine.RunFrames(3);

        // Each TryAddItem hands over one bag slot. The object takes 5 of the 8 of item 1 and all 3
        // of item 2, and only then is it done.
        bridge.TryAddItem(inventory.inventorySlots.First(s => s.ItemID == 1));
        Assert.False(bridge.CheckIsDone());
        bridge.TryAddItem(inventory.inventorySlots.First(s => s.ItemID == 2));
        Assert.Equal(3, Count(1));
        Assert.Equal(0, Count(2));
        Assert.True(bridge.CheckIsDone());

        bridge.CompleteBuild();
        // The frame lets the broken model's removal take effect, which leaves only the clone.
        Engine.RunFrame();
        Assert.Equal("Restored(Clone)", bridge.restoreContainer.GetChild(0).name);
        Assert.Equal(1, bridge.restoreContainer.childCount);
        // That is one of the two restores the quest asks for.
        Assert.Equal(1, story.progress);
        Assert.True(restored.IsBuildDone("island_bridge"));
        Assert.Contains("island_bridge", restored.GetAllData());

        // The island is visited again: the object comes back restored from the saved data.
        RestorableObject again = MakeRestorable("island_bridge");
        Engine.RunFrames(3);
        Assert.True(again.isBuilded);
        Assert.Equal("Restored(Clone)", again.restoreContainer.GetChild(0).name);
    }

    [Fact]
    public void RestorableObjectKeepsTheSurplusAndIsNotCompletedEarly()
    {
        MakePlayer(more: AddStory);
        // Four of item 1 is fewer than the five the bridge takes in the test above.
        Give(1, 4);
        RestorableObject bridge = MakeRestorable("island_bridge");
        Engine.RunFrames(3);

        bridge.TryAddItem(inventory.inventorySlots.First(s => s.ItemID == 1));
        // CompleteBuild on an unfinished object changes nothing. The four items given stay held in
        // its first slot.
        bridge.CompleteBuild();

        Assert.False(bridge.isBuilded);
        Assert.Equal("Broken", bridge.restoreContainer.GetChild(0).name);
        Assert.Equal(4, bridge.BottomItems[0].CurrentCount);
        Assert.False(restored.IsBuildDone("island_bridge"));
    }

    // ---- home buildings ----

    [Fact]
    public void HomeSceneShowsTheLastBuiltLevelOfEachTechnology()
    {
        MakePlayer(more: AddTechnologies);
        // Both workbench levels, technologies 1 and 2, are built; chest_1 is not.
        foreach (CurrentPlayerTechnology tech in techList.playerTechnologies.playerTechList.Where(t => t.id == 1 || t.id == 2))
        {
            tech.technologyState = TechnologyState.Built;
        }
        foreach (Technology tech in tree.technologies)
        {
            // Home buildings are found by name under Buildings/.
            Resources.Register("Buildings/" + tech.name, Prefab(tech.name));
        }
        // This is a building left from before, which the manager removes.
        GameObject old = new GameObject("Old building");
        old.tag = "Building";
        ScenesManager scenes = ScriptableObject.CreateInstance<ScenesManager>();
        scenes.homeScene = "L01_Home";
        scenes.currentScene = "L01_Home";
        GameObject home = new GameObject("Home");
        home.SetActive(false);
        BuildingManager manager = home.AddComponent<BuildingManager>();
        manager.playerStatsSO = stats;
        manager.technologiesTree = tree;
        manager.scenesManager = scenes;
        home.SetActive(true);

        Engine.RunFrames(2);

        // Unity's overloaded == gives true for a destroyed object.
        Assert.True(old == null);
        // Only the last built level of the workbench is spawned, and the chest has nothing built.
        Assert.NotNull(GameObject.Find("workbench_2(Clone)"));
        Assert.Null(GameObject.Find("workbench_1(Clone)"));
        Assert.Null(GameObject.Find("chest_1(Clone)"));

        // Away from home nothing is spawned.
        scenes.currentScene = "L02_Island";
        // The clone is tagged like the old building, to show that away from home nothing tagged is
        // removed either.
        GameObject.Find("workbench_2(Clone)").tag = "Building";
        manager.SpawnBuildings();
        Engine.RunFrame();
        Assert.NotNull(GameObject.Find("workbench_2(Clone)"));
        // No second clone is made.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "workbench_2(Clone)"));
    }
}
