/// <summary>
/// Which kind of slot list InventoryController.LoadInventory reads.
/// </summary>
public enum InventorySlotsType
{
    Inventory,
    Equipment
}
