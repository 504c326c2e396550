using System;
using System.Collections.Generic;

/// <summary>
/// One offer of the shop, whatever its kind (single item, pack or super pack). Offers are sorted
/// with List.Sort, so each kind compares itself with the others.
/// </summary>
public interface IShopItem : IComparable
{
    ShopItemType ShopItemType { get; set; }
    ShopItemCategory ShopItemCategory { get; set; }
    bool Hot { get; set; }

    string ShopID();
    string ImageID();
    List<ShopItem> ItemList();
    bool InGold();
    float Price();
    string NameDesc();
}
