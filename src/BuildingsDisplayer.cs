/*
 * Drives the ship build-mode panel. It lists the available technologies as selectable building
 * buttons, shows a ghost of the selected one on whichever empty ship cell is picked, and switches
 * to an upgrade window when a kept building with a matching recipe is picked. Cell picks arrive
 * through shipStuff.NewManagerSet into CheckChangeWindow. That method tracks the current cell and
 * two flags, buildExist and replaceMode, and these three values decide which window shows and
 * which buttons respond. Upgrading spends inventory items, while an unlearned recipe must first be
 * learned with tech coins.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class BuildingsDisplayer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public SpriteAtlasContainer sprites;
    public LocalizationDictionary localization;

    public PlayerShipStuffStorage shipStuff;
    /// <summary>
    /// Set true while the pointer is over this panel, and reset to false on Awake, enable and
    /// disable.
    /// </summary>
    public BoolSO isMouseOver;
    public RecipesStorage recipesStorage;
    public TechnologiesTree technologiesTree;
    public InventorySO inventory;
    public PlayerLearnedRecipes learnedRecipes;
    public ItemsStorage storage;
    public Vector3SO buildingPosition;
    public GameEvent buildEvent;
    public PopUpController popUpController;
    public BuildingDisplayer buildingDisplayerPrefab;

    public ShowDescriptionOfItem description;

    public Transform buildingsContainer;
    public Transform buildingWindow;
    public Transform upgradeWindow;
    public Transform maxLevelWondow;

    public Transform componentsContainer;

    public Image recipeImage;
    public Image lockImage;
    public Text recipeName;
    public Text recipeDescription;
    public Button upgradeButton;
    public Image techLearnImage;
    public Text techCountText;
    public LocalizedUIText buttonText;
    public Sprite upgradeSprite;
    public Sprite learnSprite;

    public Button confirmButton;
    public Button replaceButton;
    public Button deleteButton;
    public Button rotateButton;

    /// <summary>
    /// Set to the first created button in InitBuildings. Its technology is what PreviewBuild places
    /// as a ghost and what Confirm checks the player level against.
    /// </summary>
    [HideInInspector]
    public BuildingDisplayer selectedBuilding;

    Dragger dragger;

    private List<CraftComponentDisplayer> components;
    /// <summary>
    /// Recipe last drawn by ShowRecipe. Upgrade, SetCraftButton, CanCraftItem, SentBuildEvent and
    /// ShowComponentDescription all read it, so ShowRecipe has to run before any of them.
    /// </summary>
    CraftRecipe lastRecipe;

    /// <summary>
    /// Most recently picked cell, or null before the first pick after SetBuildingModeDefaults.
    /// </summary>
    ShipCellManager currentCell;
    /// <summary>
    /// During a move, the cell the building currently sits on; replacingCellStart is the cell it
    /// was taken from.
    /// </summary>
    ShipCellManager replacingCellCurrent;
    ShipCellManager replacingCellStart;
    ShipCell replacingShipCell;
    int replaceIdnex;
    int techID;

    /// <summary>
    /// True when the current cell holds a building that stays, whether it already existed or was
    /// confirmed. False while the cell is empty or shows an unconfirmed ghost.
    /// </summary>
    bool buildExist = false;
    bool replaceMode = false;

    /// <summary>
    /// Localization keys that SetCraftButton puts on the upgrade button label.
    /// </summary>
    string learnText = "_tech_learn";
    string upgradeText = "_upgrade_but";

    /// <summary>
    /// Subscribed in Awake and raised directly by SentBuildEvent, so SentBuildEvent depends on that
    /// subscription.
    /// </summary>
    private event System.EventHandler buildUpgradeEvent;
    private void Awake()
    {
        // The handler belongs to the PlotSequenceController on the same GameObject as the
        // inventory.
        buildUpgradeEvent += inventory.inventory.GetComponent<PlotSequenceController>().OnEventCall;

        replacingShipCell = new ShipCell();
        dragger = Camera.main.GetComponent<Dragger>();
        // Displayer i here is slot i in ShowRecipe, but ShowComponentDescription identifies a slot
        // by sibling index, and the two agree only when each displayer is a direct child in slot
        // order.
        components = componentsContainer.GetComponentsInChildren<CraftComponentDisplayer>().ToList();
        for (int i = 0; i < components.Count; i++)
        {
            components[i].showDescriptionEvent += ShowComponentDescription;
        }

        // Removes any children already in the container before the buttons are created.
        Clear();
        InitBuildings();

        shipStuff.buildingsDisplayer = this;
        isMouseOver.value = false;
    }
    /// <summary>
    /// Resetting the defaults before SetButtonsInteraction leaves currentCell null, so every action
    /// button starts disabled.
    /// </summary>
    public void OnEnable()
    {
        shipStuff.ActivateMesh();
        CameraBuildModeOn();
        ShowBuildingsTable();
        shipStuff.NewManagerSet += CheckChangeWindow;
        isMouseOver.value = false;
        SetBuildingModeDefaults();
        SetButtonsInteraction();
    }
    public void OnDisable()
    {
        // DeclineReplaceChanges runs before the next OnEnable resets state, so it still sees the
        // last pick and flags.
        shipStuff.DeactivateAllMeshes();
        CameraBuildModeOff();
        shipStuff.NewManagerSet -= CheckChangeWindow;
        DeclineReplaceChanges();
        isMouseOver.value = false;
    }
    public void DeclineReplaceChanges()
    {
        // An existing building is kept as is. A placed building with nothing confirmed, or a move
        // that was not confirmed, is undone below.
        if (currentCell == null || (buildExist && !replaceMode))
        {
            return;
        }

        // Replace mode moves the building from the cell it was last dropped on back to the cell it
        // was taken from.
        if(replaceMode)
        {
            shipStuff.Replace(replacingCellCurrent, replacingCellStart);
            return;
        }

        if(!buildExist)
        {
            Debug.Log($"Deleting: {currentCell.currentCellFloor} {currentCell.currentCellIndex}");
            shipStuff.Delete(currentCell.currentCellFloor, currentCell.currentCellIndex);
        }
        

    }
    public void BackReplacingBuilding()
    {
    }
    /// <summary>
    /// Leaves no picked cell and both flags false, which SetButtonsInteraction turns into all
    /// buttons disabled.
    /// </summary>
    public void SetBuildingModeDefaults()
    {
        currentCell = null;
        replacingCellCurrent = null;
        replaceMode = false;
        buildExist = false;
        replaceIdnex = -1;
    }
    /// <summary>
    /// Handles a cell pick, where sender is the picked ShipCellManager. In replace mode, picking an
    /// occupied cell only selects it, while picking an empty cell moves the building there.
    /// Otherwise the previous unconfirmed ghost is deleted first. For example, pick empty A and a
    /// ghost appears at A; pick empty B and the ghost at A is deleted and one appears at B.
    /// </summary>
    public void CheckChangeWindow(object sender, System.EventArgs args)
    {
        if(replaceMode)
        {

            currentCell = sender as ShipCellManager;
            // An occupied target sets buildExist, which disables every button in replace mode, so
            // the move can't be confirmed onto a taken cell.
            if (currentCell.shipCell.cellType != ShipCellType.Empty)
            {
                buildExist = true;
            }
            else
            {
                buildExist = false;
                // Moves the building from its last position to this empty cell.
                // replacingCellCurrent then follows it, so the next pick moves it again.
                shipStuff.Replace(replacingCellCurrent, currentCell);
                replacingCellCurrent = currentCell;
            }
            SetButtonsInteraction();
            CheckWindow();
        }
        else
        { 
            if(currentCell != null)
            {
                if(!buildExist)
                {
                    shipStuff.Delete(currentCell.currentCellFloor, currentCell.currentCellIndex);
                }
            }

            currentCell = sender as ShipCellManager;
            Debug.Log(currentCell.shipCell.cellType);
            if (currentCell.shipCell.cellType != ShipCellType.Empty)
            {
                buildExist = true;
            }
            else
            {
                // This must be false before PreviewBuild, because PreviewBuild returns early while
                // buildExist is true.
                buildExist = false;
                PreviewBuild();
            }
            SetButtonsInteraction();
            CheckWindow();
        }
    }

    /// <summary>
    /// Slot indices cover item components first, then technologies. With 2 components and 1
    /// technology, indices 0–1 show items, index 2 shows TechnologiesIDs[0], and 3 or above hides
    /// the description, as does any release event.
    /// </summary>
    public void ShowComponentDescription(object sender, System.EventArgs args)
    {
        ComponentDescriptionEventArgs descriptionArgs = (args as ComponentDescriptionEventArgs);
        int index = descriptionArgs.index;
        CraftComponentDisplayer componentDisplayer = sender as CraftComponentDisplayer;
        var recipe = lastRecipe;
        int componentsCount = recipe.TechnologiesIDs.Count + recipe.Components.Count;

        if (index >= componentsCount || !descriptionArgs.active)
        {
            description.HideDescription();
            return;
        }

        if (index < recipe.Components.Count)
        {
            description.ShowItemDescription(recipe.Components[index].id, componentDisplayer.transform.position);
        }
        else
        {
            description.ShowTechnologyDescription(recipe.TechnologiesIDs[index - recipe.Components.Count], componentDisplayer.transform.position);
        }
    }

    /// <summary>
    /// Creates one button per available technology and wires its click and lookup callbacks. The
    /// player level is copied at creation and is not refreshed later.
    /// </summary>
    private void InitBuildings()
    {
        var technologies = shipStuff.ShowAvailableTech();

        for (int i = 0; i < technologies.Count; i++)
        {
            BuildingDisplayer displayer = Instantiate(buildingDisplayerPrefab, buildingsContainer);
            displayer.technology = technologies[i];
            displayer.clickEvent += Select;

            displayer.getName += GetName;
            displayer.getDescription += GetDescription;
            displayer.getItemSprite += GetItemSprite;
            displayer.getTechSprite += GetTechSprite;

            displayer.playerLevel = GetPlayerLevel();

            if (i == 0)
            {
                selectedBuilding = displayer;
                selectedBuilding.Highlight();
            }
        }
    }
    /// <summary>
    /// Destroy only takes effect at the end of the frame, so childCount stays the same during the
    /// loop and every index is visited.
    /// </summary>
    private void Clear()
    {
        for (int i = 0; i < buildingsContainer.childCount; i++)
        {
            Destroy(buildingsContainer.GetChild(i).gameObject);
        }
    }
    public string GetName(string str)
    {
        return localization.GetLocalizedValueName(str, "not localized");
    }
    public string GetDescription(string str)
    {
        return localization.GetLocalizedValueDescription(str, "not localized");
    }
    public Sprite GetItemSprite(int id)
    {
        return sprites.GetItemSpriteById(id);
    }
    public Sprite GetTechSprite(int id)
    {
        return sprites.GetTechnologySpriteById(id);
    }
    /// <summary>
    /// When the current cell is empty and unconfirmed, PreviewBuild places a ghost of the newly
    /// selected technology on it.
    /// </summary>
    public void Select(object sender, System.EventArgs args)
    {
        selectedBuilding.Dehighlight();
        selectedBuilding = sender as BuildingDisplayer;
        selectedBuilding.Highlight();
        PreviewBuild();
    }

    /// <summary>
    /// The Dragger moves the camera in build mode, so the follower is switched off to keep the two
    /// from both moving it.
    /// </summary>
    public void CameraBuildModeOn()
    {
        dragger.enabled = true;
        dragger.cameraFollower.enabled = false;

    }
    public void CameraBuildModeOff()
    {
        if (dragger == null)
        {
            return;
        }

        dragger.enabled = false;
        dragger.cameraFollower.enabled = true;


    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        isMouseOver.value = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isMouseOver.value = false;
    }

    /// <summary>
    /// Changing floors always falls back to the building table.
    /// </summary>
    public void UpFloor()
    {
        shipStuff.UpFloor();
        ShowBuildingsTable();
    }
    public void DownFloor()
    {
        shipStuff.DownFloor();
        ShowBuildingsTable();

    }

    /// <summary>
    /// Finds the technology that matches the current cell's type and level. A Technology recipe
    /// listing that technology shows it as upgradable, with components and the upgrade button.
    /// Failing that, a recipe with the technology's name shows it with the max-level window
    /// instead. Returns false when no technology or recipe matches.
    /// </summary>
    public bool FindRecipe()
    {
        var tech = technologiesTree.technologies.FirstOrDefault(t => t.technologyType == currentCell.shipCell.technologyType && t.level == currentCell.shipCell.techLevel);
        if (tech != null)
        {
            var recipe = recipesStorage.Recipes.FirstOrDefault(r => r.TechnologiesIDs.Contains(tech.id) && r.recipeType == RecipeType.Technology);
            if (recipe != null)
            {
                ShowRecipe(recipe);
                maxLevelWondow.gameObject.SetActive(false);
                componentsContainer.gameObject.SetActive(true);
                upgradeButton.gameObject.SetActive(true);
                return true;

            }
            else
            {
                recipe = recipesStorage.Recipes.FirstOrDefault(r => r.Name == tech.name);
                if (recipe != null)
                {
                    ShowRecipe(recipe);
                    maxLevelWondow.gameObject.SetActive(true);
                    componentsContainer.gameObject.SetActive(false);
                    upgradeButton.gameObject.SetActive(false);
                    return true;
                }
            }
        }
        return false;
    }
    public void ShowRecipe(CraftRecipe recipe)
    {
        lastRecipe = recipe;
        recipeImage.sprite = sprites.GetSpriteByName(recipe.Name);
        recipeName.text = localization.GetLocalizedValueName(recipe.Name, "not localized");
        recipeDescription.text = localization.GetLocalizedValueDescription(recipe.Name, "not localized");

        // The counts line up with recipe.Components by index. Slots beyond the component count are
        // deactivated, and components beyond the slot count are not shown.
        List<int> counts = inventory.inventory.GetItemsCount(recipe.Components);
        for (int i = 0; i < components.Count; i++)
        {
            if (i < recipe.Components.Count)
            {
                components[i].Activate();
                components[i].SetItem(sprites.GetItemSpriteById(recipe.Components[i].id), counts[i], recipe.Components[i].neededCount);
            }
            else
            {
                components[i].Deactivate();
            }
        }
        // The lock shows the required level while the player is below it, for example level 4
        // against a recipe level of 6.
        if (GetPlayerLevel() < lastRecipe.Level)
        {
            lockImage.gameObject.SetActive(true);
            lockImage.GetComponentInChildren<Text>().text = lastRecipe.Level.ToString();

        }
        else
        {
            lockImage.gameObject.SetActive(false);

        }
        SetCraftButton();

    }
    public void ShowBuildingsTable()
    {
        buildingWindow.gameObject.SetActive(true);
        upgradeWindow.gameObject.SetActive(false);
    }
    public void ShowUpgradeWindow()
    {
        buildingWindow.gameObject.SetActive(false);
        upgradeWindow.gameObject.SetActive(true);
    }
    /// <summary>
    /// Only a kept Item building can open the upgrade window. Trash and Disable cells leave
    /// whichever window is currently shown.
    /// </summary>
    public void CheckWindow()
    {
        if (buildExist)
        {
            switch (currentCell.shipCell.cellType)
            {
                case ShipCellType.Empty:
                    ShowBuildingsTable();
                    break;
                case ShipCellType.Item:
                    if (FindRecipe())
                    {
                        ShowUpgradeWindow();
                    }
                    else
                    {
                        ShowBuildingsTable();
                    }
                    break;
                case ShipCellType.Ghost:
                    ShowBuildingsTable();
                    break;
                case ShipCellType.Trash:
                    break;
                case ShipCellType.Disable:
                    break;
                default:
                    break;
            }
        }
        else
        {
            ShowBuildingsTable();
        }
    }
    /// <summary>
    /// A learned recipe is spent on an upgrade. An unlearned one is first checked against player
    /// level, then tech coins, each showing a pop-up and stopping on failure; for example, a price
    /// of 3 with 2 coins spends nothing. Otherwise the price is deducted and the recipe is learned.
    /// </summary>
    public void Upgrade()
    {
        if (learnedRecipes.IsLearned(lastRecipe.ItemID))
        {
            EventItemInfo info = new EventItemInfo();

            info.objectName = lastRecipe.Name;
            info.detail1 = ItemDetail1.produced.ToString();
            info.detail2 = ItemDetail2.upgrade.ToString();
            info.objectName = lastRecipe.Name;
            // Runs before the items are spent and the building is upgraded, because CheckWindow
            // then calls FindRecipe, which replaces lastRecipe with the next level's recipe.
            SentBuildEvent();

            inventory.inventory.UseItemsForCraft(lastRecipe.Components, info, 1);
            shipStuff.UpgradeBuilding(currentCell.currentCellFloor, currentCell.currentCellIndex);
            CheckWindow();
            PlayParticle();
            
        }
        else
        {
            if (GetPlayerLevel() < lastRecipe.Level)
            {
                popUpController.LowLevel(lastRecipe.Level);
                return;
            }

            if (GetTechCount() < lastRecipe.price)
            {
                popUpController.AddTechCoin();
                return;
            }
            var itemInfo = new EventItemInfo();
            itemInfo.type = ItemEventType.decome.ToString();
            itemInfo.itemType = ItemType.collectible.ToString();
            itemInfo.itemName = "draft";
            itemInfo.detail1 = ItemDetail1.buildings.ToString();
            itemInfo.objectName = lastRecipe.Name;
            itemInfo.count = lastRecipe.price;
            Inventory.SendItemEvent(itemInfo);
            // The negative amount deducts the recipe price from the player's tech coins.
            inventory.inventory.GetComponent<PlayerManager>().ChangeTechCoin(-lastRecipe.price, false);

            learnedRecipes.LearnRecipe(lastRecipe.ItemID);
            // Redraws the recipe so SetCraftButton switches the button to its upgrade state.
            ShowRecipe(lastRecipe);
        }
    }
    /// <summary>
    /// Takes the technology of lastRecipe's first tech id and raises a Build quest with count 1 for
    /// the same type one level up. For example, a type X level 2 technology yields the id of type X
    /// level 3.
    /// </summary>
    public void SentBuildEvent()
    {
        var lastTech = technologiesTree.technologies.FirstOrDefault(t => t.id == lastRecipe.TechnologiesIDs[0]);
        int id = technologiesTree.technologies.FirstOrDefault(t => t.technologyType == lastTech.technologyType && t.level == lastTech.level + 1).id;
        buildUpgradeEvent(this, new TechQuestEventArgs(1, QuestType.Build, id));
    }

    /// <summary>
    /// A learned recipe responds only when CanCraftItem passes. The learn state always responds,
    /// because Upgrade itself checks level and coins and shows pop-ups.
    /// </summary>
    public void SetCraftButton()
    {
        if (learnedRecipes.IsLearned(lastRecipe.ItemID))
        {
            buttonText.key = upgradeText;
            buttonText.Localize();
            techLearnImage.gameObject.SetActive(false);
            techCountText.gameObject.SetActive(false);
            upgradeButton.image.sprite = upgradeSprite;
            upgradeButton.interactable = CanCraftItem();
        }
        else
        {
            buttonText.key = learnText;
            buttonText.Localize();
            techLearnImage.gameObject.SetActive(true);
            techCountText.gameObject.SetActive(true);
            upgradeButton.image.sprite = learnSprite;
            techCountText.text = lastRecipe.price.ToString();
            upgradeButton.interactable = true;
        }
    }
    /// <summary>
    /// Fails on the first short component, for example 4 held against 5 needed, or when the player
    /// level is below the recipe level.
    /// </summary>
    public bool CanCraftItem()
    {
        List<int> counts = inventory.inventory.GetItemsCount(lastRecipe.Components);

        bool CraftAvailable = true;
        for (int i = 0; i < counts.Count; i++)
        {
            if (counts[i] < lastRecipe.Components[i].neededCount)
            {
                CraftAvailable = false;
                break;
            }
        }
        return CraftAvailable && !(GetPlayerLevel() < lastRecipe.Level);
    }
    public int GetPlayerLevel()
    {
        return inventory.inventory.GetComponent<PlayerManager>().currentPlayerStats.playerCurrentLevel;
    }
    public int GetTechCount()
    {
        return inventory.inventory.GetComponent<PlayerManager>().currentPlayerStats.techCoin;
    }

    public void SetWindowAndInteraction()
    {
        if(replaceMode)
        {
            CheckWindow();
        }
        else
        {
        }
        SetButtonsInteraction();
    }
    /// <summary>
    /// With no cell, every button is off. An empty unconfirmed cell allows rotate and confirm in
    /// either mode. An occupied target during a move turns everything off. A kept building outside
    /// replace mode allows replace, delete and rotate, but not confirm.
    /// </summary>
    public void SetButtonsInteraction()
    {
        if (currentCell == null)
        {
            replaceButton.interactable = false;
            deleteButton.interactable = false;
            rotateButton.interactable = false;
            confirmButton.interactable = false;
            return;
        }

        if (replaceMode)
        {
            if (!buildExist)
            {
                replaceButton.interactable = false;
                deleteButton.interactable = false;
                rotateButton.interactable = true;
                confirmButton.interactable = true;
            }
            else
            {
                replaceButton.interactable = false;
                deleteButton.interactable = false;
                rotateButton.interactable = false;
                confirmButton.interactable = false;
            }
        }
        else
        {
            if (!buildExist)
            {
                replaceButton.interactable = false;
                deleteButton.interactable = false;
                rotateButton.interactable = true;
                confirmButton.interactable = true;
            }
            else
            {
                replaceButton.interactable = true;
                deleteButton.interactable = true;
                rotateButton.interactable = true;
                confirmButton.interactable = false;
            }
        }

    }
    /// <summary>
    /// The static particle type and shared position are set before Raise so that listeners read
    /// this placement.
    /// </summary>
    public void PlayParticle()
    {
        ParticlesManager.conreteParticleType = ParticleType.BuildingPlace;
        buildingPosition.value = currentCell.transform.position;
        buildEvent.Raise();
    }
    /// <summary>
    /// In replace mode, clearing replacingCellCurrent and replaceMode accepts the move, so
    /// DeclineReplaceChanges no longer moves it back. Otherwise buildExist turns the ghost into a
    /// kept building that later picks and disabling won't delete.
    /// </summary>
    public void Confirm()
    {

        if (replaceMode)
        {
            replacingCellCurrent = null;
            replaceMode = false;
            replaceIdnex = -1;
            buildExist = true;
        }
        else
        {
            if (GetPlayerLevel() < selectedBuilding.technology.playerLevel)
            {
                popUpController.LowLevel(selectedBuilding.technology.playerLevel);
                return;
            }
            buildExist = true;
            PlayParticle();
        }
        SetButtonsInteraction();
    }
    public void Rotate()
    {
        // Rotates to the direction that follows the cell's current one.
        shipStuff.Rotate(currentCell.currentCellFloor, currentCell.currentCellIndex, MeshInteraction.GetNextDirection(currentCell.shipCell.dir));
    }

    /// <summary>
    /// Starts a move: both move cells point at the picked cell. Clearing buildExist enables rotate
    /// and confirm, and the building moves when an empty cell is picked.
    /// </summary>
    public void Replace()
    {
        replaceMode = true;
        buildExist = false;
        replacingCellCurrent = currentCell;
        replacingCellStart = currentCell;
        replacingShipCell.technologyType = currentCell.shipCell.technologyType;
        replacingShipCell.cellType = currentCell.shipCell.cellType;
        replacingShipCell.cellIndex = currentCell.shipCell.cellIndex;
        SetButtonsInteraction();
    }
    public void Delete()
    {
        // With buildExist false and replace mode off, PreviewBuild then puts a ghost of the
        // selected building on the freed cell.
        shipStuff.Delete(currentCell.currentCellFloor, currentCell.currentCellIndex);
        buildExist = false;
        SetButtonsInteraction();
        PreviewBuild();
        CheckWindow();
    }
    /// <summary>
    /// No ghost is placed over a kept building or during a move.
    /// </summary>
    public void PreviewBuild()
    {
        if (buildExist || currentCell == null)
        {
            return;
        }
        if(!replaceMode)
        {
            shipStuff.PlaceItemGhost(selectedBuilding.technology.technologyType, currentCell.currentCellFloor, currentCell.currentCellIndex, currentCell);
        }
    }
    public void DeletePopUp()
    {
        popUpController.DeleteBulding();
    }
}
