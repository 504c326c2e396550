/*
 * Keeps the items a dead player leaves behind, and where they lie: a fixed grid of slots plus a
 * position and a scene name. Loading builds blank slots and fills them from saved JSON, linking
 * item definitions again through the items storage. It then sorts filled slots ahead of empty
 * ones, renumbers them and connects every slot to the inventory. GetSaveString writes the slots
 * back as JSON, and GetDataToSave adds the position, the scene name and a local id.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class PlayerLootData : AllSlotData
{
    public Vector3 position;
    public string sceneName;
}

[CreateAssetMenuAttribute(fileName = "PlayerLoot", menuName = "Inventory/Create PlayerLoot")]
public class PlayerLoot : ScriptableObject
{
    public static string saveKey = "PlayerLoot";
    /// <summary>
    /// Row width; the total slot count is rounded up to a multiple of this value.
    /// </summary>
    public static int lineLenght = 4;
    
    public ItemsStorage itemsStorage;
    [HideInInspector]
    public List<InventorySlot> items;
    public Inventory inventory;
    public string saveString;

    public string sceneName;

    public Vector3 position;

    public void InitSO()
    {
        LoadData();
    }

    /// <summary>
    /// Reads the saveString field; when the text has no slotsData, every slot stays blank, but
    /// position and sceneName are still overwritten with the defaults of a new PlayerLootData.
    /// </summary>
    private void LoadData()
    {
        
         InitSlots();
        
        PlayerLootData data = new PlayerLootData();
        JsonUtility.FromJsonOverwrite(saveString, data);
        if (data.slotsData != null)
        {
            
            for (int i = 0; i < data.slotsData.Length; i++)
            {
                items[i] = JsonUtility.FromJson<InventorySlot>(data.slotsData[i].slotInfo);
                var info = itemsStorage.Items.FirstOrDefault(item => item.Id == data.slotsData[i].itemID);
                // An unknown id keeps the deserialized ItemInfo, and unlike InventoryController
                // nothing is logged.
                if (info != null)
                {
                    items[i].ItemInfo = info;
                }
            }

        }

        position = data.position;
        sceneName = data.sceneName;
        
        // Slots are sorted by descending id, so empty slots with id -1 come after any slot whose
        // item id is non-negative.
        items = items.OrderByDescending(i => i.ItemID).ToList();         
        // Runs after the sort so that each Index matches the new order.
        SetSlotsParameters();
    }
    
    public void LoadData(string data)
    {
        
        InitSlots();
        
        // With an empty string the slots stay blank, and sceneName and position keep their earlier
        // values.
        if (data != string.Empty)
        {
            PlayerLootData allSlotData = new PlayerLootData();
            JsonUtility.FromJsonOverwrite(data, allSlotData);
            
            for (int i = 0; i < allSlotData.slotsData.Length; i++)
            {
                
                items[i] = JsonUtility.FromJson<InventorySlot>(allSlotData.slotsData[i].slotInfo);
                var info = itemsStorage.Items.FirstOrDefault(item => item.Id == allSlotData.slotsData[i].itemID);
                if (info != null)
                {
                    items[i].ItemInfo = info;
                }
            }
            sceneName = allSlotData.sceneName;
            position = allSlotData.position;
        }
        
        items = items.OrderByDescending(i => i.ItemID).ToList();        
        
        SetSlotsParameters();
    }

    private void InitSlots()
    {
        var allSlots = Inventory.MaxInventorySize + Inventory.EquipmentSize;
        // For example, a total of 22 would become 24 with a row width of 4.
        while (allSlots % lineLenght != 0)
        {
            allSlots++;
        }
        
        items = new List<InventorySlot>();
        for (int i = 0; i < allSlots; i++)
        {
            items.Add(new InventorySlot());
        }
    }

    private void SetSlotsParameters()
    {
        for (int i = 0; i < items.Count; i++)
        {
            // Only slots that hold an item are available, so a swap or merge into an empty slot
            // fails IsSlotsValid.
            items[i].available = !(items[i].ItemID == InventorySlot.noItemId); 
            items[i].Index = i;
            items[i].SlotType = Inventory.AllSlotType;
            // Every slot forwards merge requests to the linked inventory and names this loot as
            // its source.
            items[i].SlotEvent += inventory.OperateWithSlots;
            items[i].getSource += GetSource;
        }
    }

    private void Save()
    {
        AllSlotData allSlotData = new AllSlotData();
        List<SlotData> slotsData = new List<SlotData>();
        for (int i = 0; i < items.Count; i++)
        {
            slotsData.Add(new SlotData(JsonUtility.ToJson(items[i]), items[i].ItemID));
        }

        allSlotData.slotsData = slotsData.ToArray();
    }

    /// <summary>
    /// Writes only the slots, without position or scene name.
    /// </summary>
    public string GetSaveString()
    {
        AllSlotData allSlotData = new AllSlotData();
        List<SlotData> slotsData = new List<SlotData>();
        for (int i = 0; i < items.Count; i++)
        {
            slotsData.Add(new SlotData(JsonUtility.ToJson(items[i]), items[i].ItemID));
        }

        allSlotData.slotsData = slotsData.ToArray();
        return JsonUtility.ToJson(allSlotData);
    }

    public string GetDataToSave(string localID)
    {
        PlayerLootData allSlotData = new PlayerLootData();
        List<SlotData> slotsData = new List<SlotData>();
        for (int i = 0; i < items.Count; i++)
        {
            slotsData.Add(new SlotData(JsonUtility.ToJson(items[i]), items[i].ItemID));
        }

        allSlotData.slotsData = slotsData.ToArray();
        // The full record needed to restore this loot, including where it lies.
        allSlotData.localID = localID;
        allSlotData.position = position;
        allSlotData.sceneName = sceneName;
        return JsonUtility.ToJson(allSlotData);
    }

    public bool HaveItems()
    {
        return items.Any(i => i.ItemID != InventorySlot.noItemId);
    }

    /// <summary>
    /// Empties every slot, but the slots themselves, their available flags and their event
    /// subscriptions stay as they were.
    /// </summary>
    public void ClearData()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].ClearSlot();
        }

        position = Vector3.zero;
        sceneName = string.Empty;
    }
    public string GetSource()
	{
		return "Dead Player";
	}
}
