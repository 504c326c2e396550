using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One cell of the offer pop-up: shows an item the offer contains. Pressing it shows the item's
/// description, releasing it hides the description again.
/// </summary>
public class ShopItemDisplay : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public delegate void ShopItemInfoShow(string ID, Vector3 position);
    public static event ShopItemInfoShow ShowDescriptionEvent;

    public delegate void ShopItemInfoHide();
    public static event ShopItemInfoHide ItemInfoHideEvent;

    public SpriteAtlasContainer spriteAtlasContainer;
    public Image icon;
    public Transform countTransform;
    public Text countText;

    [HideInInspector]
    public ShopItem shopItem;

    public void Init(ShopItem _shopItem)
    {
        shopItem = _shopItem;
        gameObject.SetActive(true);

        icon.sprite = spriteAtlasContainer.GetSpriteByName(shopItem.imageName);
        // The count is shown for stackable items only, as on the shop tiles.
        countTransform.gameObject.SetActive(shopItem.inStuck);
        countText.text = shopItem.count.ToString();
    }

    public void Clear()
    {
        shopItem = null;
        icon.sprite = null;
        countText.text = string.Empty;
        gameObject.SetActive(false);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (shopItem != null && ShowDescriptionEvent != null)
            ShowDescriptionEvent(shopItem.imageName, transform.position);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (ItemInfoHideEvent != null)
            ItemInfoHideEvent();
    }
}
