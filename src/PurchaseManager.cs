using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Networking;

/// <summary>
/// Bridges Unity IAP and gold-priced purchases. Results go out through static events, so
/// subscribers hear from every instance.
/// </summary>
public class PurchaseManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static and set only in OnInitialized. CheckBuyState and LocalizedPrice read it without an
    /// initialization check, so they must run after the store has initialized.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;
    /// <summary>
    /// Only one store purchase is tracked. A second BuyConsumable before the first finishes
    /// overwrites this and buyedItem, and ProcessPurchase then matches only the newer id.
    /// </summary>
    private string currentProductName;

    public PlayerStatsSO playerStatsSO;

    [Tooltip("Многоразовые товары. Больше подходит для покупки игровой валюты и т.п.")]
    public List<string> itemList;
    public ShopItemStorage itemStorage;
    private IShopItem buyedItem;

    public delegate void OnSuccessConsumable(PurchaseEventArgs args, IShopItem shopItem);
    public static event OnSuccessConsumable OnPurchaseConsumable;

    public delegate void OnFailedPurchase(Product product, PurchaseFailureReason failureReason);
    public static event OnFailedPurchase PurchaseFailed;

    public delegate void OnSuccessByGold(IShopItem args);
    protected virtual void OnSuccessByG(IShopItem args)
    {
        OnSuccessByGoldEvent?.Invoke(args);
    }
    public static event OnSuccessByGold OnSuccessByGoldEvent;
    public delegate void OnFailByGold(IShopItem args);
    protected virtual void OnFailByG(IShopItem args)
    {
        OnFailByGoldEvent?.Invoke(args);
    }
    public static event OnFailByGold OnFailByGoldEvent;

    public static bool CheckBuyState(string id)
    {
        Product product = m_StoreController.products.WithID(id);
        if (product.hasReceipt)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only items not priced in gold are registered with the store, as Consumable. itemList is
    /// appended to and never cleared here, so each extra call adds duplicate ids.
    /// </summary>
    public void InitializePurchasing()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var item in itemStorage.shopItems)
        {
            if (!item.InGold())
            {
                itemList.Add(item.ShopID());
                var rec = builder.AddProduct(item.ShopID(), ProductType.Consumable);
            }
        }
        // Initialization is asynchronous. Until OnInitialized runs, BuyProductID does nothing.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyConsumable(string itemID, IShopItem shopItem)
    {
        SendShopEvent(itemID, StagesOfPurchase.StartPurchase);
        currentProductName = itemID;
        buyedItem = shopItem;
        // Buy the consumable product using its general identifier. Expect a response either
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(itemList.Find(someItem => someItem == itemID));
    }

    public void BuyByGold(IShopItem shopItem)
    {
        SendShopEvent(shopItem.ShopID(), StagesOfPurchase.StartPurchase);

        // An equal balance is enough: 100 gold buys a 100-gold item and leaves 0.
        if (playerStatsSO.playerManager.currentPlayerStats.goldCoin >= shopItem.Price()) // можем покупать
        {
            // The success stage is reported before the gold is deducted and before subscribers
            // grant the contents.
            SendShopEvent(shopItem.ShopID(), StagesOfPurchase.PurchaseSuccess);
            playerStatsSO.ChangeGoldCoin(-1 * (int) shopItem.Price());
            LocReporter.Gold("decome", "shop", shopItem.ShopItemType.ToString(), shopItem.ShopID(), (int) shopItem.Price());
            OnSuccessByG(shopItem);
        }
        else
        {
            SendShopEvent(shopItem.ShopID(), StagesOfPurchase.PurchaseFailed);
            OnFailByG(shopItem);
        }
    }

    /// <summary>
    /// When the store is not initialized this returns without raising PurchaseFailed, so the caller
    /// gets no result at all.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                m_StoreController.InitiatePurchase(product);
           
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  

                //не смогли приобрести продукт
                OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
            }
        }
    }


    //  
    // --- IStoreListener
    //

    // Вызывается, когда Unity IAP completed и успешно инициализируется
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }

    //вызывается при ошибке Unity IAP в процессе инициализации
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // This is only logged. The controller stays null, so later store purchases silently do
        // nothing.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Complete is returned in both branches, so the store treats even an unmatched purchase as
    /// finished and will not deliver it again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (itemList.Count > 0 && string.Equals(args.purchasedProduct.definition.id, currentProductName, System.StringComparison.Ordinal))
        {

            SendShopEvent(currentProductName, StagesOfPurchase.PurchaseSuccess);
            OnSuccessC(args);
        }
        // Or ... an unknown product has been purchased by this user.
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        return PurchaseProcessingResult.Complete;
    }

    protected virtual void OnSuccessC(PurchaseEventArgs args)
    {
        OnPurchaseConsumable?.Invoke(args, buyedItem);
    }

    /// <summary>
    /// product can be null here. The log then prints "null" instead of a store id.
    /// </summary>
    protected virtual void OnFailedP(Product product, PurchaseFailureReason failureReason)
    {
        PurchaseFailed?.Invoke(product, failureReason);
        Debug.Log(
            string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product != null ? product.definition.storeSpecificId : "null", failureReason));
    }

    // Вызывается, если покупка не удалась по какой-либо причине. 
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        OnFailedP(product, failureReason);
    }

    /// <summary>
    /// Requires initialization and a product registered under this id. A null price string yields
    /// an empty string.
    /// </summary>
    public string LocalizedPrice(string nameProduct)
    {

        if (m_StoreController.products.WithID(nameProduct).metadata.localizedPriceString != null)
        {
            return m_StoreController.products.WithID(nameProduct).metadata.localizedPriceString;
        }
        return string.Empty;


    }

    /// <summary>
    /// Callers do not wait for this. The coroutine stops if this GameObject is deactivated or
    /// destroyed.
    /// </summary>
    private void SendShopEvent(string _purchaseID, StagesOfPurchase _stage)
    {
        StartCoroutine(SendPurchaseEvent(_purchaseID, _stage));
    }

    private IEnumerator SendPurchaseEvent(string _purchaseID, StagesOfPurchase _stage)
    {
        string url = GameManager.webAddress + "purchase-stage?localID=" + GameManager.currentID;
        byte[] myData = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(new PurchaseEvent(_purchaseID, _stage)));
        // Put wraps the bytes in a raw upload handler. Switching the method to POST keeps that
        // JSON body, whereas Post with a string would form-encode it.
        UnityWebRequest request = UnityWebRequest.Put(url, myData);
        request.method = "POST";
        request.SetRequestHeader("Content-Type", "application/json");
        yield return (request.SendWebRequest());

        // Failures are only logged, and the stage event is not resent.
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log(request.error);
            Debug.Log(request.downloadHandler.text);
        }
    }
}
