/*
 * Binds the equipment views to the inventory's EquipmentSlots by index once the inventory object
 * exists. It subscribes each view's click and long-click events to the selector, and each slot's
 * change event to the view's redraw. Enabling and disabling also switch the inventory's InUICamera
 * child on and off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EquipmentDisplayer : MonoBehaviour
{
    public InventorySO inventorySO;
    public SelectedItemController Selector;
    public List<EquipmnetItemView> itemsView;

    private void Awake()
    {
        StartCoroutine(SetSlots());
    }

    public IEnumerator SetSlots()
    {
        // Waits one frame at a time until the inventory is assigned.
        while (inventorySO.inventory == null)
        {
            yield return null;
        }
        // Requires EquipmentSlots to have at least as many entries as itemsView. View i shows slot
        // i.
        for (int i = 0; i < itemsView.Count; i++)
        {
            itemsView[i].itemSlot = inventorySO.inventory.EquipmentSlots[i];
            itemsView[i].ClickEvent += Selector.Clicked;
            itemsView[i].LongClickEvent += Selector.LongClick;
            itemsView[i].itemSlot.OnSomeValuesChanged += itemsView[i].ValueChange;
        }
        DisplayItems();
    }

    public void OnEnable()
    {
        // Assumes the inventory has an InUICamera child. Before inventorySO.inventory is set,
        // SetSlots binds and displays the views once it comes.
        if (inventorySO.inventory != null)
        {
            inventorySO.inventory.transform.Find("InUICamera").gameObject.SetActive(true);
        }
        // Does nothing until the inventory exists. SetSlots performs the first redraw.
        DisplayItems();
    }

    public void DisplayItems()
    {
        if (inventorySO.inventory == null)
        {
            return;
        }
        for (int i = 0; i < itemsView.Count; i++)
        {
            itemsView[i].DisplayItem();
        }
    }

    private void OnDisable()
    {
        if (inventorySO.inventory != null)
        {
            inventorySO.inventory.transform.Find("InUICamera").gameObject.SetActive(false);
        }
    }
}
