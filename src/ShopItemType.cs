/// <summary>
/// Kind of shop offer. The value is the offer's width in a shop row, which is full at 8:
/// a super pack alone, or a pack beside up to four simple offers.
/// </summary>
public enum ShopItemType
{
    Simple = 1,
    Pack = 4,
    SuperPack = 8
}
