/*
 * Serializable drop entry whose constructor defaults to an amount of exactly one and a zero
 * chance.
 */
using System;

[Serializable]
public class DropItem
{
    public int itemID;
    public int minAmount;
    public int maxAmount;
    public float chance;

    public DropItem(int itemID = 0)
    {
        this.itemID = itemID;
        minAmount = 1;
        maxAmount = 1;
        chance = 0f;
    }
}
