/*
 * Shows one page of the player's chest storage in a grid of item views, and handles buying locked
 * pages, sorting, and moving the first page's contents into the inventory. Awake gathers the
 * grid's views and wires their clicks to the selector and their display events to the take-all
 * button state. DisplayList decides what a page index shows: an open page is shown, and a buyable
 * page opens a purchase popup and is shown at once. Any other page falls back to the previous
 * index. ShowList rebinds each view to the slot at the same position, so a page needs at least as
 * many slots as there are views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlayerChestDisplayer : MonoBehaviour
{
    public Transform Grid;
    public PlayerChestSO playerChest;
    public SelectedItemController Selector;
    public Button TakeAllButton;
    public PopUpController popup;
    public PlayerStatsSO playerStatsSO;

    public DeffaultMenuState deffaultMenuState;
    [HideInInspector]
    public List<BaseInventoryItemView> displayers;
    private List<PlayerChestTopButtonsDisplayer> topButtons;

    /// <summary>
    /// Pages up to this index cost nothing. The price of page i is (i - freePackIndex) *
    /// pricePerLevel, so page 4 costs (4 - 2) * 100 = 200 gold.
    /// </summary>
    private int freePackIndex = 2;
    private int pricePerLevel = 100;
    /// <summary>
    /// Set by DisplayList when a purchase popup opens and read later by BuySlots, so the popup must
    /// be shown before BuySlots runs.
    /// </summary>
    private int buyIndex;
    private Inventory inventory;

    private void Awake()
    {
        inventory = Selector.inventorySO.inventory;
        // GetComponentsInChildren skips inactive children by default, so only the views active at
        // Awake are wired.
        displayers = Grid.GetComponentsInChildren<BaseInventoryItemView>().ToList();
        for (int i = 0; i < displayers.Count; i++)
        {
            displayers[i].ClickEvent += Selector.Clicked;
            displayers[i].LongClickEvent += Selector.LongClick;
            displayers[i].OnDisplayEvent += SetTakeAllButton;
        }
        for (int chestIndex = 1; chestIndex < playerChest.playerChest.playerChestLists.Count; chestIndex++)
        {
            for (int cellIndex = 0; cellIndex < playerChest.playerChest.playerChestLists[chestIndex].Count; cellIndex++)
            {
                playerChest.playerChest.playerChestLists[chestIndex][cellIndex].OnSomeValuesChanged += displayers[chestIndex].OnDisplayCall;
            }
        }
    }
    public void OnEnable() {
        DisplayList(0);
    }

    public void DisplayList(int index)
    {
        if (playerChest.playerChest == null) return;
        // Stores the requested page before any checks, then corrects it to index - 1 if the page
        // falls back.
        deffaultMenuState.chestPage = index;

        if (!playerChest.playerChest.IsListOpend(index))
        {
            if (playerChest.playerChest.CanBuyList(index))
            {
                // Only the price is shown here; gold changes and slots unlock later in BuySlots,
                // which uses the buyIndex saved just below.
                popup.BuyChestSlots((index - freePackIndex) * pricePerLevel);
                ShowList(index);
                buyIndex = index;
            }
            else
            {
                deffaultMenuState.chestPage = index - 1;
                // Steps back one page per call and stops at the first page that is open or
                // buyable.
                DisplayList(index - 1);
            }
            return;
        }

        ShowList(index);
    }
    public void ShowList(int index) {
        List<InventorySlot> slots = playerChest.playerChest.playerChestLists[index];
        for (int i = 0; i < displayers.Count; i++)
        {
            // Unsubscribing from the old slot first means a view redraws only for the slot it now
            // shows; otherwise changes on a previous page would still redraw it.
            displayers[i].itemSlot.OnSomeValuesChanged -= displayers[i].OnDisplayCall;
            displayers[i].itemSlot = slots[i];
            displayers[i].itemSlot.OnSomeValuesChanged += displayers[i].OnDisplayCall;
            displayers[i].DisplayItem();
        }
    }

    public void SetTakeAllButton() {
        // The button is enabled as soon as any shown slot holds an item, and disabled when every
        // slot's ItemID equals noItemId.
        TakeAllButton.interactable = displayers.All(itemView => itemView.itemSlot.ItemID == InventorySlot.noItemId) == false;
    }

    /// <summary>
    /// This overload matches an EventHandler signature so it can be subscribed to each view's
    /// OnDisplayEvent.
    /// </summary>
    public void SetTakeAllButton(object sender, EventArgs args) {
        SetTakeAllButton();
    }

    public void SetTopButtons()
    {
        for (int i = 0; i < topButtons.Count; i++)
        {
            if (playerChest.playerChest.IsListOpend(i))
            {
                topButtons[i].DisplayOpened();
            }
            else
            {
                topButtons[i].DisplayClosed((i - freePackIndex) * pricePerLevel);
            }
        }
    }

    public void BuySlots()
    {
        // Free pages are never charged, and nothing is unlocked for them.
        if (buyIndex <= freePackIndex)
        {
            return;
        }
        else
        {
            // Gold is taken by passing a negative change; with buyIndex 3 that is -((3 - 2) * 100)
            // = -100. Every slot on that page is then marked available.
            playerStatsSO.playerManager.ChangeGoldCoin(-((buyIndex - freePackIndex) * pricePerLevel));
            for (int i = 0; i < playerChest.playerChest.playerChestLists[buyIndex].Count; i++)
            {
                playerChest.playerChest.playerChestLists[buyIndex][i].available = true;
            }

            ShowList(buyIndex);
            SetTopButtons();
        }
    }

    public void TakeAll()
    {
        EventItemInfo eventItemInfo = new EventItemInfo();
        // Only page 0 is emptied. Empty slots are skipped, and each filled slot goes to the
        // inventory's ComplexAdd with one shared EventItemInfo.
        List<InventorySlot> inventorySlots = playerChest.playerChest.playerChestLists[0];
        for (int i = 0; i < inventorySlots.Count; i++)
        {
            if (inventorySlots[i].ItemID == InventorySlot.noItemId) continue;
            inventory.ComplexAdd(inventorySlots[i], eventItemInfo, false, false, false);
        }
    }
    public void Sort() {
        // Replaces page 0 with a new list ordered by descending ItemID. Index is renumbered to
        // match the new positions, and DisplayList(0) rebinds the views to the new list.
        playerChest.playerChest.playerChestLists[0] = playerChest.playerChest.playerChestLists[0].OrderByDescending((it) => it.ItemID).ToList();
        for (int i = 0; i < playerChest.playerChest.playerChestLists[0].Count; i++)
        {
            playerChest.playerChest.playerChestLists[0][i].Index = i;
        }
        DisplayList(0);
    }
}
