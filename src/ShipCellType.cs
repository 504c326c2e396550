/// <summary>
/// State of a ship deck cell.
/// </summary>
public enum ShipCellType
{
    Empty,
    Item,
    Ghost,
    Trash,
    Disable
}
