/*
 * Shows the loot of a dead player in a grid of views bound by index to playerLoot.items. Clicks go
 * to the selected-item controller. TakeAll moves every item it can into the inventory and closes
 * the panel once the loot is empty. OnClose then destroys the DeadPlayer object if nothing is
 * left.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlayerLootDisplayer : MonoBehaviour
{
    public SelectedItemController selected;
    public Transform gridTransform;
    public Button closeButton;
    public InventorySO inventory;

    private List<BaseInventoryItemView> itemsDisplayers;

    void Awake()
    {
        // Unlike the other displayers, Awake binds immediately, so inventory.inventory and
        // playerLoot must already exist when it runs.
        itemsDisplayers = gridTransform.GetComponentsInChildren<BaseInventoryItemView>().ToList();
        for (int i = 0; i < itemsDisplayers.Count; i++)
        {
            itemsDisplayers[i].itemSlot = inventory.inventory.playerLoot.items[i];
            itemsDisplayers[i].ClickEvent += selected.Clicked;
            itemsDisplayers[i].LongClickEvent += selected.LongClick;
        }
    }

    public void OnEnable()
    {
        DisplayItems();
    }

    private void DisplayItems()
    {
        for (int i = 0; i < itemsDisplayers.Count; i++)
        {
            itemsDisplayers[i].DisplayItem();
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < itemsDisplayers.Count; i++)
        {
            itemsDisplayers[i].ClickEvent -= selected.Clicked;
            itemsDisplayers[i].LongClickEvent -= selected.LongClick;
        }
    }

    public void TakeAll()
    {
        // A single empty EventItemInfo is shared by every ComplexAdd call in the loop.
        EventItemInfo eventItem = new EventItemInfo();

        for (int i = 0; i < itemsDisplayers.Count; i++)
        {
            // Empty slots are skipped; the others go through ComplexAdd without notifications;
            // items that do not fit stay in the loot.
            if (inventory.inventory.playerLoot.items[i].ItemID == InventorySlot.noItemId)
            {
                continue;
            }
            inventory.inventory.ComplexAdd(inventory.inventory.playerLoot.items[i], eventItem, false, false, true);
            itemsDisplayers[i].DisplayItem();
        }
        // The panel closes only when every loot slot is empty, so any leftover items keep it open.
        if(inventory.inventory.playerLoot.items.All(s => s.ItemID == InventorySlot.noItemId))
        {
            closeButton.onClick.Invoke();
        }
    }

    public void OnClose()
    {
        // The corpse object is destroyed only when no loot remains, so closing with items left
        // keeps them available.
        if (inventory.inventory.playerLoot.items.All(s => s.ItemID == InventorySlot.noItemId))
        {
            GameObject deadPlayer = GameObject.FindGameObjectWithTag("DeadPlayer");
            if (deadPlayer != null)
            {
                Destroy(deadPlayer);
            }
        }
    }
}
