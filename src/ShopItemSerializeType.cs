using System;
using System.Collections.Generic;

/// <summary>
/// One shop offer as the server sends it; ShopItemStorage turns it into a shop slot by its type.
/// </summary>
[Serializable]
public class ShopItemSerializeType
{
    public string shopID;
    public ShopItemType shopItemType;
    public ShopItemCategory shopItemCategory;
    public bool inGold;
    public float price;
    public float sale;
    public bool hot;
    public List<ShopItem> shopItem = new List<ShopItem>();
    public JsonDateTime dateTime;
}
