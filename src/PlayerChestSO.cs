using UnityEngine;

/// <summary>
/// Holds the player's chest for whoever needs it.
/// </summary>
[CreateAssetMenu]
public class PlayerChestSO : ScriptableObject
{
    public PlayerChest playerChest;
}
