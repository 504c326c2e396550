/*
 * An equipment slot view that shows its placeholder icon while the slot is empty. It also
 * highlights itself while an item of the same slot type is being dragged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EquipmnetItemView : BaseInventoryItemView
{
    public Image itemIcon;

    private void Awake()
    {
        draggableObject.OnDragEvent += DragCall;
    }

    public override void DisplayItem()
    {
        base.DisplayItem();
        // itemIcon is visible only when the slot holds noItemId, which makes it an empty-slot
        // placeholder.
        itemIcon.gameObject.SetActive(itemSlot.ItemID == InventorySlot.noItemId ? true : false);
    }

    public void ValueChange(object sender, EventArgs args)
    {
        DisplayItem();
    }

    public void DragCall(object sender, EventArgs args)
    {
        DraggableObject draggable = sender as DraggableObject;
        DragEventArgs dragArgs = args as DragEventArgs;
        // args must be DragEventArgs. At the start of a drag the highlight turns on only when the
        // slot types match, and at the end it always turns off.
        if (dragArgs.isBegin)
        {
            if (itemSlot.ItemSlotType == draggable.displayer.itemSlot.ItemSlotType)
            {
                HightlightImage.gameObject.SetActive(true);
            }
            else
            {
                HightlightImage.gameObject.SetActive(false);
            }
        }
        else
        {
            HightlightImage.gameObject.SetActive(false);
        }
    }
}
