/// <summary>
/// Item category; the lower-case names are sent to analytics by ToString.
/// </summary>
public enum ItemType
{
    Other,
    armor,
    chest,
    collectible,
    food,
    res,
    unlock,
    weapon
}
