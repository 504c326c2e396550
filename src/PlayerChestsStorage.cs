/*
 * Keeps the player's chests in a list and turns them into JSON and back for saving. Init rebuilds
 * every OneChest from a ChestsList whose entries each hold a nested JSON string of slot data. Save
 * rebuilds those entries from the live list. Each chest is keyed by floor and cell index, the same
 * pair the ship deck uses. Init reads each chest's tech level from playerShipStuffStorageSO.decks,
 * so the decks must already be loaded when it runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Technogies/Create PlayerChestsStorage", fileName = "PlayerChestsStorage")]
public class PlayerChestsStorage : ScriptableObject
{
    /// <summary>
    /// Item lookup handed to every OneChest that is created here.
    /// </summary>
    public ItemsStorage storage;
    /// <summary>
    /// Live chests; Init clears and refills this list, and Save reads it.
    /// </summary>
    public List<OneChest> playerChests;
    public OneChest currentChest;
    public ChestsList chestsList = new ChestsList();

    public PlayerShipStuffStorage playerShipStuffStorageSO;
    /// <summary>
    /// Set by Create and Init after a load or a new game, and reset when the asset is disabled.
    /// </summary>
    public bool isUpdated = false;
    private void OnDisable()
    {
        isUpdated = false;
    }
    /// <summary>
    /// Starts a fresh chest list for the current save id without loading any JSON; existing chests
    /// stay as they are.
    /// </summary>
    public void Create()
    {
        chestsList.localID = GameManager.currentID;
        isUpdated = true;
    }


    /// <summary>
    /// Clears the current chest first, so no reference to an old chest survives the reload.
    /// </summary>
    public void Init(string _json)
    {
        currentChest = null;
        chestsList = JsonUtility.FromJson<ChestsList>(_json);
        // The stored id is replaced with the running one, so a later Save writes
        // GameManager.currentID whatever the JSON held.
        chestsList.localID = GameManager.currentID;
        playerChests.Clear();
        if (chestsList.chestSaves.Count > 0)
        {
            for (int i = 0; i < chestsList.chestSaves.Count; i++)
            {
                // chestData is a second JSON string inside the outer one, so each chest's slots
                // are parsed on their own.
                AllSlotData slots = JsonUtility.FromJson<AllSlotData>(chestsList.chestSaves[i].chestData);
                playerChests.Add(
                    new OneChest(chestsList.chestSaves[i].floorIndex,
                    chestsList.chestSaves[i].cellIndex,
                    slots,
                    storage,
                    playerShipStuffStorageSO.decks.shipFloors[chestsList.chestSaves[i].floorIndex].floorCells[chestsList.chestSaves[i].cellIndex].techLevel));
            }
        }
        isUpdated = true;
    }

    /// <summary>
    /// Adds a chest for a newly built cell; unlike Init it is given no saved slot data.
    /// </summary>
    public void AddChest(int _floor, int _index, int _level)
    {
        playerChests.Add(new OneChest(_floor, _index, storage,_level));
    }
    /// <summary>
    /// A missing chest is ignored, so callers can clear any cell, chest or not.
    /// </summary>
    public void RemoveChest(int _floor, int _index)
    {
        OneChest chest = playerChests.Find(someChest => someChest.floorIndex == _floor && someChest.cellIndex == _index);
        if (chest != null)
        {
            playerChests.Remove(chest);
        }
    }
    /// <summary>
    /// Moves the chest's key to a new cell on the same floor; the chest object and its items stay
    /// the same.
    /// </summary>
    public void Replace(int _floor, int _cellOld, int _cellNew)
    {
        playerChests.FirstOrDefault(someChest => someChest.floorIndex == _floor && someChest.cellIndex == _cellOld).cellIndex = _cellNew;
    }
    /// <summary>
    /// Raises the stored level by one before UpgradeChest runs, so the chest upgrades with its new
    /// level.
    /// </summary>
    public void Upgrade(int _floor, int _index)
    {
        OneChest chest = playerChests.Find(someChest => someChest.floorIndex == _floor && someChest.cellIndex == _index);
        if (chest != null)
        {
            chest.level += 1;
            chest.UpgradeChest();
        }
    }
    public void SetCurrentChest(OneChest _current)
    {
        currentChest = _current;
    }


    /// <summary>
    /// Rebuilds chestSaves from scratch on each call, so removed chests drop out of the output.
    /// Each slot is stored as its own JSON plus its item id, then wrapped in AllSlotData. This is
    /// the same nested format Init parses.
    /// </summary>
    public string Save()
    {
        chestsList.chestSaves.Clear();
        for (int i = 0; i < playerChests.Count; i++)
        {

            List<SlotData> slotData = new List<SlotData>();
            foreach (var slot in playerChests[i].inventorySlots)
            {
                var data = JsonUtility.ToJson(slot);
                int id = slot.ItemID;
                slotData.Add(new SlotData(data, id));
            }
            AllSlotData allSlotData = new AllSlotData();
            allSlotData.slotsData = slotData.ToArray();
            allSlotData.localID = GameManager.currentID;
            chestsList.chestSaves.Add(new ChestSave(playerChests[i].floorIndex, playerChests[i].cellIndex, JsonUtility.ToJson(allSlotData)));



        }
        return JsonUtility.ToJson(chestsList);
    }
   

}

[System.Serializable]
public class ChestsList
{
    public string localID;
    public List<ChestSave> chestSaves = new List<ChestSave>();

}
/// <summary>
/// One saved chest: its floor and cell key plus the JSON of its AllSlotData.
/// </summary>
[System.Serializable]
public class ChestSave
{
    public int floorIndex;
    public int cellIndex;
    public string chestData;

    public ChestSave(int _floor, int _index, string _data)
    {
        floorIndex = _floor;
        cellIndex = _index;
        chestData =_data;
    }
}
