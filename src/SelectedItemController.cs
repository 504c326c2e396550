/*
 * Tracks which inventory cell the player has selected and turns the action buttons into changes on
 * that cell's InventorySlot. Click and long-click handlers swap the selection, deselecting the
 * previous cell first, and long presses also open or close the description popup. Each action
 * finishes with UpdateButtons, so the Equip, Use, Delete and divide buttons match the slot's type
 * and location. Equip merges into the matching equipment slot and redraws the inventory, equipment
 * and chest views; delete, use and divide change the slot's count or clear it and redraw the cell.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SelectedItemController : MonoBehaviour {

    public InventorySO inventorySO;
    [HideInInspector]
    public BaseInventoryItemView selectedItem;
    public InventoryDisplayer inventoryDisplayer;
    public EquipmentDisplayer equipmentDisplayer;
    public ChestDisplayer chestDisplayer;
    public PlayerStatsSO playerstatsSO;
    public LocalizationDictionary localization;
    public ShowDescriptionOfItem description;

    public GameEvent showQuestPanel;

    public Button EquipButton;
    public Button UseButton;
    public Button DeleteButton;
    public Button divideButton;


    private void Awake() {
    }
    /// <summary>
    /// Enabling the panel always starts with no selection, so every button is disabled until a cell
    /// is clicked.
    /// </summary>
    private void OnEnable() {
        if (selectedItem != null) {
            selectedItem.DeselectObject();
            selectedItem = null;
        }
        UpdateButtons();
    }

    /// <summary>
    /// Resource, Story and Ammo can be deleted and, when CanDivide allows, split, but never
    /// equipped, and only Story can be used. Food can also be equipped from outside equipment and
    /// loot cells. Any other type can be deleted or equipped only while it is not in an equipment
    /// slot.
    /// </summary>
    public void UpdateButtons() {
        if (selectedItem == null || selectedItem.itemSlot.ItemID == InventorySlot.noItemId) {
            EquipButton.interactable = false;
            UseButton.interactable = false;
            DeleteButton.interactable = false;
            divideButton.interactable = false;
            return;
        }
        if (selectedItem.itemSlot.ItemSlotType == InventorySlotType.Resource || selectedItem.itemSlot.ItemSlotType == InventorySlotType.Story || selectedItem.itemSlot.ItemSlotType == InventorySlotType.Ammo) {
            DeleteButton.interactable = true;
            EquipButton.interactable = false;
            UseButton.interactable = (selectedItem.itemSlot.ItemSlotType == InventorySlotType.Story);
            divideButton.interactable = CanDivide();
        }
        else if (selectedItem.itemSlot.ItemSlotType == InventorySlotType.Food) {

            DeleteButton.interactable = true;
            divideButton.interactable = CanDivide();
            EquipButton.interactable = (!inventorySO.inventory.EquipmentSlots.Contains(selectedItem.itemSlot) && selectedItem.cellType != ItemCellType.Loot && selectedItem.cellType != ItemCellType.PlayerLoot);
            UseButton.interactable = (selectedItem.itemSlot.ItemSlotType == InventorySlotType.Food);
        }
        else {
            DeleteButton.interactable = (!inventorySO.inventory.EquipmentSlots.Contains(selectedItem.itemSlot));
            EquipButton.interactable = (!inventorySO.inventory.EquipmentSlots.Contains(selectedItem.itemSlot) && selectedItem.cellType != ItemCellType.Loot && selectedItem.cellType != ItemCellType.PlayerLoot);
            UseButton.interactable = false;
            divideButton.interactable = false;
        }
    }

    /// <summary>
    /// Only one cell is highlighted at a time because the old selection is deselected before the
    /// sender is selected.
    /// </summary>
    public void Clicked(object sender, EventArgs args) {
        BaseInventoryItemView cell = sender as BaseInventoryItemView;
        if (selectedItem != null) {
            selectedItem.DeselectObject();
            selectedItem = null;
        }
        selectedItem = cell;
        selectedItem.SelectItem();
        UpdateButtons();
    }

    public void LongClick(object sender, EventArgs args) {
        LongClickEventArgs longClick = args as LongClickEventArgs;
        BaseInventoryItemView cell = sender as BaseInventoryItemView;
        // A press on a different cell selects it first; a release only hides the popup and keeps
        // the selection.
        if (selectedItem != cell && longClick.pressed) {
            Clicked(sender, args);
        }
        if (longClick.pressed) {
            description.ShowDescription((sender as BaseInventoryItemView));
        } else {
            description.HideDescription();
        }
        UpdateButtons();
    }

    public void EquipSelectedItem() {
        if (selectedItem == null || selectedItem.itemSlot.ItemID == InventorySlot.noItemId) {
            return;
        }
        // Takes the first equipment slot whose SlotType equals the item's InventorySlotType. After
        // the merge, the inventory, equipment and chest views are redrawn, then the cell itself.
        InventorySlot equipmentSlot = inventorySO.inventory.EquipmentSlots.FirstOrDefault(item => item.SlotType == selectedItem.itemSlot.ItemInfo.InventorySlotType);
        equipmentSlot.MergeSlots(selectedItem.itemSlot);
        inventoryDisplayer.DisplayInventory();
        equipmentDisplayer.DisplayItems();
        chestDisplayer.DisplayItems();
        if (selectedItem != null) {
            selectedItem.DisplayItem();
        }
        UpdateButtons();
    }
    /// <summary>
    /// Works on any given cell rather than the selection and also refuses Resource items;
    /// UpdateButtons still reflects selectedItem.
    /// </summary>
    public void EquipSelectedItem(BaseInventoryItemView _item) {
        if (_item == null || _item.itemSlot.ItemID == InventorySlot.noItemId || _item.itemSlot.ItemSlotType == InventorySlotType.Resource) {
            return;
        }
        InventorySlot equipmentSlot = inventorySO.inventory.EquipmentSlots.FirstOrDefault(item => item.SlotType == _item.itemSlot.ItemInfo.InventorySlotType);
        equipmentSlot.MergeSlots(_item.itemSlot);
        inventoryDisplayer.DisplayInventory();
        equipmentDisplayer.DisplayItems();
        chestDisplayer.DisplayItems();
        if (_item != null) {
            _item.DisplayItem();
        }
        UpdateButtons();
    }

    /// <summary>
    /// Only opens confirmation through the parent PopUpController; the slot is changed in
    /// DeleteSelectedItemConfirmed.
    /// </summary>
    public void DeleteSelectedItem() {
        if (selectedItem == null) {
            UpdateButtons();
            return;
        }

        GetComponentInParent<PopUpController>().DeleteItem();
    }
    /// <summary>
    /// Unequips first when the slot is in the equipment list, sends a destroy event with count 1,
    /// then clears the slot, redraws the cell and drops the selection. selectedItem must be set.
    /// </summary>
    public void DeleteSelectedItemConfirmed() {
        if (inventorySO.inventory.EquipmentSlots.Contains(selectedItem.itemSlot)) {
            inventorySO.inventory.UnequipItem(selectedItem.itemSlot);
        }
        Inventory.SendItemEvent(new EventItemInfo {
            type = ItemEventType.decome.ToString(),
            itemType = selectedItem.itemSlot.ItemType.ToString(),
            itemName = selectedItem.itemSlot.ItemName,
            detail1 = ItemDetail1.destroy.ToString(),
            objectName = "character",
            count = 1
        });
        selectedItem.itemSlot.ClearSlot();
        selectedItem.DeselectObject();
        selectedItem.DisplayItem();
        selectedItem = null;
        UpdateButtons();
    }

    /// <summary>
    /// Deletes the given cell's item at once with the same destroy event but without the unequip
    /// step.
    /// </summary>
    public void DeleteSomeItenWithoutConfirm(BaseInventoryItemView _item) {
        Inventory.SendItemEvent(new EventItemInfo {
            type = ItemEventType.decome.ToString(),
            itemType = _item.itemSlot.ItemType.ToString(),
            itemName = _item.itemSlot.ItemName,
            detail1 = ItemDetail1.destroy.ToString(),
            objectName = "character",
            count = 1
        });
        _item.itemSlot.ClearSlot();
        _item.DeselectObject();
        _item.DisplayItem();
        _item = null;
        UpdateButtons();
    }

    /// <summary>
    /// A Story item is removed whole and showQuestPanel is raised. Food adds its stats to
    /// playerstatsSO, sends a feed event and takes one from the stack. selectedItem must be set.
    /// </summary>
    public void UseSelectedItem() {

        if (selectedItem.itemSlot.ItemID == InventorySlot.noItemId || (selectedItem.itemSlot.ItemSlotType != InventorySlotType.Food && selectedItem.itemSlot.ItemSlotType != InventorySlotType.Story)) {
            UpdateButtons();
            return;
        }
        if (selectedItem.itemSlot.ItemSlotType == InventorySlotType.Story) {
            DeleteSomeItenWithoutConfirm(selectedItem);
            showQuestPanel.Raise();
        } else {
            Inventory.SendItemEvent(new EventItemInfo {
                type = ItemEventType.decome.ToString(),
                itemType = selectedItem.itemSlot.ItemType.ToString(),
                itemName = selectedItem.itemSlot.ItemName,
                detail1 = ItemDetail1.feed.ToString(),
                objectName = "character",
                count = 1
            });

            (selectedItem.itemSlot.ItemInfo as FoodItemInfo).AddStats(playerstatsSO);
            // Example: a stack of 1 drops to 0, so the slot is cleared and the selection dropped;
            // a stack of 3 drops to 2 and only the cell is redrawn.
            selectedItem.itemSlot.CurrentCount--;
            if (selectedItem.itemSlot.CurrentCount <= 0) {
                selectedItem.itemSlot.ClearSlot();
                selectedItem.DeselectObject();
                selectedItem.DisplayItem();
                selectedItem = null;
            } else {
                selectedItem.DisplayItem();
            }
        }
        UpdateButtons();
    }
    /// <summary>
    /// Food-only variant for any cell; unlike UseSelectedItem it sends no item event.
    /// </summary>
    public void UseSelectedItem(BaseInventoryItemView _item) {

        if (_item.itemSlot.ItemID == InventorySlot.noItemId || _item.itemSlot.ItemSlotType != InventorySlotType.Food) {
            UpdateButtons();
            return;
        }
        (_item.itemSlot.ItemInfo as FoodItemInfo).AddStats(playerstatsSO);
        _item.itemSlot.CurrentCount--;

        if (_item.itemSlot.CurrentCount <= 0) {
            _item.itemSlot.ClearSlot();
            _item.DeselectObject();
            _item.DisplayItem();
            _item = null;
        } else {
            _item.DisplayItem();
        }

        UpdateButtons();
    }
    /// <summary>
    /// Splits the stack by integer division: the new stack gets CurrentCount / 2 and the original
    /// keeps the rest, so 5 leaves 3 in place and moves 2. The new slot copies the item info and
    /// durability and is swapped into the first empty inventory slot.
    /// </summary>
    public void Dvivide() {
        if (selectedItem == null) {
            UpdateButtons();
            return;
        }

        InventorySlot divideSlot = new InventorySlot();
        divideSlot.available = true;
        divideSlot.SlotType = Inventory.AllSlotType;

        int divideCount = selectedItem.itemSlot.CurrentCount / 2;

        divideSlot.ItemInfo = selectedItem.itemSlot.ItemInfo;
        divideSlot.currentDurability = selectedItem.itemSlot.currentDurability;
        divideSlot.CurrentCount = divideCount;
        selectedItem.itemSlot.CurrentCount -= divideCount;

        int emptySlot = inventorySO.inventory.FindFirstEmptySlot();
        InventorySlot.SwapItems(divideSlot, inventorySO.inventory.inventorySlots[emptySlot]);
        Debug.Log(inventorySO.inventory.inventorySlots[emptySlot].ItemID);
        Debug.Log(emptySlot);

        selectedItem.itemSlot.ValuesChanged();
        UpdateButtons();
    }
    /// <summary>
    /// Needs a selection, at least two items so both halves are non-empty, a free slot that is
    /// available, empty and of Inventory.AllSlotType, and a non-negative FindFirstEmptySlot result.
    /// </summary>
    bool CanDivide() {
        if (selectedItem == null) {
            return false;
        }
        if (selectedItem.itemSlot.CurrentCount <= 1) {
            return false;
        }
        if (inventoryDisplayer.inventorySO.inventory.inventorySlots.Any(slot => slot.available && slot.ItemID == InventorySlot.noItemId && slot.SlotType == Inventory.AllSlotType) == false) {
            return false;
        }
        if (inventorySO.inventory.FindFirstEmptySlot() == -1) {
            return false;
        }
        return true;
    }
}
