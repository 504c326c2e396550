using UnityEngine;

/// <summary>
/// Gives the sprite of the reward box (or technology) with this id.
/// </summary>
public delegate Sprite GetBoxSpriteDelegate(int id);
