/*
 * Builds an inventory slot list from text saved in PlayerPrefs under a key. A list of maxSize
 * blank slots is made first. Saved slots overwrite positions from the start and have their item
 * definition linked again by id from the storage. When no save exists, the first availableSize
 * slots are marked available.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public static class InventoryController
{
    public static List<InventorySlot> LoadInventory(ItemsStorage storage, string key, int maxSize, int availableSize, InventorySlotsType loadType)
    {

        string json = PlayerPrefs.GetString(key, string.Empty);
		
		List<InventorySlot> items = InitInventorySlots(maxSize);

		// The storage is loaded before the id lookups so that its Items list is filled.
		storage.LoadData();

        if (json != string.Empty)
        {
			
			AllSlotData data = JsonUtility.FromJson<AllSlotData>(json);
			for (int i = 0; i < data.slotsData.Length; i++)
			{
				// Slots restored from JSON replace the blank ones, so their Index, SlotType and
				// available flag come from the save; slots past the saved count stay blank.
				items[i] = JsonUtility.FromJson<InventorySlot>(data.slotsData[i].slotInfo);
				var info = storage.Items.FirstOrDefault(item => item.Id == data.slotsData[i].itemID);
				// An unknown id is only logged, and the slot keeps whatever ItemInfo the JSON
				// produced.
				if (info != null)
				{
					items[i].ItemInfo = info;
				}
				else
				{
					Debug.Log("item with id: " + data.slotsData[i].itemID + " doesnt exist in storage");
				}
            }
        }
        else
        {
            Debug.Log("Creating empty inventory with zero slots");

            // With no save, maxSize 10 and availableSize 4 make slots 0 to 3 available and slots 4
            // to 9 unavailable.
            for (int i = 0; i < items.Count; i++)
            {
                items[i].available = (i < availableSize);
            }
        }

        return items;
    }

    public static List<InventorySlot> InitInventorySlots(int maxSize)
    {
        var items = new List<InventorySlot>();
        // Each blank slot gets its list position as Index and accepts the AllSlotType mask.
        for (int i = 0; i < maxSize; i++)
        {
            items.Add(new InventorySlot());
            items[i].Index = i;
            items[i].SlotType = Inventory.AllSlotType;
        }

        return items;
    }
}
