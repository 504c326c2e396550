using System;

/// <summary>
/// A saved list of slots with the owner's local ID.
/// </summary>
[Serializable]
public class AllSlotData
{
    public SlotData[] slotsData;
    public string localID;
}
