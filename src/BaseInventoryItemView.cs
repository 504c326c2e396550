/*
 * Draws one inventory slot in the UI and passes on its input. While enabled, it listens to the
 * bound InventorySlot's change event. On each change it redraws the icon, the background tint and
 * either the count text or the durability bar from that slot. Clicks, long presses and each
 * finished redraw are raised again as this view's own events. itemSlot must be set before the
 * object is enabled, because OnEnable subscribes to it at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BaseInventoryItemView : MonoBehaviour
{
    public Image mainImage;
    public Transform slider;
    public Text countText;
    public Image HightlightImage;

    /// <summary>
    /// Bar colours for the durability bands; all three have alpha 1, since the three-argument Color
    /// constructor sets alpha to 1.
    /// </summary>
    public static Color GreenColor = new Color(71 / 255f, 107 / 255f, 59 / 255f, 1f);
    public static Color OrangeColor = new Color(227 / 255f, 158 / 255f, 44 / 255f);
    public static Color RedColor = new Color(192 / 255f, 72 / 255f, 40 / 255f);

    public SpriteAtlasContainer Sprites;
    public DraggableObject draggableObject;
    public ItemCellType cellType;
    public DeffaultMenuState menuState;
    public InventorySO inventorySO;
    public DiaryStorage diaryStorage;
    [HideInInspector]public InventorySlot itemSlot;

    /// <summary>
    /// Fractions of maximum durability below which the bar turns orange and then red.
    /// </summary>
    public static float lessOrange = 0.6f;
    public static float lessRed = 0.3f;

    public void OnEnable()
    {
        // SetChild runs after waiting one fixed-update step, not inside OnEnable itself.
        StartCoroutine(SetChildWithPause());
        // Matched by the removal in OnDisable, so repeated enable and disable cycles do not stack
        // handlers on the slot.
        itemSlot.OnSomeValuesChanged += OnDisplayCall;
    }

    public void OnDisable()
    {
        itemSlot.OnSomeValuesChanged -= OnDisplayCall;
    }

    public void OnDisplayCall(object sender, System.EventArgs args)
    {
        DisplayItem();
    }

    public virtual void DisplayItem()
    {
        mainImage.gameObject.SetActive(true);

        // Story items take their icon from the diary entry keyed by their note id; the cast and
        // the dictionary lookup expect a StoryItemInfo whose note exists. Every other slot looks
        // up its icon by item name, which is "null" for an empty slot.
        if (itemSlot.ItemInfo !=null && itemSlot.ItemInfo.InventorySlotType==InventorySlotType.Story)
        {
            mainImage.sprite = Sprites.GetSpriteByName(diaryStorage.diaryDictionary[((itemSlot.ItemInfo as StoryItemInfo)).noteID].noteIcon);
        }
        else
        {
            mainImage.sprite = Sprites.GetSpriteByName(itemSlot.ItemName);
        }
        
        // The tint goes on this object's own Image, not on the icon.
        if (!itemSlot.available)
        {
            GetComponent<Image>().color = InventoryDisplayer.InactiveColor;
        }
        else
        {
            GetComponent<Image>().color = InventoryDisplayer.ActiveColor;
        }

        switch (itemSlot.DisplayItem())
        {
            case DisplayItemStatus.CountOnly:
                slider.gameObject.SetActive(false);
                countText.gameObject.SetActive(true);
                countText.text = itemSlot.CurrentCount.ToString();
                break;
            case DisplayItemStatus.SliderOnly:
                countText.gameObject.SetActive(false);
                slider.gameObject.SetActive(true);
                // Fraction of durability left; for example, 25 of 100 gives 0.25, which is below
                // 0.3, so the bar is red, 45 gives orange and 80 gives green. The cast expects
                // SliderOnly items to be EquipmentItemInfo.
                var percent = itemSlot.currentDurability /
                              ((EquipmentItemInfo) itemSlot.ItemInfo).maxDurability;
                if (percent < lessOrange && percent < lessRed)
                {
                    slider.GetChild(0).GetComponent<Image>().color = RedColor;
                }
                else if (percent < lessOrange)
                {
                    slider.GetChild(0).GetComponent<Image>().color = OrangeColor;
                }
                else
                {
                    slider.GetChild(0).GetComponent<Image>().color = GreenColor;
                }
                slider.GetChild(0).GetComponent<Image>().fillAmount = percent;
                break;
            case DisplayItemStatus.Nothing:
                slider.gameObject.SetActive(false);
                countText.gameObject.SetActive(false);
                break;
            // With no item, the icon is hidden too, undoing the activation at the top of the
            // method.
            case DisplayItemStatus.NoItem:
                slider.gameObject.SetActive(false);
                countText.gameObject.SetActive(false);
                mainImage.gameObject.SetActive(false);
                break;
        }

        // Raised after every redraw, whichever display branch ran.
        OnDisplay();
    }

    public event System.EventHandler ClickEvent;
    public event System.EventHandler LongClickEvent;
    public event System.EventHandler OnDisplayEvent;

    public void Click()
    {
        ClickEvent?.Invoke(this, new System.EventArgs());
    }
    
    public void OnDisplay()
    {
        OnDisplayEvent?.Invoke(this, new System.EventArgs());
    }
    
    public void LongClick(bool Pressed)
    {
        // The flag is handed to listeners unchanged inside LongClickEventArgs.
        LongClickEvent?.Invoke(this, new LongClickEventArgs(Pressed));
    }

    public void SelectItem()
    {
        // The highlight image is optional; without one, selecting a slot changes nothing on
        // screen.
        if (HightlightImage != null)
            HightlightImage.gameObject.SetActive(true);
    }

    public void DeselectObject()
    {
        if (HightlightImage != null)
            HightlightImage.gameObject.SetActive(false);
    }

 


    private IEnumerator SetChildWithPause()
	{
		yield return new WaitForFixedUpdate();
		SetChild();
	}

	public void SetChild()
	{
		// Does nothing when no draggable object is linked.
		if (draggableObject != null)
		{
			draggableObject.SetDefaultDrag();

		}
	}
}
