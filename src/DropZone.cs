/*
 * Makes an object a drop target for dragged inventory items. While a drag hovers over it, it
 * writes itself into the DraggableObject's expectedParent, and clears that field when the pointer
 * leaves. The drop itself is handled by DraggableObject.OnEndDrag, which reads expectedParent;
 * OnDrop does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DropZone : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    public void OnDrop(PointerEventData eventData)
    {
        
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (eventData.pointerDrag == null)
        {
            return;
        }

        DraggableObject draggable = eventData.pointerDrag.GetComponent<DraggableObject>();
        if (draggable != null)
        {
            BaseInventoryItemView display = GetComponent<BaseInventoryItemView>();
            if (display != null)
            {
                // Loot cells never become a target, so items cannot be dropped into loot.
                if (display.cellType == ItemCellType.Loot || display.cellType == ItemCellType.PlayerLoot)
                {
                    return;
                }
            }
            draggable.expectedParent = transform;
        }
    }

    

    public void OnPointerExit(PointerEventData eventData)
    {
        if (eventData.pointerDrag == null)
        {
            return;
        }
        
        DraggableObject draggable = eventData.pointerDrag.GetComponent<DraggableObject>();
        if (draggable != null)
        {
            // Leaving clears the target, so a release outside any zone only snaps the item back.
            draggable.expectedParent = null;
        }
    }
}
