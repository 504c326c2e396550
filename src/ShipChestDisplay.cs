/*
 * Shows the contents of the currently opened ship chest in a grid of item views. OnEnable wires
 * each view's clicks to the selector and its display callback to the take-all button. ShowList
 * then binds view i to chest slot i and redraws it. TakeAll passes every occupied chest slot to
 * the inventory, and Sort reorders the chest's slots by item ID and rebinds the views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShipChestDisplay : MonoBehaviour
{
    public PlayerChestsStorage chestsStorageSO;
    public Transform grid;
    public SelectedItemController selector;
    public Button takeAllButton;

    [HideInInspector]
    public List<BaseInventoryItemView> displayers;

    public InventorySO inventorySO;

    private void OnEnable()
    {
        // Views are taken in hierarchy order, which is the order in which they are matched to
        // chest slots.
        displayers = grid.GetComponentsInChildren<BaseInventoryItemView>().ToList();

        for (int i = 0; i < displayers.Count; i++)
        {
            displayers[i].ClickEvent += selector.Clicked;
            displayers[i].LongClickEvent += selector.LongClick;
            displayers[i].OnDisplayEvent += SetTakeAllButton;
        }

        for (int i = 1; i < chestsStorageSO.currentChest.inventorySlots.Count; i++)
        {
            chestsStorageSO.currentChest.inventorySlots[i].OnSomeValuesChanged += displayers[i].OnDisplayCall;
        }

        ShowList();
    }

    private void OnDisable()
    {
        for (int i = 0; i < displayers.Count; i++)
        {
            displayers[i].ClickEvent -= selector.Clicked;
            displayers[i].LongClickEvent -= selector.LongClick;
            displayers[i].OnDisplayEvent -= SetTakeAllButton;
            displayers[i].itemSlot.OnSomeValuesChanged -= displayers[i].OnDisplayCall;
        }

        for (int i = 1; i < chestsStorageSO.currentChest.inventorySlots.Count; i++)
        {
            chestsStorageSO.currentChest.inventorySlots[i].OnSomeValuesChanged -= displayers[i].OnDisplayCall;
        }
    }

    public void ShowList()
    {
        for (int i = 0; i < displayers.Count; i++)
        {
            // Slots are indexed by view index, so the chest needs at least as many slots as the
            // grid has views.
            displayers[i].itemSlot = chestsStorageSO.currentChest.inventorySlots[i];
            displayers[i].itemSlot.OnSomeValuesChanged += displayers[i].OnDisplayCall;
            displayers[i].DisplayItem();
        }
    }

    public void SetTakeAllButton(object sender, System.EventArgs args)
    {

        // The button is enabled while at least one view holds an item; an all-empty chest disables
        // it.
        takeAllButton.interactable = !displayers.All(itemView => itemView.itemSlot.ItemID == InventorySlot.noItemId);
    }

    public void TakeAll()
    {
        EventItemInfo eventItem = new EventItemInfo();

        var chestSlots = chestsStorageSO.currentChest.inventorySlots;

        for (int i = 0; i < chestSlots.Count; i++)
        {
            if (chestSlots[i].ItemID == InventorySlot.noItemId)
                continue;

            // Empty slots are skipped; each occupied slot goes through the inventory's ComplexAdd
            // with one shared event record whose fields are never set.
            inventorySO.inventory.ComplexAdd(chestSlots[i], eventItem, false, false, false);
        }
    }

    public void Sort()
    {
        // Sorts descending by ItemID, then rewrites each slot's Index to its new position so that
        // slot and list order agree.
        chestsStorageSO.currentChest.inventorySlots = chestsStorageSO.currentChest.inventorySlots.OrderByDescending(it => it.ItemID).ToList();

        for (int i = 0; i < chestsStorageSO.currentChest.inventorySlots.Count; i++)
            chestsStorageSO.currentChest.inventorySlots[i].Index = i;

        ShowList();
    }
}
