/// <summary>
/// Which panel an item cell belongs to.
/// </summary>
public enum ItemCellType
{
    Deffault,
    Bag,
    Equipmant,
    Loot,
    PlayerLoot,
    Chest,
    ShipChest,
    Ship,
    Repair,
    Workbench
}
