/*
 * Wraps a single ShopItem as a shop offer. Pricing and flags are kept in the BaseShopItemProperty
 * fields and exposed through IShopItem. The constructor fixes the type to Simple and picks the
 * image key. CompareTo orders slots first by ShopItemType and then by shopID, so a sorted list
 * groups offers by kind.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SimpleShopSlot : BaseShopItemProperty, IShopItem, IComparable
{
    public ShopItem shopItem;

    private string goldCoinName = "goldCoinPurchase";
    private string techCoinName = "techCoinPurchase";
    private string keyCoinName = "keyCoinPurchase";

    public SimpleShopSlot(string _shopID, ShopItemCategory _shopItemCategory, bool _inGold, float _price, float _sale, bool _hot, ShopItem _shopItem) :
        base(_shopID, _shopItemCategory, _inGold, _price, _sale, _hot)
    {
        shopItemType = ShopItemType.Simple;
        shopItem = _shopItem;
        // For the three coin-purchase images, the offer's shopID becomes the image key, so each
        // such offer resolves its own sprite; any other item uses its imageName.
        if (shopItem.imageName == goldCoinName || shopItem.imageName == techCoinName || shopItem.imageName == keyCoinName)
        {
            imageID = shopID;
        }
        else
        {
            imageID = shopItem.imageName;
        }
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
    /// Compares by the enum order of the types, and by culture-sensitive string order of shopID
    /// when the types match. Any object not derived from BaseShopItemProperty, null included,
    /// throws.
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
        // Builds a new one-element list on every call, so changes to the list don't reach the
        // slot, though the ShopItem inside is the same object.
        return new List<ShopItem>() { shopItem };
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
    /// Returns the wrapped item's imageName, not the slot's imageID.
    /// </summary>
    public string NameDesc()
    {
        return shopItem.imageName;
    }
}
