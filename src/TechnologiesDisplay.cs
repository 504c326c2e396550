/*
 * Builds the technology screen. LoadRecipesTable creates one tile per technology type from the
 * tree and the recipes. Selecting a tile, by a click or after a reload, makes DisplayRecipe fill
 * the detail panel and set the learn and build buttons. Learning, building and instant-build
 * actions change player stats and then reload the table, which reselects the tile of the
 * remembered type. Tooltip requests from requirement and unlocked-item slots come back through
 * ShowDesctiption and ShowOpeningItemDescription by slot index, using the same layout
 * DisplayRecipe fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;

public class TechnologiesDisplay : MonoBehaviour
{
    [Tooltip("SO with all plater stats")]
    public PlayerStatsSO playerStatsSO;
	public LocalizationDictionary localizationDictionary;
	public RightTime rightTime;
	public Transform techContainer;
	public GameObject techPrefab;
	public SpriteAtlasContainer atlases;
	public RecipesStorage allRecipes;
	public InventorySO inventory;
	public ItemsStorage storage;
	public TechnologiesTree technologiesTree;
	public Text timeText;
	public Text techCoin;
	public Image dispTechImage;
	public Text dispTechText;
	public Text descriptionText;
	public Transform componentsGrid;
	public Transform oppeningGrid;
	public Button buildButton;
	public Button learningButton;
	public List<Image> allStar;
	public List<Image> buildStar;
	public Transform timerPanel;
	public Text timerText;
	public Image currentBuildingTech;
    public Text goldCoinCost;
	public ShowDescriptionOfItem showDescription;
	public PlotQuestsSO plot;
	public PlayerQuestsScriptableObject quests;

	/// <summary>
	/// Gold price for finishing the current build at once. Only ShowTimer sets it, so it stays 0
	/// until ShowTimer has run; both ImmediatlyBuild methods read it.
	/// </summary>
	private int goldCost;

    #region scroll
    public ScrollRect scrollRect;
    public Button leftButton;
    public Button rightButton;
    #endregion scroll

    #region event
    /// <summary>
    /// Raised only by LearningSelectedObject. Awake subscribes the plot and quest controllers, so
    /// it is non-null when invoked.
    /// </summary>
    private event EventHandler OnLearnOrBuildEvent;
    #endregion event

    /// <summary>
    /// Technology type whose tile LoadRecipesTable reselects after each rebuild. DisplayRecipe
    /// updates it, so a reload keeps the same type selected; it starts as Chest.
    /// </summary>
    private TechnologyType selected = TechnologyType.Chest;

    private TechnologyDisplayer selectedTech;
	private List<CraftComponentDisplayer> componentsDisplays;
	private List<OppenedItemDisplayer> oppenedItemDisplayers;

    /// <summary>
    /// Finds the slot displayers once. GetComponentsInChildren without includeInactive skips
    /// inactive children, so slots must be active at Awake to be used later. Their hierarchy order
    /// is the index order DisplayRecipe fills.
    /// </summary>
    void Awake() {
        OnLearnOrBuildEvent += plot.plotController.OnEventCall;
        OnLearnOrBuildEvent += quests.sequenceController.OnEventCall;

		componentsDisplays = componentsGrid.GetComponentsInChildren<CraftComponentDisplayer>().ToList();
		for (int i = 0; i < componentsDisplays.Count; ++i) {
			componentsDisplays[i].showDescriptionEvent += ShowDesctiption;
		}
		oppenedItemDisplayers = oppeningGrid.GetComponentsInChildren<OppenedItemDisplayer>().ToList();
		for (int i = 0; i < oppenedItemDisplayers.Count; ++i) {
			oppenedItemDisplayers[i].showDescriptionEvent += ShowOpeningItemDescription;
		}
    }
    /// <summary>
    /// Disables a scroll button when the view is within 1% of that end, where normalized 0 is the
    /// left edge and 1 the right.
    /// </summary>
    void Update()
    {
        if (scrollRect.horizontalNormalizedPosition < 0.01)
        {
            leftButton.interactable = false;
        }else
        {
            leftButton.interactable = true;
        }
        if (scrollRect.horizontalNormalizedPosition > 0.99)
        {
            rightButton.interactable = false;
        } else
        {
            rightButton.interactable = true;
        }
    }
    /// <summary>
    /// Handed to each tile as its getPlayerLevel source, so tiles can decide whether to show
    /// themselves as locked.
    /// </summary>
    public int GetPlayerLevel()
    {
        return playerStatsSO.playerManager.currentPlayerStats.playerCurrentLevel;
    }

    /// <summary>
    /// Every technology in the tree needs a Technology-type recipe with the same ItemID, or First
    /// throws.
    /// </summary>
    public void LoadRecipesTable()
    {
		CearTable();
		storage.LoadData();
        List<CraftRecipe> recipes;

        recipes = allRecipes.Recipes.Where(someRecipe => someRecipe.recipeType == RecipeType.Technology).ToList();
        List<CraftRecipe> resList = new List<CraftRecipe>();
        List<int> allStarList = new List<int>();
        List<int> buildStarList = new List<int>();
        CurrentPlayerTechnology currentPlayerTechnology = new CurrentPlayerTechnology(-1);
        List<CraftRecipe> techs = new List<CraftRecipe>();
        List<Technology> techListConctrete = new List<Technology>();
        CraftRecipe currentRecipe = new CraftRecipe();
        // One entry per TechnologyType that has technologies, in enum order: the first level not
        // yet built (the last level once all are), with the type's level count and built count as
        // its stars.
        foreach (TechnologyType type in Enum.GetValues(typeof(TechnologyType)))
        {
            techListConctrete = technologiesTree.technologies.Where(someTech => someTech.technologyType == type).ToList();
            int currentTech = 0;
            for (int i = 0; i < techListConctrete.Count; ++i)
            {
                currentRecipe = recipes.First(someRecipe => someRecipe.ItemID == techListConctrete[i].id);
                techs.Add(currentRecipe);
                currentTech = currentRecipe.ItemID;
            }
            if (techs.Count > 0)
            {
                int build = techs.Count(someRecipe => playerStatsSO.IsBuild(someRecipe.ItemID));
                // Example: a type with 3 levels and 1 built gives build 1, so techs[1] is shown
                // with 3 and 1 stars. With all 3 built, Min(3, 2) picks techs[2].
                resList.Add(techs[Math.Min(build, techs.Count - 1)]);
                allStarList.Add(techListConctrete.Count);
                buildStarList.Add(build);
            }
            techs.Clear();
        }

        recipes = resList;
        for (int i = 0; i < recipes.Count; ++i)
        {
            TechnologyDisplayer recipeDisplayer = Instantiate(techPrefab, techContainer).GetComponent<TechnologyDisplayer>();
			// Star lists are indexed like resList: one entry per technology type.
			recipeDisplayer.allStar = allStarList[i];
			recipeDisplayer.buildStar = buildStarList[i];
            recipeDisplayer.clickEvent += DisplayRecipe;
			recipeDisplayer.getPlayerLevel += GetPlayerLevel;
            recipeDisplayer.recipe = recipes[i];
            if (recipeDisplayer.recipe.recipeType == RecipeType.Technology)
            {
                recipeDisplayer.MainImage.sprite = atlases.GetTechnologySpriteById(recipeDisplayer.recipe.ItemID);
            }
            else
            {
                recipeDisplayer.MainImage.sprite = atlases.GetSpriteByName(storage.Items.First(someItem => someItem.Id == recipeDisplayer.recipe.ItemID).Name);
            }
            // Called again by hand because the automatic OnEnable during Instantiate runs before
            // recipe, stars and the level source are assigned.
            recipeDisplayer.OnEnable();
            
            // DisplayRecipe on the tile raises its clickEvent, which runs this class's
            // DisplayRecipe and fills the detail panel for the remembered type.
            if(selected == technologiesTree.technologies.First(someTech=>someTech.id == recipeDisplayer.recipe.ItemID).technologyType)
            {
                selectedTech = recipeDisplayer;
                selectedTech.DisplayRecipe();
                selectedTech.HighlightObject();
            }
            
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount does not shrink during the loop.
    /// Tiles created right after this call exist alongside the old ones until then.
    /// </summary>
    public void CearTable()
    {
        for(int i = 0; i < techContainer.childCount;++i)
        {
            Destroy(techContainer.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Handles a tile's clickEvent. It moves the highlight to the sender and records the sender's
    /// type in selected. It then refreshes every detail widget from the sender's recipe and the
    /// tree entry with the same id.
    /// </summary>
    public void DisplayRecipe(object sender, EventArgs args)
    {
        TechnologyDisplayer recipeDisp = sender as TechnologyDisplayer;
        if(selectedTech != recipeDisp)
        {
			if (selectedTech != null) {
				selectedTech.DehighlightObject();
			}
			selectedTech = recipeDisp;
            selectedTech.HighlightObject();
        }

		selected = technologiesTree.technologies.First(someTech => someTech.id == selectedTech.recipe.ItemID).technologyType;
		Technology technology = technologiesTree.technologies.First(someTech => someTech.id == selectedTech.recipe.ItemID);
		dispTechImage.sprite = recipeDisp.MainImage.sprite;
		storage.LoadData();
        
		Technology shownTechnology = technologiesTree.technologies.First(someItem => someItem.id == recipeDisp.recipe.ItemID);
        dispTechText.text = localizationDictionary.GetLocalizedValueName(shownTechnology.name);
        descriptionText.text = localizationDictionary.GetLocalizedValueDescription(shownTechnology.name);

        techCoin.text = technologiesTree.technologies.First(someItem => someItem.id == recipeDisp.recipe.ItemID).coinCost.ToString();

		// Both star lists are walked by buildStar.Count, so allStar must be at least as long, and
		// the tile's counts must not exceed the list lengths.
		for (int i = 0; i < buildStar.Count; ++i) {
			buildStar[i].gameObject.SetActive(false);
			allStar[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < recipeDisp.buildStar; ++i) {
			buildStar[i].gameObject.SetActive(true);
		}
		for (int i = 0; i < recipeDisp.allStar; ++i) {
			allStar[i].gameObject.SetActive(true);
		}

        // Counts are taken as parallel to recipe.Components, so entry i is checked against
        // component i's needed count. inventoryHave stays true when the recipe has no components.
        List<int> inventoryCount = inventory.inventory.GetItemsCount(recipeDisp.recipe.Components);

        bool inventoryHave = true;
        for (int i = 0; i < inventoryCount.Count; ++i)
        {
            if(inventoryCount[i] < recipeDisp.recipe.Components[i].neededCount)
            {
                inventoryHave = false;
                break;
            }
        }

        // One flag per prerequisite technology; having learned it or built it both count.
        List<bool> techHave = new List<bool>();
        for (int i = 0; i < recipeDisp.recipe.TechnologiesIDs.Count; ++i)
        {
            techHave.Add(playerStatsSO.IsLearned(recipeDisp.recipe.TechnologiesIDs[i]) || playerStatsSO.IsBuild(recipeDisp.recipe.TechnologiesIDs[i]));
        }

        buildButton.interactable = false;
        learningButton.interactable = false;

        // Learning needs the technology below the Learned state and a high enough player level.
        // Building also needs every component, every prerequisite, and this technology already
        // learned.
        learningButton.interactable = playerStatsSO.TechnologyState(selectedTech.recipe.ItemID) < TechnologyState.Learned && playerStatsSO.playerManager.currentPlayerStats.playerCurrentLevel >= recipeDisp.recipe.Level;
        buildButton.interactable = inventoryHave && techHave.All(b => b == true) && playerStatsSO.playerManager.currentPlayerStats.playerCurrentLevel >= recipeDisp.recipe.Level && playerStatsSO.IsLearned(recipeDisp.recipe.ItemID);

		// Slots show components first, then prerequisite technologies as 1 of 1 or 0 of 1, and the
		// rest are hidden. Example: with 2 components, 1 prerequisite and 5 slots, slots 0-1 are
		// components, slot 2 is the technology and slots 3-4 are deactivated.
		for (int i = 0; i < componentsDisplays.Count; ++i) {
			if (i < recipeDisp.recipe.Components.Count) {
				componentsDisplays[i].Activate();
				componentsDisplays[i].SetItem(atlases.GetItemSpriteById(recipeDisp.recipe.Components[i].id),
					inventoryCount[i], recipeDisp.recipe.Components[i].neededCount);
			}
			else if ((i - recipeDisp.recipe.Components.Count) < recipeDisp.recipe.TechnologiesIDs.Count) {
				componentsDisplays[i].Activate();
				componentsDisplays[i].SetItem(atlases.GetTechnologySpriteById(recipeDisp.recipe.TechnologiesIDs[i - recipeDisp.recipe.Components.Count]), 
					techHave[i - recipeDisp.recipe.Components.Count] ? 1 : 0, 1);
			}
			else {
				componentsDisplays[i].Deactivate();
			}
		}

		// Unlocked items fill the slots in order and leftover slots are hidden; items beyond the
		// slot count are not shown.
		List<int> oppenedItems = technologiesTree.technologies.First(someItem => someItem.id == recipeDisp.recipe.ItemID).oppenedItems;
		for (int i = 0; i < oppenedItemDisplayers.Count; ++i) {
			if (i < oppenedItems.Count) {
				oppenedItemDisplayers[i].Activate();
				oppenedItemDisplayers[i].SetItem(atlases.GetItemSpriteById(oppenedItems[i]));
			}
			else {
				oppenedItemDisplayers[i].Deactivate();
			}
		}

    }

    /// <summary>
    /// Works on selectedTech, so a tile must be selected first.
    /// </summary>
    public void BuildSelectedObject()
    {
        EventItemInfo eventInfo = new EventItemInfo();
        eventInfo.objectName = selectedTech.recipe.Name;
        eventInfo.detail1 = ItemDetail1.produced.ToString();
        // Consumes the components and tags the craft as produced, starts the timed build, then
        // rebuilds the list to refresh states.
        inventory.inventory.UseItemsForCraft(selectedTech.recipe.Components, eventInfo);
        playerStatsSO.playerTechnologies.StartBuild(selectedTech.recipe);

        LoadRecipesTable();
    }

    /// <summary>
    /// Compares tech coins with the tree's coinCost for the selected technology. With enough coins
    /// it learns the technology, raises OnLearnOrBuildEvent as a Learn quest step of count 1 for
    /// that id, and reloads. Otherwise it opens the parent PopUpController's tech coin offer.
    /// </summary>
    public void LearningSelectedObject()
    {
		if (playerStatsSO.playerManager.currentPlayerStats.techCoin >= technologiesTree.technologies.First(someItem => someItem.id == selectedTech.recipe.ItemID).coinCost)
		{
			playerStatsSO.LearnTechnology(selectedTech.recipe.ItemID);
            OnLearnOrBuildEvent(this, new TechQuestEventArgs(1, QuestType.Learn, selectedTech.recipe.ItemID));
            LoadRecipesTable();
		} 
		else {
			GetComponentInParent<PopUpController>().AddTechCoin();
		}
	}

    public void ShowTimerPanel()
    {
		timerPanel.gameObject.SetActive(true);
        LoadRecipesTable();
    }

	public void ShowTimer()
    {
		timerText.text = rightTime.ToReadableString(playerStatsSO.playerTechnologies.timeToBuild);

		// The price is timeToBuild divided by 6, truncated, with a floor of 1. Example: 45 gives
		// 7, while 4 gives 0, which then becomes 1.
		goldCost = (int)(playerStatsSO.playerTechnologies.timeToBuild / 6f);
		if (goldCost < 1) {
			goldCost = 1;
		}
		goldCoinCost.text = goldCost.ToString();
	}

	public void ImmediatlyBuild()
    {
        // Passes the cached goldCost to the parent PopUpController; the charge itself happens in
        // ImmediatlyBuildConfirmed.
        GetComponentInParent<PopUpController>().Build(goldCost);
    }

    public void ImmediatlyBuildConfirmed()
    {
        // Deducts the same cached goldCost that ShowTimer displayed.
        playerStatsSO.ChangeGoldCoin(-1 * goldCost);
        // The build timer ends the build on its next tick.
        playerStatsSO.playerTechnologies.timeToBuild = 0;
    }

    public void ReloadScreen()
    {
        LoadRecipesTable();
        timerPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// true moves right and false moves left, by a tenth of the normalized scroll range; Update
    /// then refreshes the buttons.
    /// </summary>
    public void MoveScroll(bool dirrect)
    {
        if (dirrect)
        {
            scrollRect.horizontalNormalizedPosition += 0.1f;
        }else
        {
            scrollRect.horizontalNormalizedPosition -= 0.1f;
        }
    }

	/// <summary>
	/// Expects args to be ComponentDescriptionEventArgs. The index follows DisplayRecipe's slot
	/// layout: below the component count it is a component, after that a prerequisite technology. A
	/// higher index, or an inactive request, hides the tooltip. Example: with 2 components, index 2
	/// describes TechnologiesIDs[0].
	/// </summary>
	public void ShowDesctiption(object sender, EventArgs args) {

		ComponentDescriptionEventArgs descriptionArgs = args as ComponentDescriptionEventArgs;
		int index = descriptionArgs.index;
		CraftComponentDisplayer componentDisplayer = sender as CraftComponentDisplayer;

		CraftRecipe recipe = selectedTech.recipe;

		int itemsAndTechsCount = recipe.TechnologiesIDs.Count + recipe.Components.Count;

		if (index >= itemsAndTechsCount || !descriptionArgs.active) {
			showDescription.HideDescription();
			return;
		}

		if (index >= recipe.Components.Count) {
			showDescription.ShowTechnologyDescription(recipe.TechnologiesIDs[index - recipe.Components.Count], componentDisplayer.transform.position);
		}
		else {
			showDescription.ShowItemDescription(recipe.Components[index].id, componentDisplayer.transform.position);
		}
	}

	/// <summary>
	/// Uses the same hide rule against the selected technology's unlocked items. An item is shown
	/// only when the index is also below the selected recipe's component count.
	/// </summary>
	public void ShowOpeningItemDescription(object sender, EventArgs args) {

		ComponentDescriptionEventArgs descriptionArgs = args as ComponentDescriptionEventArgs;
		int index = descriptionArgs.index;
		OppenedItemDisplayer itemDisplayer = sender as OppenedItemDisplayer;

		CraftRecipe recipe = selectedTech.recipe;
		List<int> oppenedItems = technologiesTree.technologies.First(someItem => someItem.id == selectedTech.recipe.ItemID).oppenedItems;

		int itemsCount = oppenedItems.Count;

		if (index >= itemsCount || !descriptionArgs.active) {
			showDescription.HideDescription();
			return;
		}

		if (index < recipe.Components.Count) {
			showDescription.ShowItemDescription(oppenedItems[index], itemDisplayer.transform.position);
		}
	}
}
