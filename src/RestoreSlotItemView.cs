using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One slot of a restorable object: the item it needs with the held count against MaxCount. The
/// count turns from RestorableObjectDisplayer.notEnoughtColor to readyColor once MaxCount is
/// reached, and every redraw raises OnDisplayEvent so the build button follows.
/// </summary>
public class RestoreSlotItemView : BaseInventoryItemView, IPointerDownHandler, IPointerUpHandler
{
    public Image bkImage;
    public Sprite bkNoImage;
    public Sprite bkOkImage;
    public Text maxCountText;
    public int MaxCount;
    public event System.EventHandler showDesctiptionEvent;

    public override void DisplayItem()
    {
        if (itemSlot.ItemID == InventorySlot.noItemId)
        {
            bkImage.sprite = bkNoImage;
            mainImage.gameObject.SetActive(false);
            countText.gameObject.SetActive(false);
            maxCountText.gameObject.SetActive(false);
        }
        else
        {
            bkImage.sprite = bkOkImage;
            mainImage.gameObject.SetActive(true);
            countText.gameObject.SetActive(true);
            maxCountText.gameObject.SetActive(true);

            mainImage.sprite = Sprites.GetSpriteByName(itemSlot.ItemName);
            countText.text = itemSlot.CurrentCount.ToString();
            maxCountText.text = "/" + MaxCount.ToString();
            // 3 of 5 shows notEnoughtColor, 5 of 5 shows readyColor.
            countText.color = itemSlot.CurrentCount < MaxCount ? RestorableObjectDisplayer.notEnoughtColor : RestorableObjectDisplayer.readyColor;
        }
        OnDisplay();
    }

    /// <summary>
    /// Press and release raise the same event; the LongClickEventArgs flag tells listeners whether
    /// to show (true) or hide (false) the description.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (showDesctiptionEvent != null)
            showDesctiptionEvent(this, new LongClickEventArgs(true));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (showDesctiptionEvent != null)
            showDesctiptionEvent(this, new LongClickEventArgs(false));
    }
}
