/*
 * Holds the shop's item catalogue as a ScriptableObject asset and rebuilds it from JSON. Each
 * serialized entry becomes a slot object of its type. LoadItems replaces the whole list that
 * ShopDisplay and PurchaseManager read.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ShopItemSerializeList
{
    /// <summary>
    /// The wrapper exists because JsonUtility can only parse a JSON object at the top level, not a
    /// bare array.
    /// </summary>
    public List<ShopItemSerializeType> shopItemSerializeTypes = new List<ShopItemSerializeType>();
}

[CreateAssetMenu(menuName = "Shop/ShopStorage")]
public class ShopItemStorage : ScriptableObject
{
    public List<IShopItem> shopItems = new List<IShopItem>();
    private string prefsString = "shop_storage";

    public void LoadItems(string jsonData)
    {
        // Cleared first, so a parse that yields null leaves the catalogue empty rather than stale.
        shopItems.Clear();
        ShopItemSerializeList shopItemSerializeList = JsonUtility.FromJson<ShopItemSerializeList>(jsonData);
        if (shopItemSerializeList != null)
        {
            for (int i = 0; i < shopItemSerializeList.shopItemSerializeTypes.Count; i++)
            {
                ShopItemSerializeType item = shopItemSerializeList.shopItemSerializeTypes[i];
                switch (item.shopItemType)
                {
                    case ShopItemType.Simple:
                        // A simple slot takes only the first listed item, and an entry that lists
                        // none is dropped.
                        if (item.shopItem.Count != 0)
                        {
                            shopItems.Add(new SimpleShopSlot(item.shopID, item.shopItemCategory, item.inGold, item.price, item.sale, item.hot, item.shopItem[0]));

                        }
                        break;
                    case ShopItemType.Pack:
                        shopItems.Add(new PackShopSlot(item.shopID, item.shopItemCategory, item.inGold, item.price, item.sale, item.hot, item.shopItem));
                        break;
                    case ShopItemType.SuperPack:
                        shopItems.Add(new SuperPackShopSlot(item.shopID, item.shopItemCategory, item.inGold, item.price, item.sale, item.hot, item.shopItem, (System.DateTime)item.dateTime));
                        break;
                    // Entries of any other type are skipped.
                    default:
                        break;
                }
            }
        }

    }

}
