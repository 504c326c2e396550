/*
 * Builds the in-game shop screen. Each tab button filters the shared item list through a
 * ShopItemsContainer, lays the result out in rows of lot prefabs and highlights its tab. Clicking
 * a lot opens a popup filled from that item, and the buy button passes the item to the purchase
 * manager. Gold items are priced from the item itself and store items from the store's localized
 * price. A separate cloud tab lists untaken cloud items; opening one through the roulette marks it
 * taken and redraws the list. selectedItem links the popup to the buy button, and LastChest links
 * the roulette to UseLastChest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShopDisplay : MonoBehaviour
{
    [SerializeField] public ShopItemStorage shopItemStorage;
    [SerializeField] public ItemsStorage itemsStorage;
    [SerializeField] public SpriteAtlasContainer spriteAtlasContainer;
    [SerializeField] public LocalizationDictionary localization;
    [SerializeField] public RouletteDisplayer rouletteDisplayer;
    [SerializeField] public Transform shopContainer;
    [SerializeField] public GameObject productLine;
    [SerializeField] public Transform purchaseContainer;
    [SerializeField] public GameObject simpleLot;
    [SerializeField] public GameObject packLot;
    [SerializeField] public GameObject superPackLot;
    [SerializeField] public Transform popupPanel;
    [SerializeField] public Image mainImage;
    [SerializeField] public Text itemName;
    [SerializeField] public Text itemDescription;
    [SerializeField] public List<ShopItemDisplay> buyingItems;
    [SerializeField] public Transform buyButton;
    [SerializeField] public Transform coinImage;
    [SerializeField] public Text price;
    [SerializeField] public string buttonBuyText = "_shop_buy";
    [SerializeField] public Text buyText;
    /// <summary>
    /// Filters and orders the shop pages. Its list is pointed at the storage's list each time the
    /// screen is enabled.
    /// </summary>
    private ShopItemsContainer itemsContainer = new ShopItemsContainer();
    /// <summary>
    /// Set by ShowPopup and read by BuyButton, so it holds nothing until a popup has been opened.
    /// </summary>
    private IShopItem selectedItem;


    private GameManager gameManager;
    private string gameManagerTag = "GameManager";
    [SerializeField] public CloudStorage cloudStorage;
    [SerializeField] public Transform cloudParent;
    [SerializeField] public Transform cloudSlider;
    [SerializeField] public GameObject cloudItem;
    [SerializeField] public List<Transform> highLightList;
    [SerializeField] public List<Transform> iconImageList;
    [SerializeField] public List<Transform> topTextList;
    /// <summary>
    /// Widths applied in HighLight: the selected tab icon gets wideHighlite, and every other icon
    /// gets fitHighlite.
    /// </summary>
    [SerializeField] public float wideHighlite = 504f;
    [SerializeField] public float fitHighlite = 208f;
    /// <summary>
    /// The cloud item last passed to ShowRoulette. UseLastChest consumes it when the roulette
    /// reports that the crate was opened.
    /// </summary>
    private CloudItem LastChest;

    /// <summary>
    /// True only while the coin page is shown; every other Show method resets it.
    /// </summary>
    public bool isCoinPage = false;

    void Awake()
    {
        // Subscribed once in Awake rather than in OnEnable, so the handler stays attached while
        // the screen is disabled and enabled again.
        rouletteDisplayer.onOpenCrate += UseLastChest;
    }
    void OnEnable()
    {
        // The GameManager is looked up by tag on every enable. Its purchaseManager supplies store
        // prices and performs the purchases.
        gameManager = GameObject.FindGameObjectWithTag(gameManagerTag).GetComponent<GameManager>();
        // Shares the storage's list object, so items loaded into the storage later appear on the
        // next page display without copying.
        itemsContainer.shopItems = shopItemStorage.shopItems;
        // The hot page is the default whenever the screen opens.
        ShowHot();
    }
    public void OnDisable()
    {
        // Hides the roulette so it is not left open when the shop closes.
        rouletteDisplayer.Hide();
    }

    public void ShowHot()
    {
        isCoinPage = false;
        DisplayPage(itemsContainer.SelectHot());
        HighLight(0);
    }

    public void ShowEquipmant()
    {
        isCoinPage = false;
        DisplayPage(itemsContainer.SelectEquipmant());
        HighLight(2);
    }

    public void ShowResources()
    {
        isCoinPage = false;
        DisplayPage(itemsContainer.SelectResource());
        HighLight(1);
    }

    public void ShowCoin()
    {
        isCoinPage = true;
        DisplayPage(itemsContainer.SelectCoin());
        HighLight(4);
    }


    private void HighLight(int number)
    {
        // iconImageList and topTextList use the same index i, so both need at least as many
        // entries as highLightList. The Show methods pass 0 for hot, 1 for resources, 2 for
        // equipment, 4 for coins and 5 for the cloud tab. An out-of-range number leaves every tab
        // unhighlighted.
        for (int i = 0; i < highLightList.Count; i++)
        {
            RectTransform rectTransform = iconImageList[i].GetComponent<RectTransform>();
            if (i == number)
            {
                highLightList[i].gameObject.SetActive(true);
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, wideHighlite);
                topTextList[i].gameObject.SetActive(true);
            }
            else
            {
                highLightList[i].gameObject.SetActive(false);
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fitHighlite);
                topTextList[i].gameObject.SetActive(false);
            }
        }
    }

    private void DisplayPage(List<IShopItem> _concreteItems)
    {
        // Old rows are removed first so pages never stack. The cloud views are hidden because this
        // page shares the same area with them.
        ClearShop();

        shopContainer.gameObject.SetActive(true);
        cloudSlider.gameObject.SetActive(false);
        cloudParent.gameObject.SetActive(false);

        if (_concreteItems != null && _concreteItems.Count > 0)
        {
            // Running sum of the numeric ShopItemType values of the items in the current row. A
            // new row starts while the sum is zero, and the sum resets once it reaches 8, so the
            // item that reaches 8 still lands in the row it closes.
            int _typeCount = 0;
            GameObject _currentLine = null;
            for (int i = 0; i < _concreteItems.Count; i++)
            {
                if (_typeCount == 0)
                {
                    _currentLine = Instantiate(productLine, shopContainer);
                }
                _typeCount += (int)_concreteItems[i].ShopItemType;

                GameObject _currentItem;
                switch (_concreteItems[i].ShopItemType)
                {
                    case ShopItemType.Simple:
                        _currentItem = Instantiate(simpleLot, _currentLine.transform);
                        break;
                    case ShopItemType.Pack:
                        _currentItem = Instantiate(packLot, _currentLine.transform);
                        break;
                    case ShopItemType.SuperPack:
                        _currentItem = Instantiate(superPackLot, _currentLine.transform);
                        break;

                    default:
                        // An unknown type gets a bare GameObject, which has no ShopSlotDisplay.
                        // The block below therefore skips it, and it is not placed in the row.
                        _currentItem = new GameObject();
                        break;
                }

                ShopSlotDisplay shopSlotDisplay = _currentItem.GetComponent<ShopSlotDisplay>();
                if (shopSlotDisplay != null)
                {
                    // Each slot's click opens the popup with the slot itself as sender, which
                    // ShowPopup uses to find the item.
                    shopSlotDisplay.clickEvent += ShowPopup;
                    shopSlotDisplay.shopItem = _concreteItems[i];
                    shopSlotDisplay.Show();
                }

                if (_typeCount >= 8)
                {
                    _typeCount = 0;
                }
            }
        }
    }

    private void ClearShop()
    {
        foreach (Transform _child in shopContainer)
        {
            // Only children carrying a HorizontalLayoutGroup are removed, so any other child of
            // shopContainer survives. Destroy takes effect at the end of the frame.
            if (_child.GetComponent<HorizontalLayoutGroup>() != null)
            {
                Destroy(_child.gameObject);
            }
        }
    }

    public void ShowPopup(object sender, EventArgs args)
    {
        ShopSlotDisplay _slotDisplay = sender as ShopSlotDisplay;

        IShopItem shopItem = _slotDisplay.shopItem;
        selectedItem = shopItem;

        popupPanel.gameObject.SetActive(true);

        mainImage.sprite = spriteAtlasContainer.GetSpriteByName(shopItem.ImageID());
        itemName.text = localization.GetLocalizedValueName(shopItem.NameDesc(), "not localized");
        itemDescription.text = localization.GetLocalizedValueDescription(shopItem.NameDesc(), "not localized");

        // Items beyond the number of buyingItems slots are not shown.
        for (int i = 0; i < shopItem.ItemList().Count; i++)
        {
            if (i >= buyingItems.Count)
                break;

            buyingItems[i].Init(shopItem.ItemList()[i]);
        }

        // Gold items show their own price next to the coin icon. Store items show the store's
        // localized price, but only if their id is in the purchase manager's itemList; otherwise
        // the previous price text remains.
        if (shopItem.InGold())
        {
            coinImage.gameObject.SetActive(true);
            price.text = shopItem.Price().ToString();
        }
        else
        {
            coinImage.gameObject.SetActive(false);
            string _search = gameManager.purchaseManager.itemList.FirstOrDefault(someitem => someitem == shopItem.ShopID());
            if (_search != null)
            {
                price.text = gameManager.purchaseManager.LocalizedPrice(shopItem.ShopID());
            }
        }

        // Rebuilds the button layout right away so its size follows the new price text.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)buyButton);
        buyText.text = localization.GetLocalizedValueName(buttonBuyText, "not localized");
    }

    public void BuyButton()
    {
        // The purchase result arrives later through PurchaseManager events, so the popup is closed
        // immediately in both cases.
        if (selectedItem.InGold())
        {
            gameManager.purchaseManager.BuyByGold(selectedItem);
        }
        else
        {
            gameManager.purchaseManager.BuyConsumable(selectedItem.ShopID(), selectedItem);
        }
        ClosePopup();
    }

    public void ClosePopup()
    {
        // Clears every popup slot, including those the last item did not fill.
        for (int i = 0; i < buyingItems.Count; i++)
        {
            buyingItems[i].Clear();
        }

        popupPanel.gameObject.SetActive(false);
    }

    public void ShowCloud()
    {
        isCoinPage = false;
        shopContainer.gameObject.SetActive(false);
        cloudSlider.gameObject.SetActive(true);
        cloudParent.gameObject.SetActive(true);
        HighLight(5);

        // Previous cloud entries are destroyed before the list is rebuilt with one entry per
        // untaken cloud item.
        foreach (Transform child in cloudParent)
        {
            Destroy(child.gameObject);
        }

        var notTakenList = cloudStorage.cloudItems.cloudItems.FindAll(someItem => someItem.isTaken == false);

        int notTakenCount = notTakenList.Count;
        for (int i = 0; i < notTakenCount; i++)
        {
            CloudItemDisplay cloudDisplayer = Instantiate(cloudItem, cloudParent).GetComponent<CloudItemDisplay>();
            if (i + 1 > notTakenList.Count)
            {
                cloudDisplayer.Show();
            }
            else
            {
                cloudDisplayer.Show(notTakenList[i]);
            }
        }
    }

    public void ShowRoulette(CloudItem cloudItem)
    {
        LastChest = cloudItem;
        // The roulette's parent object is activated after the roulette has been given the chest
        // image.
        rouletteDisplayer.OnOpen(cloudItem.imageName);
        rouletteDisplayer.transform.parent.gameObject.SetActive(true);
    }

    public void UseLastChest(object sender, EventArgs args)
    {
        // The index comes from the full cloud list, not from the untaken subset, because LastChest
        // is an element of the full list; IndexOf gives -1 if the chest is no longer in it.
        // Redrawing afterwards drops the now-taken chest from the view.
        cloudStorage.TakeFromCloud(cloudStorage.cloudItems.cloudItems.IndexOf(LastChest));
        ShowCloud();
    }
}
