/*
 * Holds one inventory position: an item definition, a stack count, a durability value, and flags
 * for whether the slot is usable and which slot types it accepts. Static helpers move contents
 * between two slots, either by swapping them or by stacking equal items up to MaxInStack, after
 * checking availability and type masks. Value changes are announced through OnSomeValuesChanged.
 * Merge requests are announced through SlotEvent for the owning container to handle.
 */
using System;
using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;


[System.Serializable]
public class InventorySlot
{
	
	//Held Item Atributes
	
	public int Index, CurrentCount;
	public float currentDurability;
	public bool available;
    public InventorySlotType SlotType;


	/// <summary>
	/// Null means the slot is empty; the id, name, type and display properties then fall back to
	/// fixed values.
	/// </summary>
	[SerializeField] public BaseItemInfo ItemInfo;

	/// <summary>
	/// Sentinel id and name that an empty slot reports.
	/// </summary>
	public static int noItemId = -1;
	public static string noItemName = "null";
    public event EventHandler SlotEvent;
    public event EventHandler OnSomeValuesChanged;
    /// <summary>
    /// Optional callback that names where the contents come from; without it, GetSource returns
    /// "null".
    /// </summary>
    public event GetSource getSource;

	public InventorySlot()
	{
	    
	}
	public bool IsEmpty  => this.ItemInfo == null;
	public bool IsFullStack
	{
		get
		{
			if (!this.IsEmpty)
				return this.CurrentCount >= this.ItemInfo.MaxInStack;
			return false;
		}
	}

	public bool IsMaxStuck => this.ItemInfo != null && this.CurrentCount >= ItemInfo.MaxInStack;

	/// <summary>
	/// count is both input and output: on overflow it is set to the part that did not fit. For
	/// example, with max 20, current 15 and count 10, the slot ends at 20 and count becomes 5. If
	/// everything fits, count keeps its input value. An empty slot ignores the call.
	/// </summary>
	public void AddToStack(ref int count)
	{
		if (this.IsEmpty)
			return;
		this.CurrentCount += count;
		if (this.CurrentCount <= this.ItemInfo.MaxInStack)
			return;
		count = this.CurrentCount - this.ItemInfo.MaxInStack;
		this.CurrentCount = this.ItemInfo.MaxInStack;
	}

	//External Item Atributes
	public int ItemID => ItemInfo == null ? noItemId : ItemInfo.Id;
	public string ItemName => ItemInfo == null ? noItemName : ItemInfo.Name;

	public InventorySlotType ItemSlotType => ItemInfo == null ? SlotType : ItemInfo.InventorySlotType;

	public ItemType ItemType => ItemInfo == null ? ItemType.Other : ItemInfo.itemType;

	public void ClearSlot()
	{
		ItemInfo = null;
		currentDurability = 0;
		CurrentCount = 0;
	}

	public string ToJson()
	{
		// The item id is appended after the JSON text, so an empty slot's string ends in -1.
		return JsonUtility.ToJson(this) + ItemID;
	}

	/// <summary>
	/// Exchanges count, durability and item, but each slot keeps its own Index, SlotType and
	/// available flag; both slots then raise their change event.
	/// </summary>
	public static void SwapItems(InventorySlot slot1, InventorySlot slot2)
	{
		if (!IsSlotsValid(slot1, slot2))
			return;
		int currentCount = slot1.CurrentCount;
		float Durability = slot1.currentDurability;
		BaseItemInfo itemInfo = slot1.ItemInfo;
		slot1.CurrentCount = slot2.CurrentCount;
		slot1.currentDurability = slot2.currentDurability;
		slot1.ItemInfo = slot2.ItemInfo;
		slot2.CurrentCount = currentCount;
		slot2.currentDurability = Durability;
		slot2.ItemInfo = itemInfo;
		slot1.ValuesChanged();
		slot2.ValuesChanged();
	}


	public static void StackItems(InventorySlot slot1, InventorySlot slot2)
	{

		// Only two slots that hold the same item can stack.
		if(slot1.ItemID != slot2.ItemID || slot1.ItemID == noItemId || slot2.ItemID == noItemId)  return;
		// If either side is already full, the contents are swapped instead, subject to the checks
		// in SwapItems.
		if (slot1.CurrentCount == slot1.ItemInfo.MaxInStack || slot2.CurrentCount == slot2.ItemInfo.MaxInStack)
		{
			SwapItems(slot1, slot2);
			return;
		}

		// When the total fits, slot1 is emptied into slot2; otherwise slot2 is filled and slot1
		// keeps the excess. For example, max 10 with 7 in slot1 and 6 in slot2 leaves slot2 at 10
		// and slot1 at 3.
		if (slot1.CurrentCount + slot2.CurrentCount <= slot2.ItemInfo.MaxInStack)
		{
			slot2.CurrentCount += slot1.CurrentCount;
			slot1.ClearSlot();
		}
		else
		{
			Debug.Log("Stacking with overflow");
			int count = slot2.CurrentCount + slot1.CurrentCount - slot1.ItemInfo.MaxInStack;
			slot1.CurrentCount = count;
			slot2.CurrentCount = slot1.ItemInfo.MaxInStack;
		}
		
	}

