/*
 * Weapon stats on top of equipment info. Equipping and unequipping apply the same deltas with
 * opposite sign, and GetStats feeds the description panel.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponItemInfo : EquipmentItemInfo
{
    public InstrumentType instrumentType;
    public AmmoType requireAmmoType;
    public AttackAnimation attackAnimation;
    public float attackDistance;
    public int damage;
    public float attackSpeed;

    public int armor;

    public override void ApplyStats(PlayerStatsSO playerStats, bool isPositive)
    {
        base.ApplyStats(playerStats, isPositive);
       // A sign of +1 when equipping and -1 when unequipping makes a pair of calls cancel.
       // Unequipping resets the instrument and attack animation to Hand.
       int effect = isPositive ? 1 : -1;
       playerStats.ChangeAttackRange(effect * attackDistance);
       playerStats.ChangeAttack(effect * damage);
       playerStats.ChangeAttackSpeed(effect * attackSpeed);
       playerStats.ChangeArmor(effect * armor);
        if (isPositive)
        {
           playerStats.instrumentType = InstrumentType.Hand | instrumentType;
           playerStats.SetAttackAnimation(attackAnimation);
        }
        else
        {
           playerStats.instrumentType = InstrumentType.Hand;
           playerStats.SetAttackAnimation(AttackAnimation.Hand);
        }
    }

    public override string[] GetStats() {
        
        // Damage is shown with PlayerManager.PlayerDefaultAttack added. Speed is shown as a
        // percent with a plus for non-negative values, so 0.25 becomes "+25%".
        string speedOper = attackSpeed >= 0 ? "+" : string.Empty;
        return new string[] {
            "_craft_damage" , (damage+ PlayerManager.PlayerDefaultAttack).ToString(),
            "_craft_attack_speed" , speedOper + (attackSpeed * 100f).ToString()+"%",
        };
    }
}
