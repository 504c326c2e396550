/*
 * Holds the ship's deck layout and applies every change to it: placing ghosts, building,
 * upgrading, moving, rotating and clearing cells. Each change edits
 * decks.shipFloors[floor].floorCells[cell] and then calls ReloadConcreteCell. That raises
 * ReloadCell and redraws every mesh grid so the scene follows the data. Chest and repair records
 * keyed by the same floor and cell pair are kept in step through chestsStorageSO, repairStorageSO
 * and workbenchSO. Build, recipe and repair lookups use currentCellManager and currentTechnology,
 * so SetCurrentCellManager must run before them.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Technogies/Create PlayerShipStuffStorage", fileName = "PlayerShipStuffStorage")]
public class PlayerShipStuffStorage : ScriptableObject
{
    public RepairStorage repairStorageSO;
    public ShipDecks decks;
    public bool isUpdated = false;
    public int currentFloorIndex = 0;
    /// <summary>
    /// Number of floors used for switching levels.
    /// </summary>
    public int floorCount = 3;

    public PlayerTechnologiesList playerTechnologiesSO;
    public PlayerStatsSO playerStatsSO;
    public PlayerChestsStorage chestsStorageSO;
    public InventorySO inventorySO;
    public InterfaceControllerSO interfaceControllerSO;
    public NotificationEvent notificationEndBuildingEvent;
    public TechnologiesTree technologiesTreeSO;
    public RecipesStorage recipesStorageSO;

    /// <summary>
    /// Raised with a ShipStuffEvent naming the floor and cell whose data just changed.
    /// </summary>
    public event EventHandler ReloadCell;
    public event System.EventHandler NewManagerSet;
    public event EventHandler ReloadMaterial;
    public event EventHandler buildEventHandler;

    /// <summary>
    /// The cell the player is acting on; BuildItem, GetReciepeInfo and OnBuildEventsInvoke read it.
    /// </summary>
    public ShipCellManager currentCellManager;
    public Technology currentTechnology;
    public BuildingsDisplayer buildingsDisplayer;
    public RepairItemDispaly repairItemDisplay;
    public FloorsManager floorsManager;
    public WorkbenchManager workbenchSO;

    public Vector3SO currentBuildPos;
    public GameEvent buildEvent;


    private CraftRecipe currentTechRecipe;
    private List<CraftRecipe> craftRecipes = new List<CraftRecipe>();

    /// <summary>
    /// List of grids redrawn after each cell change.
    /// </summary>
    private List<MeshInteraction> meshes;
    public List<MeshInteraction> Meshes 
    {
        get
        {
            // While the field is null the getter returns a new empty list each time, so items
            // added to that result are not kept.
            return meshes == null ? new List<MeshInteraction>() : meshes;
        }
        set
        {
            meshes = value;
        }
    }

    public void ActivateMesh()
    {
        floorsManager.EnterBuildingMode();
    }

    /// <summary>
    /// Safe to call when no FloorsManager is set; it then does nothing.
    /// </summary>
    public void DeactivateAllMeshes()
    {
        if (floorsManager != null)
        {
            floorsManager.ExitBuildingMode();
        }
    }

    public void UpFloor()
    {
        floorsManager.UpFloor();

    }

    public void DownFloor()
    {
        floorsManager.DownFloor();
    }

    private void Clear()
    {
        for (int i = 0; i < decks.shipFloors.Count; i++)
        {
            decks.shipFloors[i].floorCells.Clear();
        }
        decks.shipFloors.Clear();
    }
    /// <summary>
    /// FromJsonOverwrite fills the existing decks object rather than replacing it, so anything
    /// holding a reference to decks sees the loaded data. The saved id is then replaced with the
    /// current one.
    /// </summary>
    public void InitDecks(string _json)
    {
        JsonUtility.FromJsonOverwrite(_json, decks);
        decks.localID = GameManager.currentID;

        isUpdated = true;
    }

    
    /// <summary>
    /// Raises a reload for every cell on every floor, one ReloadCell event and one full grid redraw
    /// per cell.
    /// </summary>
    private void ReloadAllCells()
    {
        for (int i = 0; i < decks.shipFloors.Count; i++)
        {
            for (int j = 0; j < decks.shipFloors[i].floorCells.Count; j++)
            {
                ReloadConcreteCell(i, j);
            }
        }
    }
    /// <summary>
    /// An out-of-range index is logged, and a new ShipCell is returned that is not part of decks,
    /// so changes to it are not stored.
    /// </summary>
    public ShipCell GetCell(int _florIndex, int _cellIndex)
    {
        try
        {
            return decks.shipFloors[_florIndex].floorCells[_cellIndex];
        }
        catch (Exception e)
        {
            Debug.Log(_florIndex + " " + _cellIndex);
            Debug.LogError(e.Message);
            return new ShipCell();
        }
       
    } 

    /// <summary>
    /// Clears each listed cell through EmptyCell, so counters, chests and repair entries are
    /// updated per cell.
    /// </summary>
    public void EmptyCellsAfterRestore(List<DeckCell> _deckCells)
    {
        for (int i = 0; i < _deckCells.Count; i++)
        {
            EmptyCell(_deckCells[i].floor, _deckCells[i].index);
        }
    }
    /// <summary>
    /// Releases the cell's slot in the per-type counter. It also drops any chest and repair entry
    /// at this position, resets the cell to Empty/None/level 0 and then refreshes it.
    /// </summary>
    public void EmptyCell(int _currentFloor, int _currentCell)
    {
        if (decks.shipFloors[_currentFloor].floorCells[_currentCell].technologyType != TechnologyType.None)
        {
            // Assumes every non-None type has a counter entry; otherwise concreteItemCount is null
            // and the decrement throws.
            var concreteItemCount = decks.concreteItemsCounts.Find(someItem => someItem.itemType == decks.shipFloors[_currentFloor].floorCells[_currentCell].technologyType);

            concreteItemCount.itemCount--;
        }  

        chestsStorageSO.RemoveChest(_currentFloor, _currentCell);
        repairStorageSO.RemoveFromStorage(_currentFloor, _currentCell);

        decks.shipFloors[_currentFloor].floorCells[_currentCell].cellType = ShipCellType.Empty;
        decks.shipFloors[_currentFloor].floorCells[_currentCell].technologyType = TechnologyType.None;
        decks.shipFloors[_currentFloor].floorCells[_currentCell].techLevel = 0;

        ReloadConcreteCell(_currentFloor, _currentCell);
    }

    /// <summary>
    /// Clears the cell without touching the type counters, and refreshes the current manager's cell
    /// rather than the given indices.
    /// </summary>
    public void RemoveTrash(int _currentFloor, int _currentCell)
    {
        decks.shipFloors[_currentFloor].floorCells[_currentCell].cellType = ShipCellType.Empty;
        decks.shipFloors[_currentFloor].floorCells[_currentCell].technologyType = TechnologyType.None;
        decks.shipFloors[_currentFloor].floorCells[_currentCell].techLevel = 0;
        ReloadConcreteCell();
    }


    /// <summary>
    /// The repair entry for the cell is removed before the limit check, so it is gone even when
    /// placement fails. For example, with itemCount 2 and itemCountMax 3 the count goes to 3 and a
    /// level-1 ghost is placed; a further call for that type then returns false.
    /// </summary>
    public bool PlaceItemGhost(TechnologyType _technologyType, int _currentFloor, int _currentCell, ShipCellManager manager)
    {
        repairStorageSO.RemoveFromStorage(_currentFloor, _currentCell);
        var concreteItemCount = decks.concreteItemsCounts.Find(someItem => someItem.itemType == _technologyType);
        if (concreteItemCount.itemCount < concreteItemCount.itemCountMax)
        {
            concreteItemCount.itemCount++;
            decks.shipFloors[_currentFloor].floorCells[_currentCell].technologyType = _technologyType;
            decks.shipFloors[_currentFloor].floorCells[_currentCell].cellType = ShipCellType.Ghost;
            decks.shipFloors[_currentFloor].floorCells[_currentCell].techLevel = 1;

            ReloadConcreteCell(manager);
            return true;
        }
        
        return false;
    }
    

    public void Delete(int _floor, int _cellIndex)
    {
        EmptyCell(_floor, _cellIndex);
    }
    /// <summary>
    /// Finishes construction of the current cell by matching its type and level to a tree
    /// technology. Chests become items, are marked Built and get a chest record. Trash is cleared
    /// from the cell. Any other type becomes an item marked Built. After that the cell is
    /// refreshed, the interface is closed and the build events are raised.
    /// </summary>
    public void BuildItem()
    {
        Technology cellTech = technologiesTreeSO.technologies.Find(someItem => someItem.technologyType == currentCellManager.shipCell.technologyType && someItem.level == currentCellManager.shipCell.techLevel);
        var playerTechnology = playerTechnologiesSO.playerTechnologies.playerTechList.FirstOrDefault(someItem => someItem.id == cellTech.id);

        switch (cellTech.technologyType)
        {
            case TechnologyType.Chest:
                decks.shipFloors[currentCellManager.currentCellFloor].floorCells[currentCellManager.currentCellIndex].cellType = ShipCellType.Item;
                playerTechnology.technologyState = TechnologyState.Built;
                chestsStorageSO.AddChest(currentCellManager.currentCellFloor, currentCellManager.currentCellIndex,
                    currentCellManager.currentTechLevel);
                break;
            case TechnologyType.Trash:
                RemoveTrash(currentCellManager.currentCellFloor, currentCellManager.currentCellIndex);
                break;
            default:
                decks.shipFloors[currentCellManager.currentCellFloor].floorCells[currentCellManager.currentCellIndex].cellType = ShipCellType.Item;
                playerTechnology.technologyState = TechnologyState.Built;
                break;
        }
        ReloadConcreteCell();
        interfaceControllerSO.interfaceController.CloseButton();


        OnBuildEventsInvoke(cellTech);
        buildEvent.Raise();
    }
    /// <summary>
    /// The particle type and build position are set before the events fire, so listeners that read
    /// them see this build.
    /// </summary>
    private void OnBuildEventsInvoke(Technology tech)
    {

    
        ParticlesManager.conreteParticleType = ParticleType.BuildingPlace;
        currentBuildPos.value = currentCellManager.transform.position;
    
        if (buildEventHandler != null)
            buildEventHandler.Invoke(this, new TechQuestEventArgs( 1, QuestType.Build, tech.id) );
    }

    /// <summary>
    /// Raises the cell level first; chestsStorageSO.Upgrade does nothing when the cell holds no
    /// chest.
    /// </summary>
    public void UpgradeBuilding(int floor, int cell)
    {
        decks.shipFloors[floor].floorCells[cell].techLevel++;
        chestsStorageSO.Upgrade(floor, cell);
        ReloadConcreteCell(floor, cell);
    }

   
    /// <summary>
    /// Swaps the contents of two cells on the start cell's floor. Cells are found by their
    /// cellIndex field, not by list position. Chest or workbench records are re-keyed only for
    /// finished items, since ghosts have none, and trash has no record. Only cellType, techLevel
    /// and technologyType are swapped; other cell fields such as dir stay in place.
    /// </summary>
    public void Replace(ShipCellManager _start, ShipCellManager _end)
    {
        var cells = decks.shipFloors[_start.currentCellFloor].floorCells;
        var startCell = cells.Find(someCell => someCell.cellIndex == _start.currentCellIndex);
        var endCell = cells.Find(someCell => someCell.cellIndex == _end.currentCellIndex);

        switch (_start.shipCell.technologyType)
        {
            case TechnologyType.Trash:
                break;
            case TechnologyType.Chest:
                if (_start.shipCell.cellType != ShipCellType.Ghost)
                {
                    chestsStorageSO.Replace(_start.currentCellFloor, _start.currentCellIndex, _end.currentCellIndex);
                }
                break;
            default:
                if (_start.shipCell.cellType != ShipCellType.Ghost)
                {
                    workbenchSO.Replace(_start.currentCellFloor, _start.currentCellIndex, _end.currentCellIndex);
                }           
                break;
        }


        var buffCallType = startCell.cellType;
        var buffLevel = startCell.techLevel;
        var buffTech = startCell.technologyType;
        startCell.cellType = endCell.cellType;
        startCell.techLevel = endCell.techLevel;
        startCell.technologyType = endCell.technologyType;
        endCell.cellType = buffCallType;
        endCell.techLevel = buffLevel;
        endCell.technologyType = buffTech;

        ReloadConcreteCell(_start);
        ReloadConcreteCell(_end);
    }

    private void ReloadConcreteCell()
    {
        ReloadConcreteCell(currentCellManager.currentCellFloor, currentCellManager.currentCellIndex);
    }
    private  void ReloadConcreteCell(ShipCellManager _shipCell)
    {
        ReloadConcreteCell(_shipCell.currentCellFloor, _shipCell.currentCellIndex);
    }
    /// <summary>
    /// Every mesh grid is redrawn on each single-cell change, not only the grid holding that cell.
    /// </summary>
    private void ReloadConcreteCell(int floor, int index)
    {
        ReloadCell?.Invoke(this, new ShipStuffEvent(floor, index));
        foreach (var mesh in meshes)
        {
            mesh.gridGenerator.DrawGrid();
        }
    }
       
    /// <summary>
    /// Trash cells keep their direction.
    /// </summary>
    public void Rotate(int _floor,int _cell, Direction _direction)
    {
        if( decks.shipFloors[_floor].floorCells[_cell].technologyType != TechnologyType.Trash)
        {
            decks.shipFloors[_floor].floorCells[_cell].dir = _direction;
            ReloadConcreteCell(_floor, _cell);
        }
    }

    public void SetCurrentCellManager(ShipCellManager _shipCellManager)
    {
      
        currentCellManager = _shipCellManager;
        currentTechnology = technologiesTreeSO.technologies.Find(someItem => someItem.technologyType == currentCellManager.shipCell.technologyType && someItem.level == currentCellManager.shipCell.techLevel);
      
    }
   

    public void InvokeNewManagerSet(object sender, System.EventArgs args)
    {
        if (NewManagerSet != null)
        {
            Debug.Log("Hello");
            NewManagerSet(currentCellManager, new System.EventArgs());
        }
    }
    
    /// <summary>
    /// Despite its parameters this overload only clears the current manager.
    /// </summary>
    public void SetCurrentCellManager(int floorIndex, int cellIndex)
    {
        currentCellManager = null;
    } 

    /// <summary>
    /// Finds the technology-type recipe whose ItemID equals the current technology's id and returns
    /// its component list; currentTechnology comes from SetCurrentCellManager.
    /// </summary>
    public List<RecipeComponent> GetReciepeInfo()
    {
        craftRecipes = recipesStorageSO.Recipes.Where(someRecipe => someRecipe.recipeType == RecipeType.Technology).ToList();
        currentTechRecipe = craftRecipes.FirstOrDefault(someRec => someRec.ItemID == currentTechnology.id );
        return currentTechRecipe.Components;
    }

  

    /// <summary>
    /// Matches the technology by cell type alone, taking the first entry of any level. The result
    /// has one repair part per recipe component, each starting at count 0.
    /// </summary>
    public RepairItem GetRepairItem(int _floor, int _cell)
    {
        Technology technology = technologiesTreeSO.technologies.Find(someItem => someItem.technologyType == decks.shipFloors[_floor].floorCells[_cell].technologyType);
        craftRecipes = recipesStorageSO.Recipes.Where(someRecipe => someRecipe.recipeType == RecipeType.Technology).ToList();
        Debug.Log("Tech null: " + (technology == null));

        CraftRecipe techRecipe = craftRecipes.FirstOrDefault(someRec => someRec.ItemID == technology.id);

        RepairItem repair = new RepairItem { floorIndex = _floor, cellIndex = _cell };
        for (int i = 0; i < techRecipe.Components.Count; i++)
        {
            repair.repairParts.Add(new RepairPart(techRecipe.Components[i].id, 0));
        }


        return repair;
    }

    /// <summary>
    /// Succeeds only if the player already has an entry for this id and enough tech coins. The id
    /// is also used as a position in the technologies list to read the coin cost. On success the
    /// cost is deducted and the entry is marked Studied.
    /// </summary>
    public bool LearnTechnologie(int _learnedID)
    {

        var currentHave = playerTechnologiesSO.playerTechnologies.playerTechList.FirstOrDefault(someItem => someItem.id == _learnedID);
        if (currentHave != null)
        {
            if(playerStatsSO.playerManager.currentPlayerStats.techCoin >= technologiesTreeSO.technologies[_learnedID].coinCost)
            {

                playerStatsSO.ChangeTechCoin(-1 * technologiesTreeSO.technologies[_learnedID].coinCost);
                currentHave.technologyState = TechnologyState.Studied;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only the Studied state counts; a Built technology returns false here.
    /// </summary>
    public bool DoYouHaveThisLearning(int id)
    {
        return playerTechnologiesSO.playerTechnologies.playerTechList.Any(someItem => someItem.id == id && someItem.technologyState == TechnologyState.Studied);
    }

    public TechnologyState StateTechnology(int id)
    {
        return playerTechnologiesSO.playerTechnologies.playerTechList.FirstOrDefault(someItem => someItem.id == id).technologyState;
    }

    /// <summary>
    /// Rounds the cell count up to a multiple of the deck width, then counts rows. For example, 10
    /// cells with width 4 become 12, which gives width 4 and length 3.
    /// </summary>
    public void GetSize(int floorIndex, out int width, out int lenght)
    {
        int count = decks.shipFloors[floorIndex].floorCells.Count;

        width = decks.shipFloors[floorIndex].deckWidth;
        
        lenght = 0;

        for (; count % decks.shipFloors[floorIndex].deckWidth != 0; count++) ;

        while (count > 0)
        {
            count -= decks.shipFloors[floorIndex].deckWidth;
            lenght += 1;
        }
    } 

    /// <summary>
    /// IndexOf finds each disabled cell's list position, which is then turned into grid indexes
    /// using the deck width.
    /// </summary>
    public List<Indexes> GetSkippedCells(int floorIndex)
    {
        List<Indexes> skippedCell = new List<Indexes>();
        var disabledCells = decks.shipFloors[floorIndex].floorCells.Where(c => c.cellType == ShipCellType.Disable ).ToList();
        for (int i = 0; i < disabledCells.Count; i++)
        {
            skippedCell.Add(GridGenerator.GetIndexes(
                decks.shipFloors[floorIndex].floorCells.IndexOf(disabledCells[i]),
                decks.shipFloors[floorIndex].deckWidth));
        }

        return skippedCell;
    }

    /// <summary>
    /// Offers only level-1 technologies and leaves trash out.
    /// </summary>
    public List<Technology> ShowAvailableTech()
    {
        List<Technology> technologies = new List<Technology>();
        technologies = technologiesTreeSO.technologies.FindAll(someItem => someItem.level == 1 && someItem.technologyType != TechnologyType.Trash);

        return technologies;
    }

    /// <summary>
    /// Marks the floor as recovered and asks listeners to reload materials.
    /// </summary>
    public void RestoreFloorComplitly(int _floorIndex)
    {
        decks.shipFloors[_floorIndex].floorRecover = true;
        ReloadMaterial?.Invoke(this, new EventArgs());
    }

}


[Serializable]
public class ShipDecks
{
    public string localID;
    public List<ShipFloor> shipFloors;
    public List<ConcreteItemCount> concreteItemsCounts;
}


public class ShipStuffEvent : EventArgs
{
    public int floor;
    public int index;

    public ShipStuffEvent(int _floor, int _index)
    {
        floor = _floor;
        index = _index;
    }
}

/// <summary>
/// Per-type build counter: PlaceItemGhost raises itemCount up to itemCountMax and EmptyCell lowers
/// it.
/// </summary>
[Serializable]
public class ConcreteItemCount
{

    public TechnologyType itemType;
    public int itemCount;
    public int itemCountMax;

    public ConcreteItemCount(TechnologyType _type, int _count, int _maxCount)
    {
        itemType = _type;
        itemCount = _count;
        itemCountMax = _maxCount;
    }
}
