using System;

/// <summary>
/// One item a restorable object needs, and how many.
/// </summary>
[Serializable]
public class RestorableItem
{
    public int ItemID;
    public int RequiredCount;
}
