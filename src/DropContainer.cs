/*
 * Fills a container's fixed set of 32 inventory slots with items that are randomly generated,
 * built from stored collections, or restored from saved data. Candidates come from dropList, which
 * Start can rebuild from lootStorage by lootKey, or straight from lootStorage's collection for
 * that key. Each candidate ID is looked up in storage.Items to get its item info. Slots must exist
 * before they are written: GenerateLoot expects InitSlots to have run, while the other generators
 * call it themselves and discard earlier contents. Every slot calls back GetSource to learn
 * lootKey, and CheckForDestroy hides the object once every slot is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DropContainer : MonoBehaviour
{
    public ItemsStorage storage;
    public LootStorage lootStorage;
    public string lootKey;
    public bool isVisible;
    public int lootSize;
    public int maxLootSize; 
    public int minLootSize;
    public int tmpSize;
    /// <summary>
    /// Number of slots InitSlots creates; the generators write slots by index within this range.
    /// </summary>
    private const int boxMaxSize = 32;
    /// <summary>
    /// Slots with an index below this value start out available in InitSlots.
    /// </summary>
    private int availableSize;
    public bool isGenerated;
    public bool sendEquipment;
    public event EventHandler boxIsEmpty;

    public List<DropItem> dropList = new List<DropItem>();

    public DropList basicItems;
    public DropList questsItems;
    public DropList bonusItems;

    [HideInInspector]
    public List<InventorySlot> loot;

    private void Start()
    {
        // When lootStorage is set, the drop list filled in the inspector is replaced by the stored
        // one before any generation runs.
        GetLootFromStorage();
    }

    public void GetLootFromStorage()
    {
        if (lootStorage == null) return;
        var possibleLoot = lootStorage.GetPossibleLoot(lootKey);
        dropList = new List<DropItem>();
        for (int j = 0; j < possibleLoot.Count; j++)
        {
            // Only the item ID is copied over; every other DropItem value comes from its
            // constructor.
            dropList.Add(new DropItem(possibleLoot[j].itemID));
        }
    }

    public void InitSlots()
    {
        loot = new List<InventorySlot>();
        for (int i = 0; i < boxMaxSize; i++)
        {
            loot.Add(new InventorySlot());
            loot[i].Index = i;
            loot[i].SlotType = Inventory.AllSlotType;
            // For example, with availableSize 5, slots 0 to 4 are available and slots 5 to 31 are
            // not.
            loot[i].available = (i < availableSize) ? true: false;
            // Each slot can ask which container it came from; the answer is lootKey.
            loot[i].getSource += GetSource;
        }
    }

    public string GetSource()
    {
        return lootKey;
    }

    /// <summary>
    /// Restores saved contents over fresh slots. Each saved slot is rebuilt from JSON, then its
    /// item info is looked up again by ID, its slot type is reset to the generic type, and it
    /// reports this container as its source again.
    /// </summary>
    public void InitSlots(AllSlotData _slots)
    {
        InitSlots();
        if (_slots.slotsData.Length > 0)
        {
                for(int i = 0; i < _slots.slotsData.Length; i++)
                {
                    loot[i] = JsonUtility.FromJson<InventorySlot>(_slots.slotsData[i].slotInfo);
                    // If no stored item has the saved ID, the slot keeps whatever item info the
                    // JSON produced.
                    BaseItemInfo itemInfo = storage.Items.FirstOrDefault(item => item.Id == _slots.slotsData[i].itemID);
                    if (itemInfo != null)
                    {
                        loot[i].ItemInfo = itemInfo;
                    }
                    loot[i].SlotType = Inventory.AllSlotType;
                    loot[i].getSource += GetSource;
                }
        }
        
    }
    public void GenerateLoot()
    {
        int index = 0;
        // Items are reloaded before lookup, and loot must already hold slots, because this method
        // never calls InitSlots.
        storage.LoadData();
        for (int i = 0; i < dropList.Count; i++)
        {
            // The int overload gives 0 to 100 inclusive, so a chance of 25 passes on 26 of the 101
            // values. Passing entries fill slots in order, and index advances only when the item
            // is found.
            float rnd = UnityEngine.Random.Range(0, 101);
            if (rnd <= dropList[i].chance)
            {
                var item = storage.Items.FirstOrDefault(info => info.Id == dropList[i].itemID);
                if (item != null)
                {
                    loot[index].available = true;
                    loot[index].ItemInfo = item;
                    // Equipment branch: the type has no stackable bits, no Bag bit, and is not
                    // zero. The min and max amounts act as a durability percent, so a roll of 80
                    // with a maxDurability of 50 gives 40.
                    if ((item.InventorySlotType & Inventory.StackableSlotType) == 0 && (item.InventorySlotType & InventorySlotType.Bag) == 0 && item.InventorySlotType != 0)
                    {
                        int durabilityPercent = UnityEngine.Random.Range(dropList[i].minAmount, dropList[i].maxAmount + 1);
                        loot[index].currentDurability = durabilityPercent * ((EquipmentItemInfo)loot[index].ItemInfo).maxDurability /100f;
                        loot[index].CurrentCount = 1;
                    }
                    else if ((item.InventorySlotType & InventorySlotType.Bag) == 0)
                    {
                        loot[index].currentDurability = 1f;
                        loot[index].CurrentCount = UnityEngine.Random.Range(dropList[i].minAmount, dropList[i].maxAmount + 1);
                    }
                    else
                    {
                        loot[index].currentDurability = 1f;
                        loot[index].CurrentCount = 1;
                    }
                    index++;
                }
                else
                {
                    Debug.Log("Item not found");
                }
            }
        }
    }

    public void GenerateNewLoot()
    {
        InitSlots();
        List<int> lootIDs = GetItemsIDs();
        // The result keeps dropList order, so slot i matches the i-th picked entry. An ID listed
        // twice in dropList fills two slots.
        List<DropItem> GeneratedLoot = dropList.Where(drop => lootIDs.Contains(drop.itemID)).ToList();
        for (int i = 0; i < GeneratedLoot.Count; i++)
        {
            var item = storage.Items.FirstOrDefault(info => info.Id == GeneratedLoot[i].itemID);
            if (item != null)
            {
                loot[i].available = true;
                loot[i].ItemInfo = item;
                if ((item.InventorySlotType & Inventory.StackableSlotType) == 0 && (item.InventorySlotType & InventorySlotType.Bag) == 0 && item.InventorySlotType != 0 && item.InventorySlotType != InventorySlotType.Story)
                {
                    int durabilityPercent = UnityEngine.Random.Range(GeneratedLoot[i].minAmount, GeneratedLoot[i].maxAmount + 1);
                    loot[i].currentDurability = durabilityPercent * ((EquipmentItemInfo)loot[i].ItemInfo).maxDurability / 100f;
                    loot[i].CurrentCount = 1;
                }
                else if ((item.InventorySlotType & InventorySlotType.Bag) == 0 && item.InventorySlotType != InventorySlotType.Story)
                {
                    loot[i].currentDurability = 1f;
                    loot[i].CurrentCount = UnityEngine.Random.Range(GeneratedLoot[i].minAmount, GeneratedLoot[i].maxAmount + 1);
                }
                else
                {
                    loot[i].currentDurability = 1f;
                    loot[i].CurrentCount = 1;
                }
            }
            else
            {
                Debug.Log("Item not found");
            }
        }
    }

    public List<int> GetItems()
    {
        List<int> items = new List<int>();

        return items;
    }

    /// <summary>
    /// Entries with a negative chance are always included. Weighted picks happen only when no entry
    /// has a chance of zero and enough distinct positive-entry IDs, not already guaranteed, exist
    /// for the rolled size.
    /// </summary>
    public List<int> GetItemsIDs()
    {
        List<int> items = new List<int>();
        List<DropItem> guaranteedLoot = dropList.Where(l => l.chance < 0).ToList();
        for (int i = 0; i < guaranteedLoot.Count; i++)
        {
            items.Add(guaranteedLoot[i].itemID);
        }

        if (GetChanses() == 0)
        {
            return items;
        }
        // The int overload with max + 1 makes maxLootSize itself a possible size.
        int itemSize = UnityEngine.Random.Range(minLootSize, maxLootSize + 1);
        int counter = 0;
        if (dropList.Any(l => l.chance == 0) || dropList.Where(l => l.chance > 0 && !items.Contains(l.itemID)).Select(l => l.itemID).Distinct().Count() < itemSize)
        {
            return items;
        }
        // A repeated ID is redrawn without counting, so the loop ends only after itemSize new IDs
        // are added. The distinct-ID check above ensures that many exist.
        while (counter < itemSize)
        {
            int id = GetItemID();
            if (items.Contains(id))
            {
                continue;
            }
            else
            {
                counter++;
                items.Add(id);
            }

        }

        return items;
    }

    /// <summary>
    /// Roulette pick over the positive-chance entries: with chances 10 and 30 the sum is 40; a roll
    /// of 25 exceeds 10, drops to 15, which is within 30, so the second ID wins. Returns -1 when no
    /// entry is reached, for example when no chance is positive.
    /// </summary>
    public int GetItemID()
    {
        float maxValue = GetChanses();
        float rnd = UnityEngine.Random.Range(0, maxValue);
        List<DropItem> roundItems = dropList.Where(dr => dr.chance > 0).ToList();
        for (int i = 0; i < roundItems.Count; i++)
        {
            if (rnd <= roundItems[i].chance)
            {
                return roundItems[i].itemID;
            }
            rnd -= roundItems[i].chance;
        }
        return -1;
    }

    /// <summary>
    /// Only positive chances are summed, so guaranteed (negative) and zero entries never widen the
    /// roll range.
    /// </summary>
    public float GetChanses()
    {
        float summ = 0;
        List<DropItem> roundItems = dropList.Where(d => d.chance > 0).ToList();
        for (int i = 0; i < roundItems.Count; i++)
        {
            summ += roundItems[i].chance;
        }
        return summ;
    }

    public void CheckForDestroy()
    {
        // A slot counts as empty when it holds the noItemId marker.
        if (loot.All(Item => Item.ItemID == InventorySlot.noItemId))
        {
            gameObject.SetActive(false);
        }
        // The event fires on every call, whether or not the box was just hidden.
        if(boxIsEmpty != null)
        {
            boxIsEmpty(this, new EventArgs());
        }
    }

    public bool LootIsEmpty()
    {
        return loot.All(Item => Item.ItemID == InventorySlot.noItemId);
    }

    /// <summary>
    /// A new list is returned, holding basic, then quest, then bonus entries, so changing it leaves
    /// the three sources untouched.
    /// </summary>
    public List<DropItem> GetLoot()
    {
        List<DropItem> dropItems = new List<DropItem>();
        dropItems.AddRange(basicItems.loot);
        dropItems.AddRange(questsItems.loot);
        dropItems.AddRange(bonusItems.loot);
        return dropItems;
    }
    public void GenerateLootByCollections()
    {
        InitSlots();
        // Entry i goes to slot i. An entry whose ID is missing from storage leaves its slot empty,
        // so later entries keep their own index.
        List<LootNamespace.Item> items = lootStorage.GetItems(lootKey);
        for (int i = 0; i < items.Count; i++)
        {
            var item = storage.Items.FirstOrDefault(info => info.Id == items[i].itemID);
            if (item != null)
            {
                loot[i].available = true;
                loot[i].ItemInfo = item;
                if ((item.InventorySlotType & Inventory.StackableSlotType) == 0 && (item.InventorySlotType & InventorySlotType.Bag) == 0 && item.InventorySlotType != 0 && item.InventorySlotType != InventorySlotType.Story)
                {
                    // The float overload can return any value from minValue to maxValue, both
                    // included.
                    float durabilityPercent = UnityEngine.Random.Range(items[i].minValue, items[i].maxValue);
                    loot[i].currentDurability = durabilityPercent * ((EquipmentItemInfo)loot[i].ItemInfo).maxDurability / 100f;
                    loot[i].CurrentCount = 1;
                }
                else if ((item.InventorySlotType & InventorySlotType.Bag) == 0 && item.InventorySlotType != InventorySlotType.Story)
                {
                    loot[i].currentDurability = 1f;
                    // The bounds are truncated first, so minValue 2.7 and maxValue 4.2 give a
                    // count of 2, 3 or 4.
                    loot[i].CurrentCount = UnityEngine.Random.Range((int)items[i].minValue, (int)items[i].maxValue + 1);
                }
                else
                {
                    loot[i].currentDurability = 1f;
                    loot[i].CurrentCount = 1;
                }
            }
        }
    }
}
