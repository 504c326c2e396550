using System;

/// <summary>
/// What an item is and which slot takes it. Single bits, so masks such as Inventory.Armor and
/// Inventory.StackableSlotType can be tested bit by bit. The declared order is the order of the
/// equipment slots (Resource, Ammo and Story are skipped there).
/// </summary>
[Flags]
public enum InventorySlotType
{
    Resource = 1 << 0,
    Weapon = 1 << 1,
    Ammo = 1 << 2,
    Food = 1 << 3,
    Head = 1 << 4,
    Chest = 1 << 5,
    Pants = 1 << 6,
    Boots = 1 << 7,
    Bag = 1 << 8,
    Story = 1 << 9
}