	public static void MergeSlots(InventorySlot slot1, InventorySlot slot2)
	{
		if (!IsSlotsValid(slot1, slot2))
			return;
		// Different items swap places. Equal ids, including two empty slots, go to StackItems,
		// which returns at once for empty slots.
		if (slot1.ItemID != slot2.ItemID)
		{
			SwapItems(slot1, slot2);
		}
		else
		{
			StackItems(slot1, slot2);
		}
	}


    public bool CanAddEvent(Delegate handler)
	{
		// Returns false when an equal delegate, meaning the same method and target, is already
		// subscribed to SlotEvent.
		if (SlotEvent == null) return true;
		foreach (var invocationDelegate in SlotEvent.GetInvocationList())
		{
			if (invocationDelegate == handler)
				return false;
		}
		return true;
	}

    
	public static bool IsSlotsValid(InventorySlot slot1, InventorySlot slot2)
	{
		// Both slots must be available, and each slot's SlotType mask must share a bit with the
		// other slot's item type; an empty slot's item type falls back to its own SlotType.
		return slot1.available && slot2.available && (slot2.SlotType & slot1.ItemSlotType) != 0 &&
		       (slot1.SlotType & slot2.ItemSlotType) != 0;
	}

	/// <summary>
	/// The item definition decides the display mode; an empty slot always reports NoItem.
	/// </summary>
	public DisplayItemStatus DisplayItem() => ItemInfo == null ? DisplayItemStatus.NoItem : ItemInfo.DisplayItem();

	/// <summary>
	/// This instance overload only raises SlotEvent with the other slot; the subscriber performs
	/// the actual merge.
	/// </summary>
	public virtual void MergeSlots(InventorySlot mergeWiht)
	{
		SlotEvent?.Invoke(this, new SlotEventArgs(mergeWiht));
	}

	public void ValuesChanged()
	{
		if (OnSomeValuesChanged != null)
			OnSomeValuesChanged(this, new EventArgs());
	}
    
	public string GetSource()
	{
        if (getSource != null)
        {
            return getSource();
        }
		return "null";
	}

	public static string GetItemString(InventorySlot slot)
	{
		string strItem = string.Empty;
		// Formats "{name,value}", where value is the count for stackable kinds, the durability for
		// weapons and armour, and the extra slots for a bag. Any type not listed gives an empty
		// string.
		switch(slot.ItemSlotType)
		{
            case InventorySlotType.Resource:
                strItem = "{" + slot.ItemName + "," + slot.CurrentCount.ToString() + "}";
                break;
            case InventorySlotType.Weapon:
                strItem = "{" + slot.ItemName + "," + slot.currentDurability.ToString() + "}";
                break;
            case InventorySlotType.Ammo:
                strItem = "{" + slot.ItemName + "," + slot.CurrentCount.ToString() + "}";
                break;
            case InventorySlotType.Food:
                strItem = "{" + slot.ItemName + "," + slot.CurrentCount.ToString() + "}";
                break;
            case InventorySlotType.Head:
                strItem = "{" + slot.ItemName + "," + slot.currentDurability.ToString() + "}";
                break;
            case InventorySlotType.Chest:
                strItem = "{" + slot.ItemName + "," + slot.currentDurability.ToString() + "}";
                break;
            case InventorySlotType.Pants:
                strItem = "{" + slot.ItemName + "," + slot.currentDurability.ToString() + "}";
                break;
            case InventorySlotType.Boots:
                strItem = "{" + slot.ItemName + "," + slot.currentDurability.ToString() + "}";
                break;
            case InventorySlotType.Bag:
                // The cast expects a bag's definition to be a BagItemInfo; an empty bag slot
                // prints its durability instead.
                if (slot.ItemInfo != null)
                    strItem = "{" + slot.ItemName + "," + (((BagItemInfo)slot.ItemInfo).additionalSlots).ToString() + "}";
                else 
                    strItem = "{" + slot.ItemName + "," + slot.currentDurability.ToString() + "}";
                break;
            case InventorySlotType.Story:
                strItem = "{" + slot.ItemName + "," + slot.CurrentCount.ToString() + "}";
                break;

        }

		return strItem;
	}

	public bool IsResource => ItemInfo == null ? false : (ItemInfo.InventorySlotType == InventorySlotType.Food || ItemInfo.InventorySlotType == InventorySlotType.Resource);

	public static bool CanDragAndDrop(InventorySlot from, InventorySlot to)
	{
		// Dropping onto an empty slot is always allowed. Dropping onto a food or resource slot is
		// allowed only while neither side is full. Dropping onto any other occupied slot is
		// refused. The two item ids are not compared here.
		if (to.IsEmpty)
			return true;
		if (to.IsResource)
		{
			if (to.IsMaxStuck || from.IsMaxStuck)
				return false;
			return true;
		}
		return false;
	}
}
