using UnityEngine;

/// <summary>
/// Gives the sprite of the item with this id.
/// </summary>
public delegate Sprite GetItemSpriteDelegate(int id);
