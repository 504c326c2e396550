using System;

/// <summary>
/// One saved slot: the slot's own JSON and the id of the item in it.
/// </summary>
[Serializable]
public class SlotData
{
    public string slotInfo;
    public int itemID;

    public SlotData(string slotInfo, int itemID)
    {
        this.slotInfo = slotInfo;
        this.itemID = itemID;
    }
}
