/*
 * Renders one entry of a craft queue from its ItemInCraft state and reports clicks on locked
 * entries. ShowCurrentlyInCraft styles the image opacity and the count, and DisplayItem toggles
 * the lock overlay and the coin cost. Both read itemInCraft.type, so ItemInCraft should be set
 * before either is called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ItemInCraftDisplayer : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] public Image ItemImage;
    [SerializeField] public Text countText;
    [SerializeField] public Transform notificationPanel;
    [SerializeField] public Text notificationText;
    [SerializeField] public Transform LockImageTransform;
    
    private static readonly Color white = Color.white;
    /// <summary>
    /// Half alpha dims entries in the Available state; white restores full opacity.
    /// </summary>
    private static readonly Color halphOpacity = new Color(1, 1, 1, .5f);

    public event EventHandler clickEvent;

    private ItemInCraft itemInCraft;

    public ItemInCraft ItemInCraft
    {
        get { return itemInCraft; }
        set { itemInCraft = value; }
    }

    /// <summary>
    /// With no item the image stays visible and the count hides. Available dims the image with no
    /// count, Ready and InProgress show countToCraft at full opacity, and Unavailable leaves the
    /// current look unchanged.
    /// </summary>
    public void ShowCurrentlyInCraft()
    {
        if (itemInCraft==null)
        {
            ItemImage.gameObject.SetActive(true);
            countText.gameObject.SetActive(false);
            return;
        }
        
        switch (itemInCraft.type)
        {
            case ItemInQueueType.Available:
                ItemImage.color = halphOpacity;
                countText.gameObject.SetActive(false);
                break;
            case ItemInQueueType.Ready:
                countText.gameObject.SetActive(true);
                ItemImage.color = white;
                countText.text = itemInCraft.countToCraft.ToString();
                break;
            case ItemInQueueType.Unavailable:
                break;
            case ItemInQueueType.InProgress:
                    ItemImage.color = white;
                    countText.gameObject.SetActive(true);
                    countText.text = itemInCraft.countToCraft.ToString();
                break;
            
        }
    }

    /// <summary>
    /// Unavailable hides the item image and shows the lock and the coin cost. The other states hide
    /// both overlays and only set the image colour, leaving its active state as it was.
    /// </summary>
    public void DisplayItem()
    {
        switch (itemInCraft.type)
        {
            case ItemInQueueType.Available:
                ItemImage.color = halphOpacity;
                notificationPanel.gameObject.SetActive(false);
                LockImageTransform.gameObject.SetActive(false);
                break;
            case ItemInQueueType.Ready:
                ItemImage.color = white;
                notificationPanel.gameObject.SetActive(false);
                LockImageTransform.gameObject.SetActive(false);
                break;
            case ItemInQueueType.Unavailable:
                ItemImage.color = white;
                ItemImage.gameObject.SetActive(false);
                notificationPanel.gameObject.SetActive(true);
                LockImageTransform.gameObject.SetActive(true);
                notificationText.text = ItemInCraft.coinCost.ToString();
                break;
            case ItemInQueueType.InProgress:
                ItemImage.color = white;
                notificationPanel.gameObject.SetActive(false);
                LockImageTransform.gameObject.SetActive(false);
                break;
            
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
       
        // Clicks only count on locked slots, which the queue offers for sale; a null itemInCraft
        // throws here.
        if (itemInCraft.type == ItemInQueueType.Unavailable)
        {
            if (clickEvent != null)
            {
                // Forwards the click with this displayer as sender.
                clickEvent?.Invoke(this, new EventArgs());
            }
        }
    }
}
