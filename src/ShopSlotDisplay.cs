/*
 * Fills a shop slot's UI from its shopItem and raises clickEvent when the slot is clicked. A
 * caller assigns shopItem and then calls Show, which branches on the item's ShopItemType and casts
 * shopItem to the matching slot class. The type must match the concrete class, since the as-cast
 * gives null otherwise. Prices not paid in gold come from the purchase manager on the GameManager
 * found in Awake. After filling, the price row is rebuilt at once so it fits the new text in the
 * same frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System;

public class ShopSlotDisplay : MonoBehaviour, IPointerClickHandler
{
    public SpriteAtlasContainer spriteAtlasContainer;
    public LocalizationDictionary localizationDictionary;
    public RightTime rightTime;
    [HideInInspector]
    public IShopItem shopItem;

    public event EventHandler clickEvent;

    public TextMeshProUGUI slotName;
    public Text slotDescription;
    public TextMeshProUGUI dateOfProposition;

    public Text price;
    public Text oldPrice;
    public Text sale;

    public Image icon;

    public Transform countTransform;
    public Text countText;

    public Transform currencyIcon;
    public Image currency;
    public Sprite coinSprite;
    public Sprite realSprite;

    public Transform priceLayout;

    private GameManager gameManager;
    private string gameManagerTag = "GameManager";

    private void Awake()
    {
        // Awake needs an object tagged GameManager carrying a GameManager component; if there is
        // none, FindGameObjectWithTag returns null and this line throws.
        gameManager = GameObject.FindGameObjectWithTag(gameManagerTag).GetComponent<GameManager>();
    }

    public void Show()
    {
        switch (shopItem.ShopItemType)
        {
            case ShopItemType.Simple:
                ShowSimple();
                break;
            case ShopItemType.Pack:
                ShowPack();
                break;
            case ShopItemType.SuperPack:
                ShowSuperPack();
                break;
            // An unknown type leaves every field as it was, but the layout is still rebuilt.
            default:
                break;
        }
        // Forces layout to recalculate now instead of at the end of the frame; priceLayout must be
        // a RectTransform for this cast.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)priceLayout);
    }

    private void ShowSimple()
    {
        SimpleShopSlot shopSlot = shopItem as SimpleShopSlot;

        // Gold offers show the coin icon and the numeric price; other offers hide the icon and
        // show the store's localized price string keyed by ShopID.
        if (shopSlot.inGold)
        {
            currencyIcon.gameObject.SetActive(true);
            price.text = shopSlot.price.ToString();
        }
        else
        {
            currencyIcon.gameObject.SetActive(false);
            price.text = gameManager.purchaseManager.LocalizedPrice(shopItem.ShopID());
        }

        // The count badge appears only when the wrapped item has inStuck set.
        if (shopSlot.shopItem.inStuck)
        {
            countTransform.gameObject.SetActive(true);
            countText.text = shopSlot.shopItem.count.ToString();
        }
        else
        {
            countTransform.gameObject.SetActive(false);
        }

        icon.sprite = spriteAtlasContainer.GetSpriteByName(shopSlot.imageID);
    }

    private void ShowPack()
    {
        PackShopSlot packShopSlot = shopItem as PackShopSlot;

        if (packShopSlot.inGold)
        {
            currencyIcon.gameObject.SetActive(true);
            price.text = packShopSlot.price.ToString();
        }
        else
        {
            currencyIcon.gameObject.SetActive(false);
            price.text = gameManager.purchaseManager.LocalizedPrice(shopItem.ShopID());
        }

        // slotName may be left unassigned on some prefabs, while slotDescription is used without a
        // check and must be set.
        if (slotName != null)
        {
            slotName.text = localizationDictionary.GetLocalizedValueName(packShopSlot.shopID, "not localized");
        }
        slotDescription.text = localizationDictionary.GetLocalizedValueDescription(packShopSlot.shopID, "not localized");

        // Packs always hide the count badge.
        countTransform.gameObject.SetActive(false);
        icon.sprite = spriteAtlasContainer.GetSpriteByName(packShopSlot.imageID);
    }

    private void ShowSuperPack()
    {
        SuperPackShopSlot packShopSlot = shopItem as SuperPackShopSlot;

        price.text = gameManager.purchaseManager.LocalizedPrice(shopItem.ShopID());

        if (slotName != null)
        {
            slotName.text = localizationDictionary.GetLocalizedValueName(packShopSlot.shopID, "not localized");
        }

        // A sale of 20 shows as "-20%".
        sale.text = "-" + packShopSlot.sale + "%";
        // Works back to the price before discount: price 80 with sale 20 gives 80 / 0.8 = 100.
        oldPrice.text = (packShopSlot.price / ((100 - packShopSlot.sale)/100.0f)).ToString();

        // Shows the time left until endOfPropose, measured from local time; the span is negative
        // once the end has passed.
        dateOfProposition.text = rightTime.ToReadableString(packShopSlot.endOfPropose - System.DateTime.Now);

        // The sprite is looked up by shopID itself, not by the slot's imageID.
        icon.sprite = spriteAtlasContainer.GetSpriteByName(packShopSlot.shopID);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (clickEvent != null)
        {
            // The slot passes itself as sender, so handlers can read its shopItem.
            clickEvent(this, new EventArgs());
        }
    }
}
