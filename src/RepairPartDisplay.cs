/*
 * Inventory cell view for one repair part; it shows the held count against a required maximum and
 * raises a description event on press and on release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class RepairPartDisplay : BaseInventoryItemView, IPointerDownHandler, IPointerUpHandler
{
    public Color okColor;
    public Color noColor;
    public Image bkImage;
    public Sprite bkNoImage;
    public Sprite bkOkImage;
    public event System.EventHandler ShowDesctiptionEvent;
    public Text maxCountText;
    public int maxCount;

    /// <summary>
    /// An empty slot shows the no-item background and hides the image and both counts. Otherwise
    /// the count turns okColor once CurrentCount reaches maxCount, so 3 of 5 shows "3" "/5" in
    /// noColor and 5 of 5 shows okColor.
    /// </summary>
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
            maxCountText.text = "/" + maxCount.ToString();
            countText.color = itemSlot.CurrentCount < maxCount ? noColor : okColor;
            OnDisplay();
        }
    }

    /// <summary>
    /// Press sends LongClickEventArgs(true) and release sends false, so one listener can open and
    /// close the description.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (ShowDesctiptionEvent != null)
            ShowDesctiptionEvent(this, new LongClickEventArgs(true));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (ShowDesctiptionEvent != null)
            ShowDesctiptionEvent(this, new LongClickEventArgs(false));
    }
}
