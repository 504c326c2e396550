/*
 * Makes an inventory cell's item icon draggable, tappable and long-pressable, and turns each
 * gesture into inventory actions. A press starts the LongClick countdown. Once the press is held
 * past the DragTimer threshold, drags on scrolling Chest cells move the item instead of scrolling
 * the list. During a real drag the object is lifted to the root with raycasts off so DropZone can
 * set expectedParent. OnEndDrag snaps it back to beforeDragParent and moves the slot data into the
 * target view. Clicks are counted, and the OneTap coroutine waits `time` seconds so a second click
 * runs a double-click action chosen by slot type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class DraggableObject : MonoBehaviour, 
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler,
    IPointerClickHandler, 
    IPointerDownHandler, 
    IPointerUpHandler,
    IPointerExitHandler
{
    /// <summary>
    /// Set by DropZone while the pointer is over a zone and cleared when it leaves. OnEndDrag reads
    /// it as the drop target, and null means the item was released outside any zone.
    /// </summary>
    [HideInInspector] 
    public Transform expectedParent;
    /// <summary>
    /// Captured in Awake as the cell the object belongs to. SetDefaultDrag and OnDisable always
    /// reparent back here, so the object never stays under the root after a drag.
    /// </summary>
    [HideInInspector] 
    public Transform beforeDragParent;
    /// <summary>
    /// Double-click window in seconds: OneTap waits this long for a second click.
    /// </summary>
    public float time = 0.3f;

    private bool isDragging = default;
    private CanvasGroup canvasGroup;
    [HideInInspector] 
    public BaseInventoryItemView displayer;
    private Coroutine longClickCoroutine;
    private SelectedItemController itemController;
    /// <summary>
    /// Long-press countdown, decremented by LongClick and restored from TimerDefault on pointer up.
    /// With the defaults, a long press fires after 0.5 s of holding.
    /// </summary>
    private float Timer = 0.5f;
    /// <summary>
    /// Once Timer falls below this value, canScroll is cleared. With the defaults that happens
    /// after 0.1 s of holding, so a quick swipe scrolls and a held press drags the item.
    /// </summary>
    private float DragTimer = 0.4f;
    private float TimerDefault;
    private bool isLongClick;
    /// <summary>
    /// Lets SetDefaultDrag return early if it is called before Awake has cached canvasGroup and the
    /// parent.
    /// </summary>
    private bool isInited;
    private int clickCount = 0;
    /// <summary>
    /// Cells of this type sit in a ScrollRect, and their drags are forwarded to it while canScroll
    /// is true.
    /// </summary>
    private ItemCellType scrollCellType = ItemCellType.Chest;
    private InterfaceSoundManager soundManager;
    bool canScroll = true;
    UnityEngine.UI.ScrollRect scrollRect;
    /// <summary>
    /// The running OneTap coroutine, or null. It keeps click counting to a single window at a time.
    /// </summary>
    Coroutine oneTap;

    public event EventHandler OnDragEvent;
    void Awake()
    {
        soundManager = GetComponentInParent<InterfaceSoundManager>();
        itemController = GetComponentInParent<SelectedItemController>();
        beforeDragParent = transform.parent;
        TimerDefault = Timer;
        canvasGroup = GetComponent<CanvasGroup>();
        // The parent must carry a BaseInventoryItemView, because the next lines and every handler
        // dereference displayer.
        displayer = transform.parent.GetComponent<BaseInventoryItemView>();
        isInited = true;

        if (displayer.cellType == scrollCellType)
        {
            // Only scroll cells look up a ScrollRect. The drag handlers touch scrollRect only
            // under the same cellType check, so other cells never need one.
            scrollRect = GetComponentInParent<UnityEngine.UI.ScrollRect>();
        }

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if(displayer.cellType == scrollCellType && canScroll) 
        {
            // A scroll ends the long press, so canScroll stays on until the scroll ends.
            OnPointerExit(eventData);
            // Hands the gesture to the list so it scrolls. The item itself is not lifted, and
            // OnDrag and OnEndDrag keep forwarding for as long as canScroll stays true.
            scrollRect.OnBeginDrag(eventData);
            return;
        }
        // isBegin true lets each subscribed equipment view highlight itself if its slot type
        // matches the dragged item.
        OnDragEvent?.Invoke(this, new DragEventArgs(true));
        displayer.Click();
        soundManager.UpItem();
        // With raycasts off, the pointer hits whatever is under the dragged icon, so DropZone
        // receives OnPointerEnter and OnPointerExit during the drag.
        canvasGroup.blocksRaycasts = false;
        isDragging = true;

        // Reparenting to the root detaches the icon from its cell so it can move anywhere on
        // screen.
        transform.SetParent(transform.root);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (displayer.cellType == scrollCellType && canScroll) 
        {
            scrollRect.OnDrag(eventData);
            return;
        }
        transform.position = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (displayer.cellType == scrollCellType && canScroll) 
        {
            scrollRect.OnEndDrag(eventData);
            canScroll = true;
            Debug.Log("Somewhere topic");
            return;
        }
        // isBegin false clears every equipment highlight.
        OnDragEvent?.Invoke(this, new DragEventArgs(false));
        // The icon always returns to its own cell first. Only the slot data moves to the target,
        // never the GameObject.
        SetDefaultDrag();
        soundManager.DownItem();
        // A drop back onto the original cell changes nothing and skips the final redraw.
        if (expectedParent == beforeDragParent)
        {
            Debug.Log("Same PArent");
            return;
        }
        if (expectedParent != null)
        {
            BaseInventoryItemView expectedParentDisplayer = expectedParent.GetComponent<BaseInventoryItemView>();
            bool CanTake = false;
            // When loot is taken into the bag, the target must be empty or hold the same item ID,
            // and CanDragAndDrop must allow the pair. Otherwise the drop is ignored. CanTake then
            // marks the move for analytics and quest reporting.
            if (displayer.cellType == ItemCellType.Loot || displayer.cellType == ItemCellType.PlayerLoot)
            {
                if (displayer.menuState.leftPanel == ItemCellType.Bag)
                {
                    if ((!expectedParentDisplayer.itemSlot.IsEmpty && expectedParentDisplayer.itemSlot.ItemID != displayer.itemSlot.ItemID) || !InventorySlot.CanDragAndDrop(displayer.itemSlot,expectedParentDisplayer.itemSlot))
                    {
                        return;
                    }
                    CanTake = true;
                }
            }

            

            // Exact type checks are used, so only these four view types accept a drop. Any other
            // subclass falls through to the plain redraw.
            if (expectedParentDisplayer.GetType() == typeof(BaseInventoryItemView) || expectedParentDisplayer.GetType() == typeof(EquipmnetItemView))
            {
                if (CanTake)
                {
                    // SendInfo runs before MergeSlots because it computes the transferred count
                    // from the pre-merge stack sizes.
                    SendInfo(expectedParentDisplayer);
                }
                displayer.itemSlot.MergeSlots(expectedParentDisplayer.itemSlot);
                expectedParentDisplayer.DisplayItem();
                displayer.DisplayItem();
                
                // When IsSlotsValid passes, the target is clicked so it becomes selected. The
                // method then returns, since the source was already redrawn above.
                if (InventorySlot.IsSlotsValid(expectedParentDisplayer.itemSlot, displayer.itemSlot))
                {
                    expectedParentDisplayer.Click();
                    return;
                }
            }else if(expectedParentDisplayer.GetType() == typeof(RestoreSlotItemView) || expectedParentDisplayer.GetType() == typeof(RepairPartDisplay))
            {
                // Restore and repair slots pull from the dragged slot, which is the reverse of the
                // merge direction above.
                expectedParentDisplayer.itemSlot.MergeSlots(displayer.itemSlot);
                expectedParentDisplayer.DisplayItem();
            }
        }

        displayer.DisplayItem();
        
    }

    /// <summary>
    /// Builds an income event for loot dropped into the bag. The count is the amount that actually
    /// fits in the target.
    /// </summary>
    public void SendInfo(BaseInventoryItemView otherItem)
    {
        EventItemInfo item = new EventItemInfo();
        item.type = ItemEventType.income.ToString();
        item.itemType = displayer.itemSlot.ItemType.ToString();
        item.itemName = displayer.itemSlot.ItemName;
        item.detail1 = ItemDetail1.enemy.ToString();
        item.objectName = displayer.itemSlot.GetSource();

        if (otherItem.itemSlot.IsEmpty)
        {
            item.count = displayer.itemSlot.CurrentCount;
            Inventory.SendItemEvent(item);
        }
        else if (otherItem.itemSlot.ItemID == displayer.itemSlot.ItemID)
        {
            // When stacks would overflow, only the free space is counted. For example, with
            // MaxInStack 10, a target holding 7 and a source of 5, 12 > 10 gives a count of 3.
            if (otherItem.itemSlot.ItemInfo.MaxInStack >= otherItem.itemSlot.CurrentCount + displayer.itemSlot.CurrentCount)
            {
                item.count = displayer.itemSlot.CurrentCount;
            }
            else
            {
                item.count = otherItem.itemSlot.ItemInfo.MaxInStack - otherItem.itemSlot.CurrentCount;
            }
            Inventory.SendItemEvent(item);
        }
        
        // The Collect quest event uses item.count for every source except "Dead Player".
        if (displayer.itemSlot.GetSource() != "Dead Player")
        {
            displayer.inventorySO.inventory.GetComponent<PlotSequenceController>().OnEventCall(this, new CollectQuestEventArgs(item.count, QuestType.Collect, displayer.itemSlot.ItemID));
        }
    }

    public void SetDefaultDrag()
    {
        if (!isInited)
        {
            return;
        }
        isDragging = false;
        transform.SetParent(beforeDragParent);
        transform.localPosition = Vector3.zero;
        canvasGroup.blocksRaycasts = true;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Every click still calls displayer.Click below, so a double click also performs two
        // single clicks before the double-click action runs.
        clickCount++;
        // Unity cannot start a coroutine on an inactive object, so an inactive object only counts
        // the click.
        if (oneTap == null && gameObject.activeInHierarchy)
        {
            oneTap = StartCoroutine(OneTap());
        }
        // A click that ends a long press does not select the cell. The flag is cleared at the end
        // so the next click acts normally.
        if (!isLongClick)
        {
            displayer.Click();
        }
        soundManager.TouchItem();
        isLongClick = false;
    }

    private IEnumerator OneTap()
    {
        float timer = 0f;
        // Exits after `time` seconds or as soon as a second click arrives. For example, two clicks
        // 0.2 s apart with time 0.3 leave clickCount at 2, which fires DoubleClickEvent.
        while (timer <= time && clickCount <= 1)
        {
            yield return null;
            timer += Time.deltaTime;
        }

        if (clickCount > 1)
        {
            DoubleClickEvent();
        }

        clickCount = 0;
        oneTap = null;
    }

    private void DoubleClickEvent()
    {
        // Story items use StoryAction, and Ammo and unlisted types do nothing. Every other listed
        // type uses ItemAction.
        switch (displayer.itemSlot.ItemSlotType)
        {
            case InventorySlotType.Resource:
                ItemAction();
                break;
            case InventorySlotType.Weapon:
                ItemAction();
                break;
            case InventorySlotType.Ammo:
                break;
            case InventorySlotType.Food:
                ItemAction();
                break;
            case InventorySlotType.Head:
                ItemAction();
                break;
            case InventorySlotType.Chest:
                ItemAction();
                break;
            case InventorySlotType.Pants:
                ItemAction();
                break;
            case InventorySlotType.Boots:
                ItemAction();
                break;
            case InventorySlotType.Bag:
                ItemAction();
                break;
            case InventorySlotType.Story:
                StoryAction();
                break;
            default:
                break;
        }
    }

    private void FoodAction()
    {

        itemController.UseSelectedItem(displayer);
        
    }

    private void StoryAction()
    {
        
        // Outside the bag, the story item is added to the inventory with quest adding off. Inside
        // the bag, it opens the quest panel and deletes the item without a confirmation prompt.
        if (displayer.cellType != ItemCellType.Bag)
        {
            EventItemInfo eventInfo = new EventItemInfo();
            eventInfo.objectName = displayer.itemSlot.GetSource();
            displayer.inventorySO.inventory.ComplexAdd(displayer.itemSlot, eventInfo, ShowNotification: false, questAdd: false, sendEvent: true);
        }
        else
        {
            itemController.showQuestPanel.Raise();
            itemController.DeleteSomeItenWithoutConfirm(displayer);
        }
        
    }

    private void ItemAction()
    {
        // From a non-bag cell, the item goes toward the bag: equipped items other than food are
        // taken off, and everything else goes through ComplexAdd. From the bag, the destination is
        // chosen by the right panel. rightPanel holds one value, so at most one branch below runs.
        if (displayer.cellType != ItemCellType.Bag)
        {
            if (displayer.cellType == ItemCellType.Equipmant && displayer.itemSlot.ItemSlotType != InventorySlotType.Food)
            {
                displayer.inventorySO.inventory.TakeOffEquipmant(displayer.itemSlot);
            }
            else
            { 
                // sendEvent is set only when the right panel shows loot, so chest items are
                // added as normal.
                bool takeLoot = false;
                if (displayer.menuState.rightPanel == ItemCellType.Loot || displayer.menuState.rightPanel == ItemCellType.PlayerLoot)
                {
                    takeLoot = true;
                }
                EventItemInfo eventInfo = new EventItemInfo();
                eventInfo.objectName = displayer.itemSlot.GetSource();
                displayer.inventorySO.inventory.ComplexAdd(displayer.itemSlot, eventInfo, ShowNotification: false, questAdd: true, sendEvent: takeLoot);
            }
        }
        else
        {
            if (displayer.menuState.rightPanel == ItemCellType.Chest)
            {
                displayer.inventorySO.inventory.ComplexAddToChest(displayer.itemSlot, displayer.menuState.chestPage);
            }

            if (displayer.menuState.rightPanel == ItemCellType.ShipChest)
            {
                displayer.inventorySO.inventory.ComplexAddToShipChest(displayer.itemSlot);
            }

            if (displayer.menuState.rightPanel == ItemCellType.Ship)
            {
                displayer.inventorySO.inventory.RestObjSO.restorableObject.TryAddItem(displayer.itemSlot);
            }
            
            if (displayer.menuState.rightPanel == ItemCellType.Repair)
            {
                displayer.inventorySO.inventory.playerShipStuffSO.repairItemDisplay.TryAddItem(displayer.itemSlot);
            }

            if(displayer.menuState.rightPanel == ItemCellType.Equipmant)
            {
                itemController.EquipSelectedItem(displayer);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Every press restarts the countdown and allows scrolling again until the hold passes
        // DragTimer.
        longClickCoroutine = StartCoroutine(LongClick());
        canScroll = true;
    }

    public IEnumerator LongClick()
    {
        while (Timer > 0)
        {
            // A drag that has already started cancels the long press.
            if (isDragging)
            {
                yield break;
            }
            Timer -= Time.deltaTime;
            yield return null;
            // This check runs after the frame yield, so canScroll changes only once a full frame
            // of holding has elapsed.
            if (Timer < DragTimer) 
            {
                canScroll = false;
            }
        }
        // Reached only when Timer hits zero. isLongClick then suppresses the click that follows
        // the release.
        isLongClick = true;
        displayer.LongClick(true);

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (longClickCoroutine != null)
        {
            StopCoroutine(longClickCoroutine);
            longClickCoroutine = null;
        }
        // Timer is restored only here, so the next press starts from the full 0.5 s.
        Timer = TimerDefault;
        displayer.LongClick(false);
    }

    public void OnDisable()
    {
        // Restores the icon to its cell if the object is disabled in the middle of a drag.
        transform.SetParent(beforeDragParent);
        GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        // Disabling ends OneTap, so the click series starts over on the next click.
        oneTap = null;
        clickCount = 0;
    }

    /// <summary>
    /// Stops the countdown without resetting Timer, so the long press cannot fire after the pointer
    /// leaves. OnBeginDrag calls this for scroll cells so a scroll cancels the long press.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (longClickCoroutine != null)
        {
            StopCoroutine(longClickCoroutine);
            longClickCoroutine = null;
        }
    }
}
