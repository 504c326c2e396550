/*
 * Drives a tooltip panel that shows the localized name, description and stat list of an item or
 * technology beside a screen position. Inventory, restore and repair views call it directly.
 * Static show/hide events from CloudItemDisplay and ShopItemDisplay also drive it; they are
 * subscribed in Awake and removed in OnDestroy. Visibility comes from the CanvasGroup alpha and
 * DOTween fades, and each show kills any running fade first. GetPosition chooses the side and
 * background sprite from which half of the screen the anchor is on.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShowDescriptionOfItem : MonoBehaviour
{
    public PlayerStatsSO playerStats;
    public LocalizationDictionary localization;
    public ItemsStorage storage;
    public TechnologiesTree technologies;
    public Image mainImage;
    public Sprite leftSprite;
    public Sprite rightSprite;
    public float fadeSpeed;
    public Text nameText;
    public Text descriptionText;
    public Transform statsContainer;

    private float width;
    private float halphScreenWidth;
    private Vector3 offset = new Vector3(-132, 0, 0);
    private Vector3 screenScale = new Vector3();
    private Vector2 topLeft = new Vector2(0, 1);
    private Vector2 topRight = new Vector2(1, 1);
    private CanvasGroup canvasGroup;
    private List<Text> stats;
    private List<Transform> statsContainers;
    private RectTransform rectTransform;

    private void Awake()
    {
        // Panel width, half-screen width and the scale against a 1920x1080 reference are cached
        // once here for GetPosition.
        width = ((RectTransform)transform).rect.width;
        screenScale.x = Screen.width / 1920f;
        screenScale.y = Screen.height / 1080f;
        halphScreenWidth = Screen.width / 2;
        canvasGroup = GetComponent<CanvasGroup>();
        // stats holds every Text under statsContainer in hierarchy order, while statsContainers
        // holds only its direct children; SetDescription pairs each row with two consecutive Text
        // entries.
        stats = statsContainer.GetComponentsInChildren<Text>().ToList();
        statsContainers = new List<Transform>();
        for (int i = 0; i < statsContainer.childCount; i++)
            statsContainers.Add(statsContainer.GetChild(i));
        // The panel starts invisible and not catching raycasts.
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        rectTransform = (RectTransform)transform;

        CloudItemDisplay.ShowDescriptionEvent += CloudItemDisplay_ShowDescriptionEvent;
        CloudItemDisplay.CloudItemInfoHideEvent += CloudItemDisplay_CloudItemInfoHideEvent;
        ShopItemDisplay.ShowDescriptionEvent += ShopItemDisplay_ShowDescriptionEvent;
        ShopItemDisplay.ItemInfoHideEvent += ShopItemDisplay_ItemInfoHideEvent;
    }

    private void OnDestroy() {
        CloudItemDisplay.ShowDescriptionEvent -= CloudItemDisplay_ShowDescriptionEvent;
        CloudItemDisplay.CloudItemInfoHideEvent -= CloudItemDisplay_CloudItemInfoHideEvent;
        ShopItemDisplay.ShowDescriptionEvent -= ShopItemDisplay_ShowDescriptionEvent;
        ShopItemDisplay.ItemInfoHideEvent -= ShopItemDisplay_ItemInfoHideEvent;
    }

    private void CloudItemDisplay_CloudItemInfoHideEvent() {
        HideDescription();
    }

    /// <summary>
    /// Here the itemName is matched against the item's Name, and the numeric Id of that item is
    /// then shown.
    /// </summary>
    private void CloudItemDisplay_ShowDescriptionEvent(string itemName, Vector3 position) {
        // Looks the item up by Name and shows it by its Id; names not in storage are ignored.
        BaseItemInfo itemInfo = storage.Items.FirstOrDefault(someItem => (someItem.Name == itemName));
        if (itemInfo != null) {
            ShowItemDescription(storage.Items.FirstOrDefault(someItem => (someItem.Name == itemName)).Id, position);
        }
    }

    private void ShopItemDisplay_ItemInfoHideEvent() {
        HideDescription();
    }

    private void ShopItemDisplay_ShowDescriptionEvent(string itemName, Vector3 position) {
        BaseItemInfo itemInfo = storage.Items.FirstOrDefault(someItem => (someItem.Name == itemName));
        if (itemInfo != null) {
            ShowItemDescription(storage.Items.FirstOrDefault(someItem => (someItem.Name == itemName)).Id, position);
        }
        
    }

    public void ShowDescription(object sender, System.EventArgs args)
    {
        // Jumps to fully visible, then fades out over fadeSpeed.
        canvasGroup.alpha = 1;
        canvasGroup.DOFade(0, fadeSpeed);
    }
    public void OnEnable()
    {
        canvasGroup.alpha = 0;
    }

    /// <summary>
    /// Empty slots are ignored. Killing a running fade before setting alpha to 1 keeps a pending
    /// fade-out from hiding the new content. The item name is the localization key for both texts.
    /// </summary>
    public void ShowDescription(BaseInventoryItemView item)
    {
        if (item.itemSlot.ItemID == InventorySlot.noItemId)
            return;
        canvasGroup.DOKill();
        canvasGroup.alpha = 1;
            transform.position = GetPosition(item.transform.position);
        nameText.text = localization.GetLocalizedValueName(item.itemSlot.ItemName);
        descriptionText.text = localization.GetLocalizedValueDescription(item.itemSlot.ItemName);
        SetDescription(item.itemSlot.ItemInfo.GetStats());
    }

    public void ShowItemDescription(int id, Vector3 position)
    {
        canvasGroup.DOKill();
        // Storage is reloaded before each lookup, and First throws when no item has the given id.
        storage.LoadData();
        BaseItemInfo itemInfo = storage.Items.First(itemIn => itemIn.Id == id);
        canvasGroup.alpha = 1;
        transform.position = GetPosition(position);
        nameText.text = localization.GetLocalizedValueName(itemInfo.Name);
        descriptionText.text = localization.GetLocalizedValueDescription(itemInfo.Name);
        SetDescription(itemInfo.GetStats());
    }

    public void ShowTechnologyDescription(int id, Vector3 position)
    {
        canvasGroup.DOKill();
        storage.LoadData();
        // Technologies carry no stats, so every stat text and row is hidden and the layout is
        // rebuilt at once.
        Technology technology = technologies.technologies.First(itemIn => itemIn.id == id);
        canvasGroup.alpha = 1;
        transform.position = GetPosition(position);
        nameText.text = localization.GetLocalizedValueName(technology.name);
        descriptionText.text = localization.GetLocalizedValueDescription(technology.name);
        for (int i = 0; i < stats.Count; i++)
        {
            stats[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < statsContainers.Count; i++)
        {
            statsContainers[i].gameObject.SetActive(false);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(statsContainer as RectTransform);
    }

    public void HideDescription()
    {
        canvasGroup.DOKill();
        canvasGroup.DOFade(0, fadeSpeed);
    }
    public void HideDescriptionImmediate()
    {
        canvasGroup.DOKill();
        // A zero-length fade hides the panel immediately while still going through DOTween.
        canvasGroup.DOFade(0, 0);
    }
    public void HideDescription(object sender, System.EventArgs args)
    {
    }

    public void ShowDescriptionInRestObj(object sender, System.EventArgs args)
    {
        RestoreSlotItemView item = sender as RestoreSlotItemView;
        LongClickEventArgs longClick = args as LongClickEventArgs;
        // A release, or a long press on an empty slot, hides the panel instead.
        if (item.itemSlot.ItemID == InventorySlot.noItemId || !longClick.pressed)
        {
            HideDescription();
            return;
        }
        SetDescription(item.itemSlot.ItemInfo.GetStats());
        canvasGroup.DOKill();
        canvasGroup.alpha = 1;
        transform.position = GetPosition(item.transform.position);
        nameText.text = localization.GetLocalizedValueName(item.itemSlot.ItemName);
        descriptionText.text = localization.GetLocalizedValueDescription(item.itemSlot.ItemName);
    }

    public void ShowDescriptionInRepairObj(object sender, System.EventArgs args)
    {
        RepairPartDisplay item = sender as RepairPartDisplay;
        LongClickEventArgs longClick = args as LongClickEventArgs;
        if (item.itemSlot.ItemID == InventorySlot.noItemId || !longClick.pressed)
        {
            HideDescription();
            return;
        }
        SetDescription(item.itemSlot.ItemInfo.GetStats());
        canvasGroup.DOKill();
        canvasGroup.alpha = 1;
        transform.position = GetPosition(item.transform.position);
        nameText.text = localization.GetLocalizedValueName(item.itemSlot.ItemName);
        descriptionText.text = localization.GetLocalizedValueDescription(item.itemSlot.ItemName);
    }

    /// <summary>
    /// statsOfItem alternates key and value: even entries are localization keys shown with a
    /// trailing colon, odd entries are raw values. Example: four entries fill texts 0 to 3 and
    /// enable rows 0 and 1, and leftover texts are hidden.
    /// </summary>
    private void SetDescription(string[] statsOfItem)
    {
        for (int i = 0; i < statsContainers.Count; i++)
            statsContainers[i].gameObject.SetActive(false);
        for (int i = 0; i < stats.Count; i++)
        {
            stats[i].gameObject.SetActive(true);
            if (i < statsOfItem.Length)
            {
                if (i % 2 == 0)
                    stats[i].text = localization.GetLocalizedValueName(statsOfItem[i]) + ":";
                else
                    stats[i].text = statsOfItem[i];
            }
            else
            {
                stats[i].gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < statsOfItem.Length / 2; i++)
            statsContainers[i].gameObject.SetActive(true);
        LayoutRebuilder.ForceRebuildLayoutImmediate(statsContainer as RectTransform);
    }

    public Vector3 GetPosition(Vector3 pos)
    {
        Vector3 position = new Vector3(pos.x, pos.y, pos.z);
        // An anchor on the right half is shifted left by the scaled panel width plus the scaled
        // offset and uses rightSprite. Example at scale 1 on a 1920-wide screen: x 1000 is over
        // 960, so a 300-wide panel lands at 1000 - 300 - 132 = 568.
        if (pos.x > halphScreenWidth)
        {
            position = pos + new Vector3(-width * screenScale.x, 0, 0) + offset * screenScale.x;
            mainImage.sprite = rightSprite;
        }
        else
            mainImage.sprite = leftSprite;
        return position;
    }
}
