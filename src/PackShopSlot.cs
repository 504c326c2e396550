/*
 * Shop entry for a pack: a priced, categorized offer that holds a list of ShopItem entries and
 * exposes the inherited fields through the IShopItem accessors. Its image ID is the shop ID, and
 * sorting groups entries by item type before ordering them by shop ID.
 */
using System.Collections.Generic;

[System.Serializable]
public class PackShopSlot : BaseShopItemProperty, IShopItem, System.IComparable
{
    public List<ShopItem> shopItem;

    public PackShopSlot(string _shopID, ShopItemCategory _shopItemCategory, bool _inGold, float _price, float _sale, bool _hot, List<ShopItem> _shopItems) : base(_shopID, _shopItemCategory, _inGold, _price, _sale, _hot)
    {
        shopItemType = global::ShopItemType.Pack;
        imageID = shopID;
        shopItem = _shopItems;
    }

    public ShopItemType ShopItemType
    {
        get
        {
            return shopItemType;
        }

        set
        {
            shopItemType = value;
        }
    }

    public ShopItemCategory ShopItemCategory
    {
        get
        {
            return shopItemCategory;
        }
        set
        {
            shopItemCategory = value;
        }
    }

    public bool Hot
    {
        get
        {
            return hot;
        }
        set
        {
            hot = value;
        }
    }

    /// <summary>
    /// Orders by item type ascending, and within one type by shop ID descending because the
    /// comparison is reversed: for IDs "a" and "b", "b" sorts first. Objects that are not
    /// BaseShopItemProperty throw.
    /// </summary>
    public int CompareTo(object obj)
    {
        BaseShopItemProperty other = obj as BaseShopItemProperty;
        if (other != null)
        {
            if (shopItemType == other.shopItemType)
                return other.shopID.CompareTo(shopID);
            else
                return shopItemType.CompareTo(other.shopItemType);
        }
        else
            throw new System.Exception("not comparable");
    }

    public string ShopID()
    {
        return shopID;
    }

    public string ImageID()
    {
        return imageID;
    }

    public List<ShopItem> ItemList()
    {
        return shopItem;
    }

    public bool InGold()
    {
        return inGold;
    }

    public float Price()
    {
        return price;
    }

    /// <summary>
    /// The name key returned is the shop ID itself.
    /// </summary>
    public string NameDesc()
    {
        return shopID;
    }
}
