using System;

/// <summary>
/// One craft queue or workbench slot: what is crafted, how many, the seconds left, the slot's
/// state and the price of unlocking it.
/// </summary>
[Serializable]
public class ItemInCraft
{
    public int timeToCraft;
    public int countToCraft;
    public int itemID;
    public ItemInQueueType type;
    public int coinCost;

    public ItemInCraft(int timeToCraft, int countToCraft, int itemID, ItemInQueueType type, int coinCost)
    {
        this.timeToCraft = timeToCraft;
        this.countToCraft = countToCraft;
        this.itemID = itemID;
        this.type = type;
        this.coinCost = coinCost;
    }

    /// <summary>
    /// Makes the slot an empty, available one; the unlock price is kept.
    /// </summary>
    public void ClearItem()
    {
        timeToCraft = 0;
        countToCraft = 0;
        itemID = InventorySlot.noItemId;
        type = ItemInQueueType.Available;
    }
}
