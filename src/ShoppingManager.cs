/*
 * Delivers what the player bought or earned. It listens to PurchaseManager's static success
 * events, and for each item in a bought slot, or for a single reward, craft or chest item, it asks
 * the server for a unique id. Tech, gold and key coins are then credited to the player stats, and
 * other items are stored in the cloud. Store purchases are also converted to USD through a web
 * service for an analytics report, and every purchase is passed to adjustReporter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;

public class ShoppingManager : MonoBehaviour
{
    public CloudStorage cloudStorage;
    public PlayerStatsSO playerStatsSO;
    /// <summary>
    /// The pending currency conversion. A new store purchase stops it, so only the latest
    /// purchase's report is still sent.
    /// </summary>
    private Coroutine getRightValue;
    public GameEvent reloadCloud;
    public AdjustReporter adjustReporter;

    public string goldCoinName = "goldCoinPurchase";
    public string techCoinName = "techCoinPurchase";
    public string keyCoinName = "keyCoinPurchase";

    /// <summary>
    /// Share deducted from the converted amount before reporting: at 0.3, a result of 10 is
    /// reported as 7.
    /// </summary>
    public float googleInterestRate = 0.3f;
    public string convertURLPrefix = "https://apilayer.net/api/convert?access_key=YOUR_ACCESS_KEY&from=";
    private readonly string convertURLSufix = "&to=USD&amount=";

    void OnEnable()
    {
        // Subscribed while enabled and removed on disable, because the events are static and
        // outlive this component.
        PurchaseManager.OnPurchaseConsumable += OnPurchaseConsumable;
        PurchaseManager.OnSuccessByGoldEvent += PurchaseManagerOnSuccessByGoldEvent;
    }
    private void OnDisable()
    {
        PurchaseManager.OnPurchaseConsumable -= OnPurchaseConsumable;
        PurchaseManager.OnSuccessByGoldEvent -= PurchaseManagerOnSuccessByGoldEvent;
    }

    private void PurchaseManagerOnSuccessByGoldEvent(IShopItem shopItem)
    {
        for (int i = 0; i < shopItem.ItemList().Count; i++)
        {
            StartCoroutine(GetID(CloudItemType.GoldPurchase, shopItem.ItemList()[i]));
            // Only gold coin items are logged as gold income, but every item is delivered whatever
            // it is.
            if ( shopItem.ItemList()[i].imageName == goldCoinName)
            {
                LocReporter.Gold("income", "shop", shopItem.ShopItemType.ToString(), shopItem.NameDesc(), shopItem.ItemList()[i].count);
            }
        }
        // Gold purchases are reported with the item's gold price and "gold_coin" as the currency.
        adjustReporter.PurchaseEvent(shopItem.Price(), "gold_coin");

    }

    private void OnPurchaseConsumable(PurchaseEventArgs args, IShopItem shopItem)
    {
        for (int i = 0; i < shopItem.ItemList().Count; i++)
        {
            StartCoroutine(GetID(CloudItemType.MoneyPurchase, shopItem.ItemList()[i]));
        }
        SendLocReport(args, shopItem);
        // localizedPrice is a decimal, so it is cast to float for the reporter.
        adjustReporter.PurchaseEvent((float)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode);
    }
    private void SendLocReport(PurchaseEventArgs args, IShopItem shopItem)
    {
        if (getRightValue != null) StopCoroutine(getRightValue);
        getRightValue = StartCoroutine(ConvertCurrencyAndSendLocReport(args, shopItem));

    }
    private IEnumerator ConvertCurrencyAndSendLocReport(PurchaseEventArgs args, IShopItem shopItem)
    {
        // The gold_coin branch sends no report.
        if (args.purchasedProduct.metadata.isoCurrencyCode == "gold_coin")
        {
        }
        else
        {
            // The query is built from the prefix, the currency code, the suffix and then the
            // localized price.
            string url = convertURLPrefix + args.purchasedProduct.metadata.isoCurrencyCode + convertURLSufix +
                         (float)args.purchasedProduct.metadata.localizedPrice;

            UnityWebRequest www = UnityWebRequest.Get(url);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                // Failures while parsing the response or reporting are caught and only logged;
                // delivery of the items was already started in OnPurchaseConsumable.
                try
                {
                    LocReporter.Purchase(shopItem.ShopID(), shopItem.ShopItemType.ToString(), shopItem.NameDesc(),
                        (float)args.purchasedProduct.metadata.localizedPrice,
                       args.purchasedProduct.metadata.isoCurrencyCode,
                        (float) JsonUtility.FromJson<ConvertRequest>(www.downloadHandler.text).result*(1f-googleInterestRate),
                        shopItem.Hot);
                }
                catch (System.Exception e)
                {
                    Debug.Log( e.Message);
                }
            }
        }
        // Cleared so SendLocReport does not try to stop a finished coroutine.
        getRightValue = null;
        yield return null;
    }

    public void AddReward(string name, bool inStuck = false, int count = 1)
    {
        // Reward, craft and chest entries differ only in the cloud item type recorded for them.
        ShopItem shopItem = new ShopItem(name, inStuck, count);
        StartCoroutine(GetID(CloudItemType.BoxOpen, shopItem));

    }
    public void AddCraft(string name, bool inStuck = false, int count = 1)
    {
        ShopItem shopItem = new ShopItem(name, inStuck, count);
        StartCoroutine(GetID(CloudItemType.CraftItem, shopItem));

    }

    public void AddChest(string name, bool inStuck = false, int count = 1)
    {
        ShopItem shopItem = new ShopItem(name, inStuck, count);
        StartCoroutine(GetID(CloudItemType.QuestComplete, shopItem));
    }

    private IEnumerator GetID(CloudItemType source, ShopItem shopItem)
    {
        // Each delivered item first needs a server-issued id, and the response text becomes the
        // cloud entry's id.
        WWW www = new WWW(GameManager.webAddress + "unique-id");
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            // Coin items are credited to the player stats at once and stored in the cloud with the
            // flag set to true. Tech and key coins also send an item event; gold coins do not.
            if (shopItem.imageName == techCoinName)
            {
                EventItemInfo info = new EventItemInfo() { type = ItemEventType.income.ToString(), itemType = ItemType.collectible.ToString(), detail1 = ItemDetail1.shop.ToString(), objectName =  shopItem.imageName, count = shopItem.count, itemName = "draft" };
                Inventory.SendItemEvent(info);
                playerStatsSO.ChangeTechCoin(shopItem.count);
                cloudStorage.AddToCloud(source, www.text, shopItem, true);
            }
            else if (shopItem.imageName == goldCoinName)
            {
                playerStatsSO.ChangeGoldCoin(shopItem.count);
                cloudStorage.AddToCloud(source, www.text, shopItem, true);
            }
            else if (shopItem.imageName == keyCoinName)
            {
                EventItemInfo info = new EventItemInfo() { type = ItemEventType.income.ToString(), itemType = ItemType.collectible.ToString(), detail1 = ItemDetail1.shop.ToString(), objectName = shopItem.imageName, count = shopItem.count, itemName = "key" };
                Inventory.SendItemEvent(info);
                playerStatsSO.ChangeKeyCoin(shopItem.count);
                cloudStorage.AddToCloud(source, www.text, shopItem, true);
            }
            else
            {
                cloudStorage.AddToCloud(source, www.text, shopItem, false);

                // Only non-coin items raise reloadCloud.
                reloadCloud.Raise();
            }
        }
        else
        {
            // On failure nothing is credited or stored, and the error is only logged.
            Debug.Log(www.error);
        }
    }

}
