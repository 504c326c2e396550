/*
 * Ammo item whose damage is added to player attack when applied and subtracted when removed, after
 * base stats.
 */
using System;
using UnityEngine;

[Serializable]
public class AmmoItemInfo : ResourceItemInfo
{
    public int damage;
    public AmmoType ammoType;

    public override void ApplyStats(PlayerStatsSO playerStats, bool isPositive)
    {
        base.ApplyStats(playerStats, isPositive);
        playerStats.ChangeAttack(isPositive ? damage : -damage);
    }
}
