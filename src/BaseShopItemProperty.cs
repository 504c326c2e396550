using System;

/// <summary>
/// What every shop offer has: its shop ID (also the store's product id for money offers), tab,
/// currency, price, sale percent, hot flag, kind and icon name.
/// </summary>
[Serializable]
public class BaseShopItemProperty
{
    public string shopID;
    public ShopItemCategory shopItemCategory;
    public ShopItemType shopItemType;
    public bool inGold;
    public float price;
    public float sale;
    public bool hot;
    public string imageID;

    public BaseShopItemProperty(string _shopID, ShopItemCategory _shopItemCategory, bool _inGold, float _price, float _sale, bool _hot)
    {
        shopID = _shopID;
        shopItemCategory = _shopItemCategory;
        inGold = _inGold;
        price = _price;
        sale = _sale;
        hot = _hot;
    }
}
