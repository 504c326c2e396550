/*
 * Asset that holds the repair parts for each ship cell, keyed by floor and cell index. Init or
 * Create fills it and sets isUpdated, the flag other components poll before reading it. OnDisable
 * clears the flag and saves the list as JSON to PlayerPrefs under "RepairStorage". Lookups and
 * removals match on the floor and cell pair, and AddToStorage keeps at most one entry per pair.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "Technogies/Create RepairStorage", fileName = "RepairStorage")]
public class RepairStorage : ScriptableObject
{
    public RepairItemList repairItemList = new RepairItemList();
    public bool isUpdated;

    private void OnDisable()
    {
        isUpdated = false;
        PlayerPrefs.SetString("RepairStorage", JsonUtility.ToJson(repairItemList));
    }

    /// <summary>
    /// Starts an empty list tagged with the current game ID.
    /// </summary>
    public void Create()
    {
        repairItemList.repairItems.Clear();
        repairItemList.localID = GameManager.currentID;
        isUpdated = true;
    }

    public void Init(string _json)
    {
        // Overwrites the existing list object in place with the JSON fields.
        JsonUtility.FromJsonOverwrite(_json, repairItemList);
        isUpdated = true;
    }

    /// <summary>
    /// List.Find returns null when no entry matches; the fallback empty item is returned only when
    /// an exception is thrown.
    /// </summary>
    public RepairItem GetRepairItem(int _floorIndex, int _cellIndex)
    {
        try
        {
            return repairItemList.repairItems.Find(someItem => someItem.floorIndex == _floorIndex && someItem.cellIndex == _cellIndex);
        }
        catch (System.Exception exp)
        {
            Debug.LogError(exp.Message);
            return new RepairItem();
        }
    }

    public void AddToStorage(RepairItem _repairItem)
    {
        RepairItem repairPart = repairItemList.repairItems.Find(someItem => someItem.floorIndex == _repairItem.floorIndex && someItem.cellIndex == _repairItem.cellIndex);

        if (repairPart == null)
        {
            repairItemList.repairItems.Add(_repairItem);
        }
        else
        {
            // An existing entry for the same cell stays in the list and takes over the new parts
            // list reference.
            repairPart.repairParts = _repairItem.repairParts;
        }
    }

    public void RemoveFromStorage(RepairItem _repairItem)
    {
        RepairItem repairPart = repairItemList.repairItems.Find(someItem => someItem.floorIndex == _repairItem.floorIndex && someItem.cellIndex == _repairItem.cellIndex);

        if (repairPart != null)
            repairItemList.repairItems.Remove(repairPart);
    }

    public void RemoveFromStorage(int _floor, int _cell)
    {
        RepairItem repairPart = repairItemList.repairItems.Find(someItem => someItem.floorIndex == _floor && someItem.cellIndex == _cell);

        if (repairPart != null)
            repairItemList.repairItems.Remove(repairPart);
    }
}

[System.Serializable]
public class RepairItemList
{
    public string localID;
    public List<RepairItem> repairItems;
}

[System.Serializable]
public class RepairItem
{
    public int floorIndex;
    public int cellIndex;
    public List<RepairPart> repairParts;

    /// <summary>
    /// The default entry points at floor 0, cell 0 with an empty parts list.
    /// </summary>
    public RepairItem()
    {
        floorIndex = 0;
        cellIndex = 0;
        repairParts = new List<RepairPart>();
    }

    public RepairItem(int _floorIndex, int _cellIndex, List<RepairPart> _repairParts)
    {
        floorIndex = _floorIndex;
        cellIndex = _cellIndex;
        repairParts = _repairParts;
    }

    public void AddPart(int _id, int _count)
    {
        repairParts.Add(new RepairPart(_id, _count));
    }
}

[System.Serializable]
public class RepairPart
{
    public int id;
    public int count;

    /// <summary>
    /// Pairs a part id with a count.
    /// </summary>
    public RepairPart(int _id, int _count)
    {
        id = _id;
        count = _count;
    }
}
