using System;

/// <summary>
/// Saved state of a restorable object: the slots put into it and whether it is built.
/// </summary>
[Serializable]
public class RestorableSlotsData
{
    public SlotData[] slotsData;
    public bool isBuilded;
}
