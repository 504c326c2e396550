/*
 * Shows a chest's loot in a grid of item views and lets the player take it. Awake starts SetSlots,
 * which wires each view's click, long-click and display events, waits until the box has a drop
 * container with loot, binds views to loot slots by index and displays them. OnEnable refreshes
 * the views and the header. The take-all handler moves items into the inventory, and both the
 * take-all and close handlers let the container check whether it should be destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public class ChestDisplayer : MonoBehaviour
{
    [HideInInspector][SerializeField]
    public List<BaseInventoryItemView> itemsView;
    [SerializeField] public InventorySO inventorySO;
    [SerializeField] public LocalizationDictionary localization;
    [SerializeField] public InventoryDisplayer inventoryDisplayer;
    [SerializeField] public SelectedItemController Selector;
    [SerializeField] public Transform gridTransform;
    [SerializeField] public Button TakeAllButton;
    [SerializeField] public Button CloseButton;
    [SerializeField] public Text headerText;
    [SerializeField] public BoxSO box;

    private string defaultKey = "_default_chest_name";

    private void Awake()
    {
        StartCoroutine(SetSlots());
    }
    public IEnumerator SetSlots()
    {
        itemsView = gridTransform.GetComponentsInChildren<BaseInventoryItemView>().ToList();
        for (int i = 0; i < itemsView.Count; i++)
        {
            itemsView[i].ClickEvent += Selector.Clicked;
            itemsView[i].LongClickEvent += Selector.LongClick;
            itemsView[i].OnDisplayEvent += SetTakeAllButton;
        }
        // Polls once per frame until loot exists; until then the views have no slots bound.
        while(box.dropContainer == null || box.dropContainer.loot.Count == 0)
        {
            yield return null;
        }
        for (int i = 0; i<itemsView.Count; i++)
        {
            // Views and loot are paired by index, so loot needs at least as many entries as there
            // are views.
            itemsView[i].itemSlot = box.dropContainer.loot[i];
        }
        DisplayItems();
    }

    private void OnEnable()
    {
        DisplayItems();
        SetTakeAllButton();
        // The header falls back to the default chest name (also while the box has no container),
        // and to "not localized" if that key is missing too.
        headerText.text = localization.GetLocalizedValueName(box.dropContainer == null ? defaultKey : box.dropContainer.lootKey, localization.GetLocalizedValueName(defaultKey,"not localized"));
    }
    public void DisplayItems()
    {
        // Leaves the views as they are when there is no loot to show.
        if (box.dropContainer == null || box.dropContainer.loot.Count == 0) { return; }
        for (int i = 0; i < itemsView.Count; i++)
        {
            itemsView[i].itemSlot = box.dropContainer.loot[i];
        }
        for (int i = 0; i < itemsView.Count; i++)
        {
            itemsView[i].DisplayItem();
        }
    }

    private void OnDisable()
    {
        if (box.dropContainer != null && box.dropContainer.loot.All((item) => item.ItemID == InventorySlot.noItemId))
        {
        }
    }

    public void OnTakeAllButtonClick()
    {
        // isVisible is cleared while AddItems moves the loot and is set back afterward.
        box.dropContainer.isVisible = false;
        inventorySO.inventory.AddItems(box.dropContainer, false);
        box.dropContainer.isVisible = true;
        inventoryDisplayer.DisplayInventory();
        DisplayItems();
        SetTakeAllButton();
        // Once every loot slot holds noItemId, the chest closes itself and the container checks
        // whether it should be destroyed.
        if (box.dropContainer.loot.All((item) => item.ItemID == InventorySlot.noItemId))
        {
            CloseButton.onClick.Invoke();
            box.dropContainer.CheckForDestroy();
        }
    }
    public void SetTakeAllButton()
    {
        // Enabled when at least one view's slot holds an item.
        TakeAllButton.interactable = !itemsView.All((itemView) => itemView.itemSlot.ItemID == InventorySlot.noItemId);
    }
    /// <summary>
    /// Event-handler form, subscribed to each view's OnDisplayEvent in SetSlots.
    /// </summary>
    public void SetTakeAllButton(object sender, System.EventArgs args)
    {
        SetTakeAllButton();
    }
    public void OnCloseButton()
    {
        if (box.dropContainer != null)
        {
            box.dropContainer.CheckForDestroy();
        }
    }
}
