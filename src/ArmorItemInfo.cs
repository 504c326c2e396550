/*
 * Armor equipment that adds armor, movement speed and food and water decrement changes on top of
 * the base equipment stats. One sign flag either applies these values or reverses them, and armor
 * and speed are reported as display pairs.
 */
using UnityEngine;

[System.Serializable]
public class ArmorItemInfo : EquipmentItemInfo
{
    public int armor;
    public float movementSpeed;
    public int foodDecrement;
    public int waterDecrement;

    public override void ApplyStats(PlayerStatsSO playerStats, bool isPositive)
    {
        base.ApplyStats(playerStats, isPositive);

        // With isPositive false the sign is -1, so the same values undo an earlier positive call,
        // e.g. armor 5 adds 5 and later removes 5.
        int sign = isPositive ? 1 : -1;

        playerStats.ChangeArmor(sign * armor);
        playerStats.ChangeMoveSpeed(sign * movementSpeed);
        playerStats.ChangeFoodDecrement(sign * foodDecrement);
        playerStats.ChangeWaterDecrement(sign * waterDecrement);
    }

    public override string[] GetStats()
    {
        string movementSpeedSign = (movementSpeed > 0) ? "+" : string.Empty;

        // Alternates label keys and values. Only a positive speed gets a '+', because negative
        // values already carry '-' from ToString, e.g. 10 gives "+10%".
        return new string[] { "_craft_armor", armor.ToString(), "_craft_movement_speed", movementSpeedSign + movementSpeed.ToString() + "%" };
    }
}
