/*
 * Drives the crafting screen: it fills a grid with recipe tiles, shows the details of the selected
 * one, and crafts or learns it when the main button is pressed. LoadRecipesTable builds the tiles
 * and wires their callbacks back into this class. A tile click arrives at DisplayRecipe, which
 * updates the detail panel and the component slots, and through SetCraftButton sets the button's
 * mode. SelectedRecipe and countToCraft are state that most of these methods read, so a recipe
 * must be selected before they run. CraftSelectedObject then either spends components to add the
 * result to the inventory, or spends tech coins to learn the recipe.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class CraftRecipesDisplayer : MonoBehaviour
{
    [SerializeField] public Transform recipesContainer;
    [SerializeField] public GameObject recipePrefab;
    [SerializeField] public GameObject NoRecipe;
    [SerializeField] public SpriteAtlasContainer atlases;
    [SerializeField] public PlayerLearnedRecipes playerLearnedRecipes;
    [SerializeField] public RecipesStorage AllRecipes;
    [SerializeField] public LocalizationDictionary localizationDictionary;
    [SerializeField] public InventorySO inventory;
    [SerializeField] public ItemsStorage storage;
    [SerializeField] public PlayerStatsSO playerStatsSO;
    [SerializeField] public CraftQueueControllerSO craftControllerSO;

    [SerializeField] public Sprite craftSprite;
    [SerializeField] public Sprite learnSprite;
    [SerializeField] public Sprite unlearnedRecipeBackground;
    [SerializeField] public Sprite learnedRecipeBackground;
    [SerializeField] public Image DispRecipeImage;
    [SerializeField] public Text DispRecipeText;
    [SerializeField] public Text DescriptionText;
    [SerializeField] public Text techCoinsText;
    [SerializeField] public Image leaernIcon;
    [SerializeField] public Text learnPriceText;
    [SerializeField] public Transform StatsContainer;
    [SerializeField] public Transform ComponentsGrid;
    [SerializeField] public ShowDescriptionOfItem showDescription;
    [SerializeField] public PlayerQuestsScriptableObject quests;
    [SerializeField] public PlotQuestsSO plot;
    [SerializeField] public RightTime rightTime;
    [SerializeField] public LocalizedUIText craftButtonText;
    [SerializeField] public ButtonPauseAnimation buttonPause;
    [SerializeField] public Button CraftButton;
    [SerializeField] public Transform levelTransform;
    [SerializeField] public Text levelText;
    [SerializeField] public PopUpController popUpController;
    [SerializeField] public Transform descriptionEye;
    
    [HideInInspector]
    public RecipeType displayList;
    /// <summary>
    /// The tile currently highlighted; its recipe drives the detail panel, the button and crafting.
    /// It stays null until LoadRecipesTable or a tile click sets it.
    /// </summary>
    private RecipeDisplayer SelectedRecipe;

    /// <summary>
    /// Fixed pool of component slots found under ComponentsGrid; DisplayComponents fills the first
    /// ones with components, then technologies, and hides the rest.
    /// </summary>
    private List<CraftComponentDisplayer> componentsDisplays;

    /// <summary>
    /// How many crafts one button press performs; UpdateCount keeps it between 1 and maxCount, and
    /// it resets to 1 when another recipe is picked.
    /// </summary>
    private int countToCraft = 1;

    /// <summary>
    /// Stat labels in child order, read as pairs: even indices hold a localized name with a colon,
    /// odd indices hold its value.
    /// </summary>
    private List<Text> StatsText;

    /// <summary>
    /// Stack size of the selected recipe's item, set in DisplayRecipe; it is the upper bound for
    /// countToCraft.
    /// </summary>
    private int maxCount;

    /// <summary>
    /// Localization keys swapped into craftButtonText depending on whether the selected recipe is
    /// learned.
    /// </summary>
    private string learnText = "_tech_learn";
    private string craftText = "_craft_but";

    /// <summary>
    /// Raised once per successful craft with a CraftQuestEventArgs carrying the crafted count,
    /// QuestType.Craft and the item ID.
    /// </summary>
    public event EventHandler onCraftEvent;

    private void Awake()
    {
        // Component slots are collected once here, so slots added to the grid later get no
        // description handler and are never filled.
        componentsDisplays = ComponentsGrid.GetComponentsInChildren<CraftComponentDisplayer>().ToList();
        for (int i = 0; i < componentsDisplays.Count; i++)
        {
            componentsDisplays[i].showDescriptionEvent += ShowComponentDescription;
        }

        StatsText = StatsContainer.GetComponentsInChildren<Text>().ToList();

        // Each craft raises onCraftEvent, which feeds the quest sequence controller and the daily
        // quests so craft quests get credit.
        onCraftEvent += quests.sequenceController.OnEventCall;
        onCraftEvent += quests.playerQuests.OnEventCall;
    }

    /// <summary>
    /// When the screen is reopened, the previous selection is kept and its tile asked to redisplay;
    /// the table is built, showing tab 0, only when nothing is selected yet.
    /// </summary>
    void OnEnable()
    {
        if (SelectedRecipe != null)
        {
            SelectedRecipe.DisplayRecipe();
        }
        else
        {
            LoadRecipesTable(0);
        }
    }

    void Start()
    {
        // Forces the stats layout to settle once the labels have been filled, so they get their
        // sizes at once.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)StatsContainer);
    }

    public int GetPlayerLevel()
    {
        return playerStatsSO.playerManager.currentPlayerStats.playerCurrentLevel;
    }

    public int GetTechCoins()
    {
        return playerStatsSO.playerManager.currentPlayerStats.techCoin;
    }

    public string GetLocalizedTextName(string str)
    {
        return localizationDictionary.GetLocalizedValueName(str, "not localized");
    }

    /// <summary>
    /// Rebuilds the tile grid. Only recipes that need no technologies and are not technologies
    /// themselves are listed, sorted by Level.
    /// </summary>
    public void LoadRecipesTable(int id)
    {
        var type = (RecipeType) id;
        
        // Old tiles go first; both storages are then reloaded so the item lookups below see
        // current data.
        CearTable();

        storage.LoadData();
        AllRecipes.LoadData();

        List<CraftRecipe> recipes = AllRecipes.Recipes.Where(someRecipe =>
                someRecipe.TechnologiesIDs.Count == 0 && !(someRecipe.recipeType == RecipeType.Technology))
            .OrderBy(rec => rec.Level).ToList();

        // Grid size is at least 15 and rounded up to a multiple of 5 so rows are full: 17 recipes
        // give 20 cells, 3 of them NoRecipe placeholders, and 8 recipes give 15 cells.
        int count = recipes.Count < 15 ? 15 : recipes.Count;

        for (; count % 5 != 0; count++) ;
        
        for (int i = 0; i < count; i++)
        {
            if (i < recipes.Count)
            {
                RecipeDisplayer RecipeDisplayer = Object.Instantiate(recipePrefab, recipesContainer).GetComponent<RecipeDisplayer>();

                // Tiles call back into this class for selection, player level, localized names and
                // their background sprite.
                RecipeDisplayer.clickEvent+=DisplayRecipe;
                RecipeDisplayer.getPlayerLevel += GetPlayerLevel;
                RecipeDisplayer.getLocalizedText += GetLocalizedTextName;
                RecipeDisplayer.getBackground += GetRecipeBackground;
                
                RecipeDisplayer.SetRecipe(recipes[i]);
                RecipeDisplayer.OnEnable();
                
                if (RecipeDisplayer.recipe.recipeType == RecipeType.Technology)
                {
                    RecipeDisplayer.MainImage.sprite = atlases.GetTechnologySpriteById(RecipeDisplayer.recipe.ItemID);
                }
                else
                {
                    // Item sprites are found by the item's Name in ItemsStorage; First throws if
                    // the recipe's ItemID matches no item.
                    RecipeDisplayer.MainImage.sprite = atlases.GetSpriteByName(
                        storage.Items.First(someItem => someItem.Id == RecipeDisplayer.recipe.ItemID).Name);
                }

                // The first, lowest-level recipe becomes the selection so the detail panel is
                // filled after a rebuild.
                if (i == 0)
                {
                    SelectedRecipe = RecipeDisplayer;
                    SelectedRecipe.DisplayRecipe();
                    SelectedRecipe.HighlightObject();
                }
            }
            else
            {
                Object.Instantiate(NoRecipe, recipesContainer);
            }
        }

        // The button mode must follow the new selection, so it is set after the loop.
        SetCraftButton();
    }
    
    /// <summary>
    /// Destroy only takes effect at the end of the frame, so childCount stays fixed during this
    /// loop and every index still names a live child.
    /// </summary>
    public void CearTable()
    {
        for (int i = 0; i < recipesContainer.childCount; i++)
        {
            Destroy(recipesContainer.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Handles a tile click, with the tile as sender. A new selection moves the highlight and
    /// resets countToCraft; the same tile again only refreshes the panel, which CraftSelectedObject
    /// uses to redraw after learning.
    /// </summary>
    public void DisplayRecipe(object sender, EventArgs args)
    {
        RecipeDisplayer recipeDisp = sender as RecipeDisplayer;

        if (SelectedRecipe != recipeDisp)
        {
            if (SelectedRecipe != null)
            {
                SelectedRecipe.DehighlightObject();
            }

            SelectedRecipe = recipeDisp;
            SelectedRecipe.HighlightObject();
            countToCraft = 1;
        }

        // The count buttons cap countToCraft at the item's stack size; the count resets only when
        // the selection changes.
        maxCount = storage.Items.FirstOrDefault(i => i.Id == SelectedRecipe.recipe.ItemID).MaxInStack;
        
        // The panel image reuses the tile's sprite, so it shows whatever LoadRecipesTable
        // assigned.
        DispRecipeImage.sprite = recipeDisp.MainImage.sprite;

        // Items take name, description and stats from ItemsStorage; technology recipes use the
        // recipe's own Name and leave every stat label blank.
        if (recipeDisp.recipe.recipeType != RecipeType.Technology)
        {
            BaseItemInfo item = storage.Items.First(someItem => someItem.Id == recipeDisp.recipe.ItemID);
            DispRecipeText.text = localizationDictionary.GetLocalizedValueName(item.Name, "not localized");
            DescriptionText.text = localizationDictionary.GetLocalizedValueDescription(item.Name, "not localized");
            ShowItemStats(item);
        }
        else
        {
            DispRecipeText.text = localizationDictionary.GetLocalizedValueName(recipeDisp.recipe.Name, "not localized");
            DescriptionText.text = localizationDictionary.GetLocalizedValueDescription(recipeDisp.recipe.Name, "not localized");

            for (int i = 0; i < StatsText.Count; i++)
            {
                StatsText[i].text = string.Empty;
            }
        }
        
        // Text lengths may have changed, so the stats layout is rebuilt now rather than on the
        // next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform) StatsContainer);

        techCoinsText.text= playerStatsSO.playerManager.currentPlayerStats.techCoin.ToString();
        
        SetCraftButton();
        
        // One flag per required technology, in TechnologiesIDs order, true when that technology is
        // built; DisplayComponents reads it by the same index.
        List<bool> techs = new List<bool>();
        
        for (int i = 0; i < SelectedRecipe.recipe.TechnologiesIDs.Count; i++)
        {
            techs.Add(playerStatsSO.IsBuild(SelectedRecipe.recipe.TechnologiesIDs[i]));
        }
        
        DisplayComponents(recipeDisp, techs);
        
        //levels
        SetLevelText(recipeDisp.recipe.Level);
    }

    /// <summary>
    /// Shows the required-level badge only when the recipe is above the player's level: recipe
    /// level 5 with player level 3 shows "5", while level 3 or below hides it.
    /// </summary>
    public void SetLevelText(int recipeLevel)
    {
        if (recipeLevel > GetPlayerLevel())
        {
            levelTransform.gameObject.SetActive(true);
            levelText.text = recipeLevel.ToString();
        }
        else
        {
            if (levelTransform != null)
            {
                levelTransform.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Ammo and resources show a single pair, the localized in-stack label and the recipe's
    /// InStack. That path casts the recipe to StackableRecipe, which throws for any other recipe
    /// type, and it needs at least two labels.
    /// </summary>
    public void ShowItemStats(BaseItemInfo item)
    {
        if (item.InventorySlotType == InventorySlotType.Ammo || item.InventorySlotType == InventorySlotType.Resource)
        {
            for (int i = 0; i < StatsText.Count; i++)
            {
                StatsText[i].text = string.Empty;
            }

            StatsText[0].text =
                localizationDictionary.GetLocalizedValueName("_craft_in_stack", "not localized") + ":";

            StatsText[1].text = ((StackableRecipe) SelectedRecipe.recipe).InStack.ToString();
        }
        else
        {
            // Other items supply alternating name and value strings: names are localized and get a
            // colon, and values are shown as given. Spare labels are cleared, and stats past the
            // label count are dropped.
            string[] stats = item.GetStats();
            for (int i = 0; i < StatsText.Count; i++)
            {
                if (i < stats.Length)
                {
                    if (i % 2 == 0)
                    {
                        StatsText[i].text = localizationDictionary.GetLocalizedValueName(stats[i], "not localized") + ":";
                    }
                    else
                    {
                        StatsText[i].text = stats[i];
                    }
                }
                else
                {
                    StatsText[i].text = String.Empty;
                }
            }
        }
    }
    
    /// <summary>
    /// Fills the slots in order: recipe components, then required technologies, then hidden slots.
    /// With 2 components, 1 technology and 6 slots, slots 0-1 show components, slot 2 the
    /// technology and 3-5 are hidden. Inventory counts come from SelectedRecipe while the layout
    /// uses recipeDisp, so both must be the same recipe.
    /// </summary>
    public void DisplayComponents(RecipeDisplayer recipeDisp, List<bool> Technologies)
    {
        // Counts line up by index with recipe.Components.
        List<int> CountsArray = inventory.inventory.GetItemsCount(SelectedRecipe.recipe.Components);

        for (int i = 0; i < componentsDisplays.Count; i++)
        {
            if (i < recipeDisp.recipe.Components.Count)
            {
                componentsDisplays[i].Activate();
                // The needed amount scales with countToCraft: a component needing 3 shows 12 when
                // 4 crafts are chosen.
                componentsDisplays[i].SetItem(atlases.GetItemSpriteById(recipeDisp.recipe.Components[i].id),
                    CountsArray[i],
                    recipeDisp.recipe.Components[i].neededCount * countToCraft);
            }
            else if ((i - recipeDisp.recipe.Components.Count) < recipeDisp.recipe.TechnologiesIDs.Count)
            {
                componentsDisplays[i].Activate();
                // A technology shows as 1 of 1 when built and 0 of 1 otherwise.
                componentsDisplays[i].SetItem(
                    atlases.GetTechnologySpriteById(recipeDisp.recipe.TechnologiesIDs[i - recipeDisp.recipe.Components.Count]),
                    Technologies[i - recipeDisp.recipe.Components.Count] ? 1 : 0, 1);
            }
            else
            {
                componentsDisplays[i].Deactivate();
            }
        }
    }
    
    /// <summary>
    /// A learned recipe gets a craft button that is enabled only when every component covers
    /// neededCount times countToCraft, all required technologies are built (true when there are
    /// none) and the player reaches the recipe level. An unlearned recipe gets an always clickable
    /// learn button with its price, and CraftSelectedObject makes the level and coin checks.
    /// </summary>
    public void SetCraftButton()
    {
        if (playerLearnedRecipes.IsLearned(SelectedRecipe.recipe.ItemID))
        {
            List<int> CountsArray = inventory.inventory.GetItemsCount(SelectedRecipe.recipe.Components);

            bool enoughComponents = true;

            for (int i = 0; i < CountsArray.Count; i++)
            {
                if (CountsArray[i] < (SelectedRecipe.recipe.Components[i].neededCount * countToCraft))
                {
                    enoughComponents = false;
                    break;
                }
            }

            List<bool> techs = new List<bool>();

            for (int i = 0; i < SelectedRecipe.recipe.TechnologiesIDs.Count; i++)
            {
                techs.Add(playerStatsSO.IsBuild(SelectedRecipe.recipe.TechnologiesIDs[i]));
            }

            CraftButton.interactable = enoughComponents && techs.All(b => b == true) && GetPlayerLevel() >= SelectedRecipe.recipe.Level;
            craftButtonText.key = craftText;
            craftButtonText.Localize();

            CraftButton.image.sprite = craftSprite;

            leaernIcon.gameObject.SetActive(false);
            learnPriceText.gameObject.SetActive(false);
        }
        else
        {
            CraftButton.interactable = true;
            craftButtonText.key = learnText;
            craftButtonText.Localize();
            CraftButton.image.sprite = learnSprite;

            leaernIcon.gameObject.SetActive(true);
            learnPriceText.gameObject.SetActive(true);
            // The price is taken from the first non-technology recipe sharing the selected ItemID.
            learnPriceText.text = AllRecipes.Recipes.FirstOrDefault(r=>r.ItemID == SelectedRecipe.recipe.ItemID && !(r.recipeType == RecipeType.Technology)).price.ToString();
        }
    }
    
    /// <summary>
    /// One button either crafts a learned recipe or learns an unlearned one, matching the mode
    /// SetCraftButton showed.
    /// </summary>
    public void CraftSelectedObject()
    {
        if (playerLearnedRecipes.IsLearned(SelectedRecipe.recipe.ItemID))
        {
            if (SelectedRecipe == null)
            {
                return;
            }

            // Checks for free space before anything is spent, so components are never used up
            // without somewhere to put the result: a stackable craft gives InStack units a count.
            if (!inventory.inventory.CanFillStack(SelectedRecipe.recipe.ItemID, countToCraft * ((SelectedRecipe.recipe as StackableRecipe)?.InStack ?? 1)))
            {
                popUpController.Inventory_OnNoSpace();
                return;
            }

            // Components are removed before the result is built; the removal is logged as produced
            // by the character.
            buttonPause.OnButtonClick();

            EventItemInfo eventToRemove = new EventItemInfo();
            eventToRemove.objectName = "character";
            eventToRemove.detail1 = ItemDetail1.produced.ToString();
            inventory.inventory.UseItemsForCraft(SelectedRecipe.recipe.Components, eventToRemove, countToCraft);

            SelectedRecipe.DisplayRecipe();

            InventorySlot slot = new InventorySlot();

            int craftMaxCount = 1;

            // The exact-type check means only StackableRecipe itself yields countToCraft times
            // InStack units, so 3 crafts of a 10-unit recipe give 30; every other recipe yields
            // one unit.
            if (SelectedRecipe.recipe.GetType() == typeof(StackableRecipe))
            {
                craftMaxCount = ((StackableRecipe) SelectedRecipe.recipe).InStack;
                slot.CurrentCount = countToCraft * ((StackableRecipe) SelectedRecipe.recipe).InStack;
            }
            else
            {
                slot.CurrentCount = 1;
            }

            slot.ItemInfo = storage.Items.FirstOrDefault(CraftedItem => CraftedItem.Id == SelectedRecipe.recipe.ItemID);

            // Armor (any bit shared with the Inventory.Armor mask) and weapons start at full
            // durability from their EquipmentItemInfo; other items get 1.
            if (((slot.ItemInfo.InventorySlotType & Inventory.Armor) != 0) ||
                slot.ItemInfo.InventorySlotType == InventorySlotType.Weapon)
            {
                slot.currentDurability = ((EquipmentItemInfo) slot.ItemInfo).maxDurability;
            }
            else
            {
                slot.currentDurability = 1;
            }

            // Quests are credited before the item is added to the inventory.
            onCraftEvent?.Invoke(this, new CraftQuestEventArgs(slot.CurrentCount, QuestType.Craft, slot.ItemID));

            slot.available = true;
            slot.SlotType = Inventory.AllSlotType;
            EventItemInfo eventToAdd = new EventItemInfo();
            eventToAdd.detail1 = ItemDetail1.produced.ToString();
            eventToAdd.objectName = "character";

            inventory.inventory.ComplexAdd(slot, eventToAdd, true, true, true);
        }
        else
        {
            // Learning needs the recipe level first and then enough tech coins; each failure shows
            // its own pop-up and changes nothing.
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

            BaseItemInfo item = storage.Items.First(CraftedItem => CraftedItem.Id == SelectedRecipe.recipe.ItemID);
            
            // Logs the coin spend as an item event before the coins are deducted.
            EventItemInfo eventToRemove = new EventItemInfo()
            {
                type = ItemEventType.decome.ToString(),
                itemType = ItemType.collectible.ToString(),
                itemName = "draft",
                detail1 = item.itemType.ToString(),
                objectName = item.Name,
                count = SelectedRecipe.recipe.price
            };
            Inventory.SendItemEvent(eventToRemove);
            
            playerStatsSO.ChangeTechCoin(-SelectedRecipe.recipe.price);
            playerLearnedRecipes.LearnRecipe(SelectedRecipe.recipe.ItemID);
            
            // Redrawing the panel switches the button to craft mode, and the tile's OnEnable runs
            // again so the tile refreshes too.
            DisplayRecipe(SelectedRecipe,new EventArgs());
            SelectedRecipe.OnEnable();
        }
    }

    /// <summary>
    /// Steps countToCraft by one within 1 to maxCount: at maxCount 5 a further increase keeps 5,
    /// and at 1 a decrease keeps 1. It then asks the selected tile to redisplay.
    /// </summary>
    public void UpdateCount(bool Positive)
    {
        if (SelectedRecipe == null)
        {
            return;
        }
        
        if (Positive)
        {
            if (countToCraft < maxCount)
            {
                countToCraft += 1;
            }
        }
        else
        {
            if (countToCraft > 1)
            {
                countToCraft -= 1;
            }
        }

        SelectedRecipe.DisplayRecipe();
    }

    /// <summary>
    /// Maps a slot index the same way DisplayComponents lays slots out: indices below
    /// Components.Count are items, the next ones are technologies. An index past the recipe, or an
    /// inactive event, hides the popup.
    /// </summary>
    public void ShowComponentDescription(object sender, EventArgs args)
    {
        int index = (( ComponentDescriptionEventArgs)args).index;
            
        CraftComponentDisplayer component = sender as CraftComponentDisplayer;
        CraftRecipe recipe = SelectedRecipe.recipe;

        int recipeSize = recipe.TechnologiesIDs.Count + recipe.Components.Count;
            
        if (index >= recipeSize || !(( ComponentDescriptionEventArgs)args).active)
        {
            showDescription.HideDescription();
            return;
        }
        
        if (index < recipe.Components.Count)
        {
            showDescription.ShowItemDescription(recipe.Components[index].id, component.transform.position);
        }
        else
        {
            showDescription.ShowTechnologyDescription(recipe.TechnologiesIDs[index - recipe.Components.Count], component.transform.position);
        }
    }

    /// <summary>
    /// Press-and-hold handler that shows the selected item's description at descriptionEye while
    /// held and hides it on release.
    /// </summary>
    public void ShowCurrentItemDescriptions(bool buttonDown)
    {
        if (buttonDown)
        {
            showDescription.ShowItemDescription(SelectedRecipe.recipe.ItemID, descriptionEye.position);
        }
        else
        {
            showDescription.HideDescription();
        }
    }

    /// <summary>
    /// Returns learnedRecipeBackground when the recipe is learned, the player's level is below
    /// recipeLevel or tech coins are below price; unlearnedRecipeBackground is returned only for an
    /// unlearned recipe the player can currently learn.
    /// </summary>
    public Sprite GetRecipeBackground(int id, int price, int recipeLevel)
    {
        if (playerLearnedRecipes.IsLearned(id) || GetPlayerLevel()<recipeLevel || playerStatsSO.playerManager.currentPlayerStats.techCoin<price)
        {
            return learnedRecipeBackground;
        }

        return  unlearnedRecipeBackground;
    }
}
