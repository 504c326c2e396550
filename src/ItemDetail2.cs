/// <summary>
/// Analytics label: second detail of an item event.
/// </summary>
public enum ItemDetail2
{
    shop_buy,
    chest,
    build,
    upgrade
}
