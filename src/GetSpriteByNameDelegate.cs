using UnityEngine;

/// <summary>
/// Gives the sprite for a name (an enemy kind or a restorable object).
/// </summary>
public delegate Sprite GetSpriteByNameDelegate(string name);
