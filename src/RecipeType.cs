/// <summary>
/// Recipe category: technologies and the item categories.
/// </summary>
public enum RecipeType
{
    Technology,
    Resource,
    Weapon,
    Armor,
    Food,
    Other
}
