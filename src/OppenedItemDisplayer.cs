using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A cell of the technology screen showing one item the selected technology unlocks. Press shows
/// the item's description and release hides it; the sibling index is the item's position in the
/// technology's oppenedItems.
/// </summary>
public class OppenedItemDisplayer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Image MainImage;
    public Image Background;

    public Sprite availableBackground;
    public Sprite unavailableBackground;

    public event System.EventHandler showDescriptionEvent;

    public void SetItem(Sprite sprite)
    {
        MainImage.sprite = sprite;
    }

    public void Activate()
    {
        MainImage.gameObject.SetActive(true);
        Background.sprite = availableBackground;
    }

    public void Deactivate()
    {
        MainImage.gameObject.SetActive(false);
        Background.sprite = unavailableBackground;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Empty cells (past the unlocked items) raise nothing.
        if (showDescriptionEvent != null && MainImage.gameObject.activeInHierarchy)
        {
            showDescriptionEvent(this, new ComponentDescriptionEventArgs(transform.GetSiblingIndex(), true));
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (showDescriptionEvent != null && MainImage.gameObject.activeInHierarchy)
        {
            showDescriptionEvent(this, new ComponentDescriptionEventArgs(transform.GetSiblingIndex(), false));
        }
    }
}
