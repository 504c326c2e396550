/*
 * Updates the collect button from ResourceDetector events: the icon shows the tool the event names
 * and is drawn solid when the event's active flag is set, otherwise at 35% opacity.
 */
using UnityEngine;
using UnityEngine.UI;
public class CollectButtonController : MonoBehaviour
{
    [SerializeField] public Image icon;
    [SerializeField] public Image activeImage;
    Color white = Color.white;
    Color halphWhite = new Color(1, 1, 1, 0.35f);
    [SerializeField] public InventorySO inventorySO;
    [SerializeField] public Sprite handSprite;
    [SerializeField] public Sprite axeSprite;
    [SerializeField] public Sprite hoeSprite;
    [SerializeField] public Sprite pickaxeSprite;

    void Awake()
	{
        // Needs a ResourceDetector on the same object as the inventory, or GetComponent returns
        // null and the subscription throws.
        inventorySO.inventory.GetComponent<ResourceDetector>().SetButtonEvent += SetButton;
	}

    public void SetButton(object sender, System.EventArgs args)
    {
        // The args must be a CollectButtonEventArgs, or buttonArgs is null and the next line throws.
        var buttonArgs = args as CollectButtonEventArgs;
        // Instrument types without a case keep whatever sprite was set before; only the colour
        // changes.
        switch (buttonArgs.instrumentType)
        {
            case InstrumentType.IronAxe:
                icon.sprite = axeSprite;
                break;
            case InstrumentType.IronPickaxe:
                icon.sprite = pickaxeSprite;
                break;
            case InstrumentType.IronHoe:
                icon.sprite = hoeSprite;
                break;
            case InstrumentType.Hand:
                icon.sprite = handSprite;
                break;
        }
        icon.color = buttonArgs.active?white:halphWhite;
    }
}
