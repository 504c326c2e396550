using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WorkbenchDisplayer : MonoBehaviour
{
    [Range(1, 100)]
    public int secondsPerCoin = 60;

    public LocalizationDictionary localization;
    public SpriteAtlasContainer sprites;
    public PlayerQuestsScriptableObject quests;
    public PlayerLearnedRecipes playerLearnedRecipes;
    public RightTime rightTime;
    public PlotQuestsSO plot;
    public WorkbenchManager workbenchManager;
    public TechnologiesTree technologiesTree;
    public RecipesStorage recipesStorage;
    public PlayerStatsSO playerStatsSO;
    public InventorySO inventory;
    public ItemsStorage storage;
    public Sprite craftSprite;
    public Sprite learnSprite;
    public Image leaernIcon;
    public Text learnPriceText;
    public Text workbenchName;
    public PopUpController popUpController;
    public Transform recipesContainer;
    public Transform componentsContainer;
    public RecipeDisplayer recipePrefab;
    public GameObject NoRecipe;
    public ShowDescriptionOfItem showDescription;
    public Text CountToCraftText;
    public LocalizedUIText craftButtonText;
    public Text timeToGetReady;
    public Button craftButton;
    public Button skipButton;
    public Button plusButton;
    public Button minusButton;
    public Text skipPriceText;
    public ItemInCraftDisplayer itemInCraftDisplayer;
    public InventoryDisplayer inventoryDisplayer;
    public Transform skipContainer;

    private Workbench currentWorkbench;
    private List<RecipeDisplayer> recipesDisplayers;
    private List<CraftComponentDisplayer> componentsDisplayers;
    private RecipeDisplayer SelectedRecipe;
    private WorkbenchTimer timer;
    private ItemInCraft itemInCraft;
    private int maxCount;
    private int countToCraft = 1;
    private List<Technology> techs;
    public event EventHandler onCraftEvent;



    private string learnText = "_tech_learn";
    private string craftText = "_craft_but";
    private string takeText = "_loot_take_all";
    private string upgradeText = "_upgrade_to_craft";
    private string addText = "_add";

    private void Awake()
    {
        timer = FindObjectOfType<WorkbenchTimer>();
        componentsDisplayers = componentsContainer.GetComponentsInChildren<CraftComponentDisplayer>().ToList();
        for (int i = 0; i < componentsDisplayers.Count; i++)
        {
            componentsDisplayers[i].showDescriptionEvent += ShowDescription;
        }
        onCraftEvent += quests.sequenceController.OnEventCall;
        onCraftEvent += quests.playerQuests.OnEventCall;
    }

    

    public void OnEnable()
    {
        // Caches technologies for this bench type; TechLevelAllow and SetTechLevel rely on this
        // list holding a technology for every shown recipe.
        techs = technologiesTree.technologies.Where(t => t.technologyType == workbenchManager.currentWorkbench.technologyType).ToList();
        countToCraft = 1;
        CountToCraftText.text = countToCraft.ToString();
        if (workbenchManager.workbenches == null)
        {
            itemInCraftDisplayer.countText.text = "wbm: null";
            CountToCraftText.text = "wbm: null";
            return;
        }
        if (workbenchManager.currentWorkbench.itemInCraft == null)
        {
            itemInCraftDisplayer.countText.text = "iic: null";
            CountToCraftText.text = "iic: null";
            return;
        }
        currentWorkbench = workbenchManager.currentWorkbench;
        itemInCraft = workbenchManager.currentWorkbench.itemInCraft;
        ClearOldRecipes();
        LoadNewRecipes();
        // Subscribes the refresh to the timer; OnDisable removes it so a hidden screen is not
        // refreshed.
        timer.AddDelegate(new GetTime(ShowItemInCraft));
        SetWorkbenchName();
        itemInCraftDisplayer.ItemInCraft = itemInCraft;
        itemInCraftDisplayer.ShowCurrentlyInCraft();
        ShowItemInCraft();
    }

    public void SetWorkbenchName()
    {
        string techName = string.Empty;
        Technology tech = technologiesTree.technologies.FirstOrDefault(t => t.technologyType == currentWorkbench.technologyType && t.level == currentWorkbench.techLevel);
        if (tech != null)
        {
            techName = tech.name;
        }
        workbenchName.text = localization.GetLocalizedValueName(techName, currentWorkbench.technologyType.ToString());
    }

    public void OnDisable()
    {
        if (timer != null)
        {
            timer.RemoveDelegate(new GetTime(ShowItemInCraft));
        }
    }

    public void ShowDescriptionOfRecipe(object sender, EventArgs args)
    {
        LongClickEventArgs eventArgs = args as LongClickEventArgs;
        if (eventArgs.pressed)
        {
            RecipeDisplayer displayer = sender as RecipeDisplayer;
            showDescription.ShowItemDescription(displayer.recipe.ItemID, displayer.transform.position);
        }
        else
        {
            showDescription.HideDescription();
        }
    }

    private void LoadNewRecipes()
    {
        List<CraftRecipe> recipes = workbenchManager.currentWorkbench.showHigherRecipes ? GetAnyTechLevelRecipes() : GetRecipes();
        int count = recipes.Count;
        // Pads the list up to at least four entries; with fewer recipes the extra slots are filled
        // with NoRecipe placeholders below, with four or more nothing is padded.
        for (; count < 4; count++) ;
        for (int i = 0; i < count; i++)
        {
            if (i < recipes.Count)
            {

                RecipeDisplayer displayer = Instantiate(recipePrefab, recipesContainer).GetComponent<RecipeDisplayer>();
                displayer.clickEvent += DisplayRecipe;
                displayer.getPlayerLevel += GetPlayerLevel;
                displayer.getLocalizedText += GetLocalizedTextName;
                displayer.SetRecipe(recipes[i]);
                displayer.pointerHoldEvent += ShowDescriptionOfRecipe;
                displayer.gameObject.AddComponent<LayoutElement>();
                displayer.OnEnable();
                if (displayer.recipe.recipeType == RecipeType.Technology)
                {
                    displayer.MainImage.sprite = sprites.GetTechnologySpriteById(displayer.recipe.ItemID);
                }
                else
                {
                    displayer.MainImage.sprite = sprites.GetSpriteByName(storage.Items.First(someItem => someItem.Id == displayer.recipe.ItemID).Name);
                }
                // The first recipe is auto-selected so SelectedRecipe is set before any button
                // handler runs.
                if (i == 0)
                {
                    SelectedRecipe = displayer;
                    SelectedRecipe.DisplayRecipe();
                    SelectedRecipe.HighlightObject();
                    maxCount = storage.Items.FirstOrDefault(item => item.Id == SelectedRecipe.recipe.ItemID).MaxInStack;
                }
                SetTechLevel(recipes[i], displayer, techs);


            }
            else
            {
                Instantiate(NoRecipe, recipesContainer);
            }
        }
    }

    public void SetTechLevel(CraftRecipe recipe, RecipeDisplayer recipeDisplayer, List<Technology> techs)
    {
        // Takes the first cached technology linked to the recipe; its level decides whether the
        // recipe is shown as locked.
        Technology tech = techs.First(t => recipe.TechnologiesIDs.Contains(t.id));
        if (tech.level > workbenchManager.currentWorkbench.techLevel)
        {
            (recipeDisplayer as WorkbenchRecipeDisplayer).ShowTechLevel(tech.level);
        }
    }

    private bool TechLevelAllow()
    {
        Technology tech = techs.First(t => SelectedRecipe.recipe.TechnologiesIDs.Contains(t.id));
        return tech.level <= workbenchManager.currentWorkbench.techLevel;
    }

    public string GetLocalizedTextName(string str)
    {
        return localization.GetLocalizedValueName(str, "not localized");
    }

    public List<CraftRecipe> GetRecipes()
    {
        // Recipes whose technologies are at or below the bench level, excluding technology
        // recipes, sorted by recipe level.
        IEnumerable<Technology> benchTechnologies = technologiesTree.technologies.Where(tech => tech.technologyType == workbenchManager.currentWorkbench.technologyType && tech.level <= workbenchManager.currentWorkbench.techLevel);
        return recipesStorage.Recipes.Where(r => r.TechnologiesIDs.Any(t => benchTechnologies.Any(intech => intech.id == t)) && r.recipeType != RecipeType.Technology).OrderBy(r => r.Level).ToList();
    }

    public List<CraftRecipe> GetAnyTechLevelRecipes()
    {
        IEnumerable<Technology> benchTechnologies = technologiesTree.technologies.Where(tech => tech.technologyType == workbenchManager.currentWorkbench.technologyType);
        return recipesStorage.Recipes.Where(r => r.TechnologiesIDs.Any(t => benchTechnologies.Any(intech => intech.id == t)) && r.recipeType != RecipeType.Technology).OrderBy(r => r.Level).ToList();
    }

    private void ClearOldRecipes()
    {
        // Destroy is deferred until frame end, so childCount stays stable while this loop runs.
        for (int i = 0; i < recipesContainer.childCount; i++)
        {
            Destroy(recipesContainer.GetChild(i).gameObject);
        }
    }

    public void ShowDescription(object sender, EventArgs args)
    {
        var eventArgs = args as ComponentDescriptionEventArgs;
        var index = eventArgs.index;
        CraftComponentDisplayer componentDisplayer = sender as CraftComponentDisplayer;
        CraftRecipe recipe = SelectedRecipe.recipe;
        var totalCount = recipe.TechnologiesIDs.Count + recipe.Components.Count;
        // Indexes run over components first, then technologies; anything past both, or a released
        // press, hides the tooltip.
        if (index >= totalCount || !eventArgs.active)
        {

            showDescription.HideDescription();
        }
        else
        {


            if (index < recipe.Components.Count)
            {

                showDescription.ShowItemDescription(recipe.Components[index].id, componentDisplayer.transform.position);
            }
            else
            {

                // Technology indexes start after the components, e.g. 3 components make index 3
                // the first technology.
                showDescription.ShowTechnologyDescription(recipe.TechnologiesIDs[index - recipe.Components.Count], componentDisplayer.transform.position);
            }
        }
    }

    public void DisplayRecipe(object sender, EventArgs args)
    {

        RecipeDisplayer displayer = sender as RecipeDisplayer;
        // Quantity resets to 1 only when the selection changes; clicking the same recipe keeps the
        // quantity and just refreshes stock.
        if (SelectedRecipe != displayer)
        {
            if (SelectedRecipe != null)
            {
                SelectedRecipe.DehighlightObject();
            }
            SelectedRecipe = displayer;
            countToCraft = 1;
            CountToCraftText.text = countToCraft.ToString();
            SelectedRecipe.HighlightObject();
            maxCount = storage.Items.FirstOrDefault(i => i.Id == SelectedRecipe.recipe.ItemID).MaxInStack;
        }
        List<int> counts = inventory.inventory.GetItemsCount(SelectedRecipe.recipe.Components);
        for (int i = 0; i < componentsDisplayers.Count; i++)
        {
            if (i < displayer.recipe.Components.Count)
            {
                componentsDisplayers[i].Activate();
                // Needed amount shown is per-unit need times the chosen quantity.
                componentsDisplayers[i].SetItem(sprites.GetItemSpriteById(displayer.recipe.Components[i].id), counts[i], displayer.recipe.Components[i].neededCount * countToCraft);
            }
            else
            {
                componentsDisplayers[i].Deactivate();
            }
        }
        if (!TechLevelAllow())
        {
            popUpController.UpgradeWorkbench();
        }
        SetCraftButton();
        SetSkipButton();
    }

    public int GetPlayerLevel()
    {
        return playerStatsSO.playerManager.currentPlayerStats.playerCurrentLevel;
    }

    public void SetCraftButton()
    {
        if (itemInCraft == null)
        {
            return;
        }
        if (!TechLevelAllow())
        {
            craftButton.interactable = false;
            craftButtonText.LocalizeImmediatly(upgradeText);
            return;
        }
        craftButton.gameObject.SetActive(true);
        craftButton.image.sprite = craftSprite;
        if (playerLearnedRecipes.IsLearned(SelectedRecipe.recipe.ItemID))
        {

            // Shown button follows the bench state: add while the same item crafts, take when
            // ready, craft when idle.
            switch (itemInCraft.type)
            {
                case ItemInQueueType.InProgress:
                    craftButton.gameObject.SetActive(false);
                    if (SelectedRecipe.recipe.ItemID == itemInCraft.itemID)
                    {
                        int maxCountInSlot = storage.Items.FirstOrDefault(item => item.Id == SelectedRecipe.recipe.ItemID).MaxInStack;
                        // Adding is allowed only if the resulting batch still fits in one stack,
                        // e.g. max 10 with 8 in progress allows adding 2.
                        craftButton.interactable = CanCraftItem() && (countToCraft + itemInCraft.countToCraft > maxCountInSlot ? false : true);
                        craftButtonText.key = addText;
                        craftButtonText.Localize();
                    }
                    else
                    {
                        craftButton.interactable = false;
                        craftButtonText.key = takeText;
                        craftButtonText.Localize();
                    }
                    break;
                case ItemInQueueType.Ready:
                    craftButton.interactable = true;
                    craftButtonText.key = takeText;
                    craftButtonText.Localize();
                    break;
                case ItemInQueueType.Available:
                    craftButton.interactable = CanCraftItem();
                    craftButtonText.key = craftText;
                    craftButtonText.Localize();
                    craftButton.image.sprite = craftSprite;
                    break;
            }
            leaernIcon.gameObject.SetActive(false);
            learnPriceText.gameObject.SetActive(false);
        }
        else
        {
            craftButton.interactable = true;
            craftButtonText.key = learnText;
            craftButtonText.Localize();
            craftButton.image.sprite = learnSprite;
            leaernIcon.gameObject.SetActive(true);
            learnPriceText.gameObject.SetActive(true);
            learnPriceText.text = recipesStorage.Recipes.FirstOrDefault(r => r.ItemID == SelectedRecipe.recipe.ItemID && r.recipeType != RecipeType.Technology).price.ToString();
        }
    }

    public void SetSkipButton()
    {
        skipContainer.gameObject.SetActive(itemInCraft.type == ItemInQueueType.InProgress && playerLearnedRecipes.IsLearned(SelectedRecipe.recipe.ItemID));
        // The shown price is the one charged; it also gates the button.
        int skipPrice = CalculateSkipPrice();
        skipPriceText.text = skipPrice.ToString();
        skipButton.interactable = playerStatsSO.playerManager.currentPlayerStats.goldCoin >= skipPrice;
    }

    public bool CanCraftItem()
    {
        List<int> counts = inventory.inventory.GetItemsCount(SelectedRecipe.recipe.Components);
        bool canCraft = true;
        for (int i = 0; i < counts.Count; i++)
        {
            // Each needed count is scaled by the quantity; counts is assumed to line up with
            // Components by index.
            if (counts[i] < SelectedRecipe.recipe.Components[i].neededCount * countToCraft)
            {
                canCraft = false;
                break;
            }
        }
        // Also requires the player level to reach the recipe level.
        return canCraft && !(GetPlayerLevel() < SelectedRecipe.recipe.Level);
    }

    public void ShowItemInCraft()
    {
        if (!gameObject.activeInHierarchy || itemInCraft == null)
        {
            Debug.Log(itemInCraft == null);
            Debug.Log(gameObject.activeInHierarchy);
            return;
        }
        itemInCraftDisplayer.ItemInCraft = workbenchManager.currentWorkbench.itemInCraft;
        // An idle bench previews the selected recipe; otherwise it shows the item actually in
        // craft.
        itemInCraftDisplayer.ItemImage.sprite = itemInCraft.type == ItemInQueueType.Available ? SelectedRecipe.MainImage.sprite : sprites.GetItemSpriteById(workbenchManager.currentWorkbench.itemInCraft.itemID);
        timeToGetReady.text = rightTime.ToReadableString(workbenchManager.currentWorkbench.itemInCraft.timeToCraft);
        timeToGetReady.gameObject.SetActive(itemInCraft.type == ItemInQueueType.InProgress);
        CountToCraftText.gameObject.SetActive(itemInCraft.type == ItemInQueueType.Available);
        itemInCraftDisplayer.countText.text = workbenchManager.currentWorkbench.itemInCraft.countToCraft.ToString();
        itemInCraftDisplayer.ShowCurrentlyInCraft();
        SetCraftButton();
        SetSkipButton();
        SetPluMinusButton();
    }

    private void SetPluMinusButton()
    {
        // Quantity can only go down while the bench is idle.
        if (itemInCraft.type == ItemInQueueType.InProgress || itemInCraft.type == ItemInQueueType.Ready)
        {
            minusButton.interactable = false;
        }
        else
        {
            minusButton.interactable = true;
        }
        switch (itemInCraft.type)
        {

            case ItemInQueueType.Available:
                plusButton.interactable = countToCraft < maxCount;
                break;
            case ItemInQueueType.Ready:
                plusButton.interactable = false;
                break;
            case ItemInQueueType.InProgress:
                // While in progress the plus button adds to the running batch, so it is capped
                // against that batch size, not the picked quantity.
                plusButton.interactable = itemInCraft.countToCraft < maxCount;
                break;

        }
    }

    public void PlusCraft()
    {
        switch (itemInCraft.type)
        {

            case ItemInQueueType.InProgress:
                // Only the recipe already in progress can be extended, and only while the batch is
                // below one stack of that item.
                if (SelectedRecipe.recipe.ItemID == itemInCraft.itemID && CanCraftItem() && itemInCraft.countToCraft < maxCount)
                {
                    countToCraft = 1;
                    onCraftEvent(this, new CraftQuestEventArgs(1, QuestType.Craft, itemInCraft.itemID));
                    CountToCraftText.text = countToCraft.ToString();
                    // Reuses the take handler, whose InProgress branch appends one unit and
                    // consumes its components.
                    OnCraftTakeButtonClick();
                    ShowItemInCraft();
                }
                break;
            default:
                if (countToCraft < maxCount)
                {
                    countToCraft++;
                }
                CountToCraftText.text = countToCraft.ToString();
                DisplayRecipe(SelectedRecipe, new EventArgs());
                ShowItemInCraft();
                break;



        }

    }

    public void MinusCraft()
    {
        if (countToCraft > 1)
        {
            countToCraft--;
        }
        CountToCraftText.text = countToCraft.ToString();
        DisplayRecipe(SelectedRecipe, new EventArgs());
        ShowItemInCraft();
    }

    public void OnCraftTakeButtonClick()
    {
        if (playerLearnedRecipes.IsLearned(SelectedRecipe.recipe.ItemID))
        {
            switch (itemInCraft.type)
            {

                case ItemInQueueType.Available:
                    // Total time scales with the quantity, e.g. a 30-second recipe times 3 gives
                    // 90 seconds.
                    itemInCraft.timeToCraft = (int)(SelectedRecipe.recipe.CraftTime * countToCraft);
                    itemInCraft.itemID = SelectedRecipe.recipe.ItemID;
                    itemInCraft.type = ItemInQueueType.InProgress;
                    itemInCraft.countToCraft = countToCraft;
                    // The quest event is raised before the components are consumed.
                    onCraftEvent(this, new CraftQuestEventArgs(itemInCraft.countToCraft, QuestType.Craft, itemInCraft.itemID));
                    EventItemInfo startEventInfo = new EventItemInfo();
                    startEventInfo.objectName = currentWorkbench.technologyType.ToString() + currentWorkbench.techLevel;
                    startEventInfo.detail1 = ItemDetail1.produced.ToString();
                    inventory.inventory.UseItemsForCraft(SelectedRecipe.recipe.Components, startEventInfo, countToCraft);
                    SelectedRecipe.DisplayRecipe();
                    inventoryDisplayer.DisplayInventory();
                    countToCraft = 1;
                    CountToCraftText.text = countToCraft.ToString();
                    DisplayRecipe(SelectedRecipe, new EventArgs());

                    break;
                case ItemInQueueType.InProgress:
                    // Adding while in progress always adds exactly one unit, resetting the picked
                    // quantity first so both the time and the components used are for a single
                    // item.
                    countToCraft = 1;
                    itemInCraft.timeToCraft += (int)(SelectedRecipe.recipe.CraftTime * countToCraft);
                    itemInCraft.itemID = SelectedRecipe.recipe.ItemID;
                    itemInCraft.type = ItemInQueueType.InProgress;
                    itemInCraft.countToCraft += countToCraft;
                    Debug.Log("Add:" + itemInCraft.countToCraft);
                    EventItemInfo addEventInfo = new EventItemInfo();
                    addEventInfo.objectName = currentWorkbench.technologyType.ToString() + currentWorkbench.techLevel;
                    addEventInfo.detail1 = ItemDetail1.produced.ToString();
                    inventory.inventory.UseItemsForCraft(SelectedRecipe.recipe.Components, addEventInfo, countToCraft);
                    SelectedRecipe.DisplayRecipe();
                    inventoryDisplayer.DisplayInventory();
                    break;
                case ItemInQueueType.Ready:
                    InventorySlot slot = new InventorySlot();
                    slot.ItemInfo = storage.Items.FirstOrDefault(i => i.Id == itemInCraft.itemID);
                    if (slot.ItemInfo != null)
                    {
                        slot.currentDurability = slot.ItemInfo.GetDurability();
                    }
                    slot.available = true;
                    EventItemInfo eventItemInfo = new EventItemInfo();
                    eventItemInfo.detail1 = ItemDetail1.produced.ToString();
                    eventItemInfo.objectName = currentWorkbench.technologyType.ToString() + currentWorkbench.techLevel;
                    slot.SlotType = Inventory.AllSlotType;
                    slot.CurrentCount = itemInCraft.countToCraft;
                    // The inventory may take only part of the batch; whatever could not fit is
                    // left in slot.CurrentCount and stays on the bench.
                    inventory.inventory.ComplexAdd(slot, eventItemInfo, false, false, true);
                    // The bench is freed only when everything was taken, otherwise the leftover
                    // count remains Ready for a later collect.
                    if (slot.CurrentCount <= 0)
                    {
                        itemInCraft.ClearItem();
                        ShowItemInCraft();
                    }
                    else
                    {
                        itemInCraft.countToCraft = slot.CurrentCount;
                    }
                    inventoryDisplayer.DisplayInventory();
                    break;

            }

        }
        else
        {
            // Learning checks player level before tech coins, so a low-level player sees the level
            // popup even when short of coins.
            if (GetPlayerLevel() < SelectedRecipe.recipe.Level)
            {
                popUpController.LowLevel(SelectedRecipe.recipe.Level);
                return;
            }
            if (GetTechCoins() < SelectedRecipe.recipe.price)
            {
                popUpController.AddTechCoin();
                return;
            }
            BaseItemInfo itemInfo = storage.Items.First(i => i.Id == SelectedRecipe.recipe.ItemID);

            EventItemInfo eventItemInfo = new EventItemInfo()
            {
                type = ItemEventType.decome.ToString(),
                itemType = ItemType.collectible.ToString(),
                itemName = "draft",
                detail1 = itemInfo.itemType.ToString(),
                objectName = itemInfo.Name,
                count = SelectedRecipe.recipe.price
            };
            Inventory.SendItemEvent(eventItemInfo);
            // Learning spends tech coins and reports the spend through the item event above before
            // unlocking the recipe.
            playerStatsSO.ChangeTechCoin(-SelectedRecipe.recipe.price);
            playerLearnedRecipes.LearnRecipe(SelectedRecipe.recipe.ItemID);
            DisplayRecipe(SelectedRecipe, new EventArgs());
        }
        ShowItemInCraft();
        SetCraftButton();
        SetSkipButton();
    }

    public void OnSkipButtonClick()
    {
        InventorySlot slot = new InventorySlot();
        slot.ItemInfo = storage.Items.FirstOrDefault(i => i.Id == itemInCraft.itemID);
        LocReporter.Gold(
                    "decome",
                    "items",
                    slot.ItemInfo.itemType.ToString(),
                    currentWorkbench.technologyType.ToString() + " - " + currentWorkbench.techLevel,
                    CalculateSkipPrice()
                    );
        // The price is computed before time is zeroed; zeroing first would make CalculateSkipPrice
        // return 0.
        playerStatsSO.ChangeGoldCoin(-CalculateSkipPrice());
        itemInCraft.timeToCraft = 0;
        itemInCraft.type = ItemInQueueType.Ready;
    }

    public void ShowPopUp()
    {
        popUpController.Craft(CalculateSkipPrice());
    }

    /// <summary>
    /// Counts whole coins, rounding up: with 60 seconds per coin, 61 seconds costs 2, 60 costs 1,
    /// and zero or negative time costs 0.
    /// </summary>
    public int CalculateSkipPrice()
    {
        int secondsLeft = itemInCraft.timeToCraft;
        int count = 0;
        while (secondsLeft > 0)
        {
            count++;
            secondsLeft -= secondsPerCoin;
        }
        return count;
    }

    public int GetTechCoins()
    {
        return playerStatsSO.playerManager.currentPlayerStats.techCoin;
    }
}
