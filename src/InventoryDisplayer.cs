/*
 * Binds every BaseInventoryItemView under pocketsParent to the inventory's slots by index once the
 * inventory exists. It routes their clicks to the selected-item controller and wires each cell's
 * drag event to every equipment view so they can highlight. Each view is redrawn on enable and
 * after binding. ResetItems rebinds the slots without changing any subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InventoryDisplayer : MonoBehaviour
{
    public SelectedItemController selected;
    public EquipmentDisplayer equipmentDisplayer;
    public InventorySO inventorySO;
    public Transform pocketsParent;
    public static Color InactiveColor = new Color(1, 1, 1, 0.42745098f);
    public static Color ActiveColor = new Color(1, 1, 1, 1);
    public Sprite availableitemSprite;
    public Sprite unavailableitemSprite;

    [HideInInspector] 
    public List<BaseInventoryItemView> items;

    void Awake()
    {
        StartCoroutine(GetItems());
    }

    private IEnumerator GetItems()
    {

        // Views are collected in hierarchy order, and view i is bound to inventorySlots[i], so
        // there must be at least as many slots as views.
        items = pocketsParent.GetComponentsInChildren<BaseInventoryItemView>().ToList();
        while (inventorySO.inventory == null)
        {
            yield return null;
        }
        for (int i = 0; i < items.Count; i++)
        {
            items[i].itemSlot = inventorySO.inventory.inventorySlots[i];
            items[i].ClickEvent += selected.Clicked;
            items[i].LongClickEvent += selected.LongClick;
            for (int j = 0; j < equipmentDisplayer.itemsView.Count; j++)
            {
                // Every equipment view subscribes to every cell's drag event, so a drag from any
                // cell updates all equipment highlights.
                items[i].draggableObject.OnDragEvent += equipmentDisplayer.itemsView[j].DragCall;
            }

        }
        DisplayInventory();
    }

    private void OnEnable()
    {
        DisplayInventory();
    }
    
    public void PseudoClick(object sender, EventArgs args)
    {
        BaseInventoryItemView cell = sender as BaseInventoryItemView;
    }

    public void DisplayInventory()
    {
        while(inventorySO.inventory == null)
        {
            return;
        }

        for (int i = 0; i < items.Count; i++)
        {
            items[i].DisplayItem();
        }
    }

    /// <summary>
    /// Only the slot references are replaced. The click and drag subscriptions from GetItems stay
    /// as they are.
    /// </summary>
    public void ResetItems()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].itemSlot = inventorySO.inventory.inventorySlots[i];
        }
    }
}
