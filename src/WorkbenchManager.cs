using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class WorkbenchIndexer
{
    public int floorIndex;
    public int cellIndex;
    public TechnologyType techType;
    public ItemInCraft itemInCraft;

    public WorkbenchIndexer(int _floorIndex, int _cellIndex, TechnologyType techType, ItemInCraft itemInCraft)
    {
        floorIndex = _floorIndex;
        cellIndex = _cellIndex;
        this.techType = techType;
        this.itemInCraft = itemInCraft;
    }
}

[System.Serializable]
public class Workbenches
{
    public List<WorkbenchIndexer> workbenches;
}

[System.Serializable]
[CreateAssetMenu(fileName = "WorkbenchManger", menuName = "Craft/Workbench Manager")]
public class WorkbenchManager : ScriptableObject
{
    public List<WorkbenchIndexer> workbenches;
    public string localID;
    [System.NonSerialized]
    public Workbench currentWorkbench;
    public bool IsUpdated;

    public void Replace(int _floor, int _cellOld, int _cellNew)
    {
        // Moves a bench's record to a new cell on the same floor; the match ignores tech type. A
        // bench not yet queried has no record to move.
        var indexer = workbenches.FirstOrDefault(someItem => someItem.floorIndex == _floor && someItem.cellIndex == _cellOld);
        if (indexer != null)
        {
            indexer.cellIndex = _cellNew;
        }
    }

    public ItemInCraft GetItemInCraft(int _floorIndex, int _cellIndex, TechnologyType _techType)
    {
        var indexer = workbenches.FirstOrDefault(w => w.floorIndex == _floorIndex && w.cellIndex == _cellIndex && w.techType == _techType);
        if (indexer == null)
        {
            // Unknown bench positions get an idle entry created on demand, so later lookups return
            // the same ItemInCraft.
            indexer = new WorkbenchIndexer(_floorIndex, _cellIndex, _techType, new ItemInCraft(0, 0, InventorySlot.noItemId, ItemInQueueType.Available, 0));
            workbenches.Add(indexer);
        }
        return indexer.itemInCraft;
    }

    /// <summary>
    /// Called once per second; each in-progress entry loses one second and becomes Ready at zero,
    /// clamped so time never goes negative.
    /// </summary>
    public void SecondLeft()
    {
        List<WorkbenchIndexer> indexers = workbenches.Where(w => w.itemInCraft.type == ItemInQueueType.InProgress).ToList();
        for (int i = 0; i < indexers.Count; i++)
        {
            indexers[i].itemInCraft.timeToCraft--;
            if (indexers[i].itemInCraft.timeToCraft <= 0)
            {
                indexers[i].itemInCraft.type = ItemInQueueType.Ready;
                indexers[i].itemInCraft.timeToCraft = 0;
            }
        }
    }

    public void Clear()
    {
        workbenches = new List<WorkbenchIndexer>();
        currentWorkbench = null;
    }
}
