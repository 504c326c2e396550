using UnityEngine;

/// <summary>
/// Done by crafting items with this id.
/// </summary>
public class CraftQuest : Quest
{
    public int itemID;
}
