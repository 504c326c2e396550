/*
 * Equipment item info that carries a maximum durability and a per-use decrement, shows a
 * durability slider, and reports maxDurability as its durability.
 */
using UnityEngine;

[System.Serializable]
public abstract class EquipmentItemInfo : BaseItemInfo
{
    // Params
    public float maxDurability;
    public float durabilityDecrement;

    // Methods
    public override void ApplyStats(PlayerStatsSO playerStats, bool isPositive)
    {
        // Adds nothing to the base stat handling.
        base.ApplyStats(playerStats, isPositive);
    }

    public override DisplayItemStatus DisplayItem()
    {
        return DisplayItemStatus.SliderOnly;
    }

    public override float GetDurability()
    {
        return maxDurability;
    }
}
