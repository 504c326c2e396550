/*
 * Abstract base for item data that holds identity, stack size, slot and type, with virtual hooks
 * whose defaults apply no stats, display nothing, report an empty stat array and return full
 * durability.
 */
using UnityEngine;

[System.Serializable]
public abstract class BaseItemInfo
{
    public string Name;
    public int Id;
    public int MaxInStack;
    public InventorySlotType InventorySlotType;
    public ItemType itemType; 

    public virtual void ApplyStats(PlayerStatsSO playerStats, bool isPositive) { }
    public virtual DisplayItemStatus DisplayItem()
    {
        return DisplayItemStatus.Nothing; 
    }

    public virtual string[] GetStats()
    {
        return new string[0] { }; 
    }

    public virtual float GetDurability()
    {
        return 1f; 
    }
}
