/*
 * Bag item that passes its extra slot count and the apply-or-remove flag to the player's inventory
 * after base stats.
 */
using System;

[Serializable]
public class BagItemInfo : BaseItemInfo
{
    public int additionalSlots;

    public override void ApplyStats(PlayerStatsSO playerStats, bool isPositive)
    {
        base.ApplyStats(playerStats, isPositive);
        playerStats.ChangeInventory(additionalSlots, isPositive);
    }
    public override DisplayItemStatus DisplayItem()
    {
        return DisplayItemStatus.Nothing;
    }
}
