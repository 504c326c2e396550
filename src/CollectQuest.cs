using UnityEngine;

/// <summary>
/// Done by collecting items with this id.
/// </summary>
public class CollectQuest : Quest
{
    public int itemID;
}
