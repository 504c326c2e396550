/*
 * Describes a time-limited bundle of several ShopItems that carries an end date, typed as
 * SuperPack. The image key is shopID plus a suffix. Ordering follows the same rules as
 * SimpleShopSlot: type first, then shopID.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SuperPackShopSlot : BaseShopItemProperty, IShopItem, IComparable
{
    public List<ShopItem> shopItem;
    /// <summary>
    /// The display subtracts DateTime.Now from this value, so it is read as local time.
    /// </summary>
    public DateTime endOfPropose;

    private string iconSufix = "_super";

    public SuperPackShopSlot(string _shopID, ShopItemCategory _shopItemCategory, bool _inGold, float _price, float _sale, bool _hot, List<ShopItem> _shopItems, DateTime _dateTime) :
        base(_shopID, _shopItemCategory, _inGold, _price, _sale, _hot)
    {
        shopItemType = ShopItemType.SuperPack;
        // For example, shopID "pack1" gives imageID "pack1_super".
        imageID = shopID + iconSufix;
        shopItem = _shopItems;
        endOfPropose = _dateTime;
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
    /// Between a SuperPack and another type, the enum order alone decides; shopID matters only when
    /// both have the same type.
    /// </summary>
    public int CompareTo(object obj)
    {
        BaseShopItemProperty shopItemProperty = obj as BaseShopItemProperty;
        if (shopItemProperty != null)
        {
            if (shopItemType == shopItemProperty.shopItemType)
            {
                return shopID.CompareTo(shopItemProperty.shopID);
            }
            else
            {
                return shopItemType.CompareTo(shopItemProperty.shopItemType);
            }
        }
        else
        {
            throw new Exception("not comparable");
        }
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
        // Returns the stored list itself, so a caller that changes it changes this slot's
        // contents.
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

    public string NameDesc()
    {
        // Returns shopID, whereas simple slots return their item's imageName.
        return shopID;
    }
}
