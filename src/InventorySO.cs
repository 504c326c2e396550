using UnityEngine;

/// <summary>
/// Holds the player's inventory for whoever needs it.
/// </summary>
[CreateAssetMenu]
public class InventorySO : ScriptableObject
{
    public Inventory inventory;
}
