using System;

/// <summary>
/// One possible prize of a reward chest: an item and how many.
/// </summary>
[Serializable]
public class Reward
{
    public int itemID;
    public int count;
}
