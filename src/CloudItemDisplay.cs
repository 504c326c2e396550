/*
 * Drives one slot in the shop's cloud item list. Show binds a CloudItem to the icon, count and
 * name, or blanks the slot when called without one. Get sends quest-completion items to the
 * roulette of the ShopDisplay found above this object. It adds every other item straight to the
 * player inventory, removes the entry from cloud storage once its count is zero, and redraws the
 * cloud. Pressing and releasing the slot raise static events, so listeners hear every slot through
 * one subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CloudItemDisplay : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public delegate void CloudItemInfoShow(string ID, Vector3 position);
    public static event CloudItemInfoShow ShowDescriptionEvent;

    public delegate void CloudItemInfoHide();
    public static event CloudItemInfoHide CloudItemInfoHideEvent;

    public SpriteAtlasContainer spriteAtlasContainer;
    public PlayerStatsSO playerStatsSO;
    public CloudStorage cloudStorage;
    public LocalizationDictionary localization;

    [HideInInspector]
    public CloudItem cloudItem;
    public Image icon;
    public Transform countTransform;
    public Text countText;
    public Transform takeButtonTransform;
    public Text takeButtonText;
    public Text itemNameText;
    ShopDisplay shopDisplay;
    public string takeText = "_shop_take";

    private void Start()
    {
        // This is found at Start, so Get and GetItemToInventory need Start to have run and a
        // ShopDisplay somewhere above this object.
        shopDisplay = transform.GetComponentInParent<ShopDisplay>();
        takeButtonText.text = localization.GetLocalizedValueName(takeText);
    }

    public void Show()
    {
        countTransform.gameObject.SetActive(false);
        takeButtonTransform.gameObject.SetActive(false);

        // Zero alpha hides the icon but keeps its tint, so Show with an item only has to set alpha
        // back to 1.
        icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 0);
    }

    public void Show(CloudItem _cloudItem)
    {
        cloudItem = _cloudItem;

        takeButtonTransform.gameObject.SetActive(true);

        icon.sprite = spriteAtlasContainer.GetSpriteByName(cloudItem.imageName);
        icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 1);

        // The count is shown only for stackable items.
        if (cloudItem.inStuck)
        {
            countTransform.gameObject.SetActive(true);
            countText.text = cloudItem.count.ToString();
        }
        else
        {
            countTransform.gameObject.SetActive(false);
        }
        itemNameText.text = localization.GetLocalizedValueName(cloudItem.imageName);
    }

    public void Get()
    {
        switch (cloudItem.sourceID)
        {
            case CloudItemType.QuestComplete:
                shopDisplay.ShowRoulette(cloudItem);
                break;
            default:
                GetItemToInventory();
                break;
        }
    }

    public void GetItemToInventory()
    {
        EventItemInfo eventItem = new EventItemInfo();
        eventItem.objectName = cloudItem.sourceID.ToString();
        eventItem.detail1 = ItemDetail1.shop.ToString();
        eventItem.detail2 = ItemDetail2.shop_buy.ToString();

        // The event starts with the shop purchase details; only BoxOpen items are reported as
        // coming from a quest chest.
        switch (cloudItem.sourceID)
        {
            case CloudItemType.BoxOpen:
                eventItem.detail1 = ItemDetail1.quest.ToString();
                eventItem.detail2 = ItemDetail2.chest.ToString();
                break;
        }

        playerStatsSO.playerManager.playerInventory.ComplexAdd(cloudItem, eventItem);

        // An entry whose count is zero after the add is removed by its position in the cloud list;
        // an entry with a nonzero count stays listed.
        if (cloudItem.count == 0)
            cloudStorage.TakeFromCloud(cloudStorage.cloudItems.cloudItems.IndexOf(cloudItem));

        shopDisplay.ShowCloud();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Passes the image name as the ID argument, with the slot's world position for placing the
        // popup.
        if (ShowDescriptionEvent != null)
            ShowDescriptionEvent(cloudItem.imageName, transform.position);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (CloudItemInfoHideEvent != null)
            CloudItemInfoHideEvent();
    }
}
