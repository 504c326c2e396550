/// <summary>
/// Analytics label: where an item event came from.
/// </summary>
public enum ItemDetail1
{
    source,
    death,
    broken,
    enemy,
    destroy,
    feed,
    shop,
    produced,
    buildings,
    chest,
    quest,
    unlock_dungeon
}
