/*
 * Shows one equipment slot of the inventory on screen and lets the food slot be eaten. Start picks
 * the slot whose SlotType matches DisplayType and subscribes Display to both that slot's change
 * event and the item view's display event, so any change redraws it. Display chooses which widgets
 * to show from the slot's display status. UseHeal applies the food's stats to the player, reports
 * the consumption through Inventory.SendItemEvent, then spends one item and redraws.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class DisplayWeapon : MonoBehaviour
{
    public InventorySO inventorySO;
    public SpriteAtlasContainer Sprites;
    public EquipmnetItemView item;
    public InventorySlotType DisplayType;
    public Image mainImage;
    public Image DefaultIcon;
    public Image durability;
    public Text countText;
    public DamageTextEmmiter textEmmiter;

    private InventorySlot slotToDisplay;

    private event System.EventHandler healEvent;

    // Start is called before the first frame update
    void Start()
    {
        item.OnDisplayEvent += OnDisplayCall;
        // First throws if no equipment slot has this DisplayType, so every DisplayType used in a
        // scene needs a matching slot.
        slotToDisplay = inventorySO.inventory.EquipmentSlots.First(slot => slot.SlotType == DisplayType);
        slotToDisplay.OnSomeValuesChanged += OnDisplayCall;

        if (textEmmiter != null)
        {
            healEvent += textEmmiter.OnPlayerHealed;
        }
        Display();
    }

    private void OnDestroy()
    {
        // Unhooks both handlers so the destroyed view is not redrawn; slotToDisplay is
        // null-checked because Start may not have set it.
        item.OnDisplayEvent -= OnDisplayCall;
        if (slotToDisplay != null)
        {
            slotToDisplay.OnSomeValuesChanged -= OnDisplayCall;
        }
    }

    public void Display()
    {
        mainImage.gameObject.SetActive(true);
        mainImage.sprite = Sprites.GetSpriteByName(slotToDisplay.ItemName);
        switch (slotToDisplay.DisplayItem())
        {
            case DisplayItemStatus.CountOnly:
                DefaultIcon.gameObject.SetActive(false);
                durability.gameObject.SetActive(false);
                countText.gameObject.SetActive(true);
                countText.text = slotToDisplay.CurrentCount.ToString();
                break;
            case DisplayItemStatus.SliderOnly:
                DefaultIcon.gameObject.SetActive(false);
                countText.gameObject.SetActive(false);
                durability.gameObject.SetActive(true);
                // Fill is the slot's current durability as a fraction of the item's maxDurability;
                // the cast requires any slot reporting SliderOnly to hold an EquipmentItemInfo.
                durability.fillAmount = slotToDisplay.currentDurability / ((EquipmentItemInfo)slotToDisplay.ItemInfo).maxDurability;
                break;
            case DisplayItemStatus.Nothing:
                DefaultIcon.gameObject.SetActive(false);
                durability.gameObject.SetActive(false);
                countText.gameObject.SetActive(false);
                break;
            case DisplayItemStatus.NoItem:
                DefaultIcon.gameObject.SetActive(true);
                mainImage.gameObject.SetActive(false);
                countText.gameObject.SetActive(false);
                durability.gameObject.SetActive(false);
                durability.fillAmount = 1;
                break;
        }
    }

    public void OnDisplayCall(object sender, System.EventArgs args)
    {
        Display();
    }

    public void UseHeal()
    {
        // Only the Food display with an item in it can be eaten.
        if (DisplayType != InventorySlotType.Food || slotToDisplay.ItemID == InventorySlot.noItemId)
            return;
        FoodItemInfo food = slotToDisplay.ItemInfo as FoodItemInfo;
        food.AddStats(inventorySO.inventory.playerStats);
        Inventory.SendItemEvent(new EventItemInfo
        {
            type = ItemEventType.decome.ToString(),
            itemType = slotToDisplay.ItemType.ToString(),
            itemName = slotToDisplay.ItemName,
            detail1 = ItemDetail1.feed.ToString(),
            objectName = "character",
            count = 1
        });
        slotToDisplay.CurrentCount--;
        // For example, a count of 1 drops to 0 here and the slot is cleared.
        if (slotToDisplay.CurrentCount <= 0)
            slotToDisplay.ClearSlot();
        Display();
    }
}
