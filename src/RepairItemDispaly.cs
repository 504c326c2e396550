/*
 * Shows the repair panel for the current cell: the technology's name and icon plus one slot per
 * recipe component, filled from the cell's saved repair parts. When enabled it registers itself on
 * the ship storage and rebuilds its slots. Items dropped onto a slot are added only up to the
 * component's needed count. The accepted amount is written back to the cell's repair parts and
 * reported as an item event. After every change CanBuild unlocks the build button once each part
 * has reached its needed count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RepairItemDispaly : MonoBehaviour
{
    public SpriteAtlasContainer spriteAtlasSO;
    public LocalizationDictionary localizationSO;
    public PlayerShipStuffStorage shipStuffStorageSO;
    public ItemsStorage itemsStorageSO;

    public Text subjectText;
    public Image itemImage;
    public Transform partsCellsParent;
    private List<RecipeComponent> recipeComponents;
    private List<RepairPartDisplay> partDisplayers;
    public ShowDescriptionOfItem descriptionDisplayer;
    public List<InventorySlot> allItemSlots;
    private List<RepairPart> repairParts;
    public Button buildButton;

    /// <summary>
    /// Fixed number of slots created, whatever the recipe size.
    /// </summary>
    private readonly int allSlotsCount = 8;
    private void Awake()
    {
        Init();
    }
    /// <summary>
    /// Rebuilds the slots on each enable so they match whichever cell is current at that moment.
    /// </summary>
    private void OnEnable()
    {
        shipStuffStorageSO.repairItemDisplay = this;
        PlaceParts();
    }
    /// <summary>
    /// Runs once in Awake, so the description handlers are attached a single time even though the
    /// panel may be enabled many times.
    /// </summary>
    private void Init()
    {
        partDisplayers = partsCellsParent.GetComponentsInChildren<RepairPartDisplay>().ToList();
        for (int i = 0; i < partDisplayers.Count; i++)
        {
            partDisplayers[i].ShowDesctiptionEvent += descriptionDisplayer.ShowDescriptionInRepairObj;
        }
    }

    public void PlaceParts()
    {
        recipeComponents = shipStuffStorageSO.GetReciepeInfo();
        repairParts = shipStuffStorageSO.currentCellManager.repairItem.repairParts;

        subjectText.text = localizationSO.GetLocalizedValueName(shipStuffStorageSO.currentTechnology.name, "not localized");

        itemImage.sprite = spriteAtlasSO.GetTechnologySpriteById(shipStuffStorageSO.currentTechnology.id);
       
        InitSlots();
        
    }

    /// <summary>
    /// Slots past the recipe's component count stay unavailable with no item. Displayer i is bound
    /// to slot i, so a slot's Index is also its displayer's position; the maxCount lookups in
    /// TryAddItem depend on this.
    /// </summary>
    private void InitSlots()
    {
        allItemSlots = new List<InventorySlot>();
        for (int i = 0; i < allSlotsCount; i++)
        {       
            allItemSlots.Add(new InventorySlot());
            allItemSlots[i].Index = i;
            allItemSlots[i].available = false;
            allItemSlots[i].SlotType = Inventory.AllSlotType;
            if(i < recipeComponents.Count)
            {
                BaseItemInfo item = itemsStorageSO.Items.FirstOrDefault(someItem => someItem.Id == recipeComponents[i].id);
                if (item != null)
                {
                    allItemSlots[i].available = true;
                    allItemSlots[i].ItemInfo = item;
                }
                RepairPart part = repairParts.FirstOrDefault(somePart => somePart.id == recipeComponents[i].id);
                allItemSlots[i].CurrentCount = part == null ? 0 : part.count;
                
            }
            allItemSlots[i].SlotEvent += TryAddItem;
        }
        for (int i = 0; i < partDisplayers.Count; i++)
        {
            partDisplayers[i].itemSlot = allItemSlots[i];
            var component = recipeComponents.Find(someRec => someRec.id == partDisplayers[i].itemSlot.ItemID);
            if (component != null)
            {
                partDisplayers[i].maxCount = component.neededCount;
            }       
            partDisplayers[i].DisplayItem();       
        }

        CanBuild();
    }

    /// <summary>
    /// Adds the incoming stack to every available displayer slot holding the same item, capped at
    /// that slot's needed count. For example, with current 3, incoming 5 and max 6, 3 are added and
    /// 2 stay in the incoming slot. Each new total is copied into the cell's repair parts.
    /// </summary>
    public void TryAddItem(InventorySlot _incomingSlot )
    {
        var eventInfo = new EventItemInfo();
        eventInfo.type = ItemEventType.decome.ToString();
        eventInfo.itemType = _incomingSlot.ItemType.ToString();
        eventInfo.itemName = _incomingSlot.ItemName;
        eventInfo.detail1 = ItemDetail1.produced.ToString();
        eventInfo.detail2 = BuildingLocation.ship.ToString();
        eventInfo.objectName = shipStuffStorageSO.currentTechnology.name;

        for (int i = 0; i < partDisplayers.Count; i++)
        {
            if (partDisplayers[i].itemSlot.ItemID == _incomingSlot.ItemID
                && partDisplayers[i].itemSlot.ItemID != InventorySlot.noItemId
                && partDisplayers[i].itemSlot.available)
            {
                if (partDisplayers[i].itemSlot.CurrentCount + _incomingSlot.CurrentCount <= partDisplayers[partDisplayers[i].itemSlot.Index].maxCount)
                {
                    eventInfo.count = _incomingSlot.CurrentCount;
                    partDisplayers[i].itemSlot.CurrentCount += _incomingSlot.CurrentCount;
                    _incomingSlot.ClearSlot();
                }
                else
                {
                    int addedCount = partDisplayers[partDisplayers[i].itemSlot.Index].maxCount - partDisplayers[i].itemSlot.CurrentCount;
                    eventInfo.count = addedCount;
                    partDisplayers[i].itemSlot.CurrentCount = partDisplayers[partDisplayers[i].itemSlot.Index].maxCount;
                    _incomingSlot.CurrentCount -= addedCount;

                }
                shipStuffStorageSO.currentCellManager.repairItem.repairParts.Find(somePart => somePart.id == partDisplayers[i].itemSlot.ItemID).count = partDisplayers[i].itemSlot.CurrentCount;

                _incomingSlot.ValuesChanged();
                partDisplayers[i].itemSlot.ValuesChanged();

            }
        }
        Inventory.SendItemEvent(eventInfo);
        CanBuild();
    }
    /// <summary>
    /// Handler for a slot's SlotEvent: the sender is the target slot and the args carry the dropped
    /// slot. Mismatched, empty or unavailable targets are ignored before any event is built.
    /// </summary>
    private void TryAddItem(object sender, EventArgs args)
    {
        InventorySlot thisItem = sender as InventorySlot;
        InventorySlot incomingItem = (args as SlotEventArgs).Slot;
        if (thisItem.ItemID != incomingItem.ItemID || thisItem.ItemID == InventorySlot.noItemId || !thisItem.available)
        {
            return;
        }
        var eventInfo = new EventItemInfo();
        eventInfo.type = ItemEventType.decome.ToString();
        eventInfo.itemType = incomingItem.ItemType.ToString();
        eventInfo.itemName = incomingItem.ItemName;
        eventInfo.detail1 = ItemDetail1.produced.ToString();
        eventInfo.detail2 = BuildingLocation.ship.ToString();
        eventInfo.objectName = shipStuffStorageSO.currentTechnology.name;
        if (thisItem.CurrentCount + incomingItem.CurrentCount <= partDisplayers[thisItem.Index].maxCount)
        {
            eventInfo.count = incomingItem.CurrentCount;
            thisItem.CurrentCount += incomingItem.CurrentCount;
            incomingItem.ClearSlot();
        }
        else
        {
            int addedCount = partDisplayers[thisItem.Index].maxCount - thisItem.CurrentCount;
            eventInfo.count = addedCount;
            thisItem.CurrentCount = partDisplayers[thisItem.Index].maxCount;
            incomingItem.CurrentCount -= addedCount;

        }
        Inventory.SendItemEvent(eventInfo);

        shipStuffStorageSO.currentCellManager.repairItem.repairParts.Find(someProd => someProd.id == partDisplayers[thisItem.Index].itemSlot.ItemID).count = thisItem.CurrentCount;
        CanBuild();
    }

    /// <summary>
    /// Checks only the first repairParts.Count displayers. The button is enabled only when each of
    /// them holds at least its maxCount.
    /// </summary>
    public bool CanBuild()
    {
        for (int i = 0; i < repairParts.Count; i++)
        {
            if (partDisplayers[i].maxCount > partDisplayers[i].itemSlot.CurrentCount)
            {
                buildButton.interactable = false;
                return false;
            }
        }
        buildButton.interactable = true;
        return true;
        
    }
    
}
