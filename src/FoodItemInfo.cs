using System;
using UnityEngine;

/// <summary>
/// Something to eat or drink: stackable, shown as a count. Eating one adds its satiety, thirst and
/// hp to the player; a negative value takes away instead.
/// </summary>
[Serializable]
public class FoodItemInfo : BaseItemInfo
{
    public int satiety;
    public int thirst;
    public int hp;

    /// <summary>
    /// PlayerStatsSO takes a positive value as a loss, so the gains are passed with their sign
    /// turned.
    /// </summary>
    public void AddStats(PlayerStatsSO playerStats)
    {
        if (satiety != 0)
            playerStats.ChangeSatiety(-satiety);
        if (thirst != 0)
            playerStats.ChangeThirst(-thirst);
        if (hp != 0)
            playerStats.CahngeHP(-hp, Name);
    }

    public override DisplayItemStatus DisplayItem()
    {
        return DisplayItemStatus.CountOnly;
    }
}
