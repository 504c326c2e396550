/*
 * Keeps the player's carried slots and worn equipment slots, and moves items between them and
 * opened containers: player chests, the ship chest and loot boxes. Slots are rebuilt from
 * PlayerPrefs JSON, and each slot gets OperateWithSlots on its SlotEvent. That handler decides
 * whether two slots swap, stack, merge food, swap bags or equip. The ComplexAdd methods top up the
 * first partial stack of the same item, then take the first open empty slot, looping until the
 * source is empty or nothing fits. Equipping applies or removes stats on playerStats and toggles
 * child models named after items, and bags change which carried slots are open.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Awake reads inventorySO, playerStats, playerLoot and the model lists at once, so they must be
/// set in the inspector before the object wakes.
/// </summary>
public class Inventory : MonoBehaviour
{
    /// <summary>
    /// Number of slots open without a bag; it is also the first index of the bag area, which
    /// SetSize, EquipBag and OnDie measure from.
    /// </summary>
    public const int defaultInventorySize = 10;
    /// <summary>
    /// Every carried slot gets exactly this combined value as its SlotType, and the
    /// FindFirstEmptySlot methods accept only slots whose SlotType equals it, so a slot with a
    /// narrower type is never chosen as an empty target.
    /// </summary>
    public static InventorySlotType AllSlotType = InventorySlotType.Resource |
                                                  InventorySlotType.Weapon |
                                                  InventorySlotType.Ammo |
                                                  InventorySlotType.Food |
                                                  InventorySlotType.Head|
                                                  InventorySlotType.Chest|
                                                  InventorySlotType.Pants |
                                                  InventorySlotType.Boots |
                                                  InventorySlotType.Bag |
                                                  InventorySlotType.Story;

    /// <summary>
    /// Items with any of these flags are treated as stacks without durability by
    /// AddItemToInventoryByID and AddItemToEquipmentByID.
    /// </summary>
    public static InventorySlotType StackableSlotType = InventorySlotType.Resource |
                                                        InventorySlotType.Ammo |
                                                        InventorySlotType.Food;
    /// <summary>
    /// InitSlots always creates this many slot objects; those at or past AvailableInventorySize
    /// exist but are closed, so ChangeSize and SetSize must keep their indices below this count.
    /// </summary>
    public static int MaxInventorySize = 25;
    /// <summary>
    /// Static, so one value is shared by every Inventory; ChangeSize moves it and InitSlots reads
    /// it to decide which new slots are open.
    /// </summary>
    public static int AvailableInventorySize = defaultInventorySize;

    #region Equipment fields

    /// <summary>
    /// Used as a mask: ComplexAdd gives items with any of these flags their full durability, and
    /// OnTakeDamage wears down worn slots whose SlotType has one of them.
    /// </summary>
    public static InventorySlotType Armor = InventorySlotType.Head |
                                             InventorySlotType.Chest |
                                             InventorySlotType.Pants |
                                             InventorySlotType.Boots;
    /// <summary>
    /// InitEquipmentSlots makes this many slots and assigns them the enum values left after
    /// skipping Resource, Ammo and Story, so this must not be less than that number;
    /// InitSortedSlots expects Head, Chest, Pants, Boots, Weapon, Food and Bag among them.
    /// </summary>
    public static int EquipmentSize = 7;
    #endregion

    /// <summary>
    /// InitSlots rebuilds this as a new list, so references to the old slot objects and their event
    /// subscriptions are not carried over; list position i matches each slot's Index until
    /// RemoveItemAt is used.
    /// </summary>
    [HideInInspector] public List<InventorySlot> inventorySlots;

    public PlayerLoot playerLoot;
    public PlayerChestSO playerChestSO;
    public PlayerChestsStorage playerChestsStorageSO;
    public BoxSO boxSO;
    public RestorableObjectSO restorableObjectSO;
    public ItemsStorage ItemsStorage;
    public InventorySO inventorySO;

    public BoxSO displayableBox;
    /// <summary>
    /// Raised by SetSize and EquipBag so listeners can redraw the open slots.
    /// </summary>
    public GameEvent sizeChanged;
    public delegate void NoSpace();
    /// <summary>
    /// Raised when an add loop finds no room; because it is static, subscribers hear it from any
    /// Inventory.
    /// </summary>
    public static event NoSpace OnNoSpace;
    public InterfaceControllerSO ICSO;
    public RestorableObjectSO RestObjSO;
    public ScenesManager scenesManager;
    public PlayerDiary playerDiary;
    public PlayerShipStuffStorage playerShipStuffSO;
    Coroutine UploadInventoryCoroutine;
    Coroutine UploadEquipmentCoroutine;
    /// <summary>
    /// PlayerPrefs key whose JSON LoadInventoryData reads; equipmentSaveKey plays the same part for
    /// LoadEquipmentData.
    /// </summary>
    [HideInInspector] public string playerPrefsSaveKey = "Inventory";
    [HideInInspector] public string equipmentSaveKey = "Equipment";


    public PlayerStatsSO playerStats;

    #region Equipment functions

    public List<Transform> equipmentModelsMan;
    public List<Transform> equipmentModelsWoman;
    /// <summary>
    /// Holds one slot per equipment type, in the enum order set by InitEquipmentSlots; the code
    /// finds a slot by its SlotType rather than by its position.
    /// </summary>
    [HideInInspector] public List<InventorySlot> EquipmentSlots;

    /// <summary>
    /// Same slots as EquipmentSlots, in a fixed order for GetEquipmentString; InitSortedSlots
    /// rebuilds it whenever EquipmentSlots is replaced.
    /// </summary>
    [HideInInspector] public List<InventorySlot> sortedSlots;

    /// <summary>
    /// Points at equipmentModelsMan or equipmentModelsWoman, chosen by playerGender; EquipItem and
    /// UnequipItem toggle the children of these roots whose names match item names.
    /// </summary>
    List<Transform> equipmentModels;
    Transform defaultPants;
    Transform defaultShirt;
    Transform defaultHair;
    /// <summary>
    /// Carried weapon slot that OnBeginCollect pairs with the worn weapon slot; OnEndCollect merges
    /// them back and sets this to null.
    /// </summary>
    public InventorySlot onCollectResource;
    /// <summary>
    /// Cached Food equipment slot; it must be looked up again whenever EquipmentSlots is rebuilt,
    /// as Start and OnDie do.
    /// </summary>
    public InventorySlot foodSlot;
    #endregion

    public NotificationEvent notificationEvent;

    #region Functions

    #region Base functions

    /// <summary>
    /// Raised by the slot overload of ComplexAdd with CollectQuestEventArgs carrying the count
    /// moved and the item id.
    /// </summary>
    public event EventHandler questEvent;

    /// <summary>
    /// An out-of-range index gives null instead of throwing, so callers must check for null.
    /// </summary>
    public InventorySlot this[int index]
    {
        get
        {
            if (index >= 0 && index < inventorySlots.Count)
            {
                return inventorySlots[index];
            }
            return null;
        }
    }

    private void Awake()
    {
        inventorySO.inventory = this;
        // The size is static, so a player made again (in a new scene) starts from the default
        // size; the worn bag adds its slots again when the equipment loads.
        AvailableInventorySize = defaultInventorySize;

        // A true playerGender selects the man's models; the default shirt below exists only for
        // the other value.
        if (playerStats.playerManager.currentPlayerStats.playerGender)
            equipmentModels = equipmentModelsMan;
        else
            equipmentModels = equipmentModelsWoman;
        // Takes the first root that has a child named "Hair", then that child itself; at least one
        // root needs such a child, or the second Find runs on null.
        defaultHair = equipmentModels.FirstOrDefault(item => item.Find("Hair") != null);
        defaultHair = defaultHair.Find("Hair");
        defaultPants = equipmentModels.FirstOrDefault(item => item.Find("Default_Pants") != null);
        defaultPants = defaultPants.Find("Default_Pants");

        // A default shirt is looked up only for playerGender false; CheckDefaultModels touches
        // defaultShirt under the same test, so otherwise it stays unset and unused.
        if (!playerStats.playerManager.currentPlayerStats.playerGender)
        {
            defaultShirt = equipmentModels.FirstOrDefault(item => item.Find("Default_Chest") != null);
            defaultShirt = defaultShirt.Find("Default_Chest");
        }

        playerLoot.inventory = this;
        playerLoot.InitSO();
    }

    private void Start()
    {
        // EquipmentSlots must already hold a Food slot at this point; First throws on an empty
        // list or on a list with no Food slot.
        foodSlot = EquipmentSlots.First(s => s.SlotType == InventorySlotType.Food);
    }

    /// <summary>
    /// Removes OperateWithSlots from the slots held by playerLoot and the chest storage, so their
    /// later events no longer reach this destroyed component.
    /// </summary>
    public void OnDestroy()
    {
        inventorySO.inventory = null;
        for (int i = 0; i < playerLoot.items.Count; i++)
        {
            playerLoot.items[i].SlotEvent -= OperateWithSlots;
        }

        playerLoot.inventory = null;
        for (int i = 0; i < playerChestsStorageSO.playerChests.Count; i++)
        {
            for (int j = 0; j < playerChestsStorageSO.playerChests[i].inventorySlots.Count; j++)
            {
                playerChestsStorageSO.playerChests[i].inventorySlots[j].SlotEvent -= OperateWithSlots;
            }
        }

    }

    /// <summary>
    /// Rebuilds inventorySlots from the JSON under playerPrefsSaveKey, or as fresh slots when the
    /// key is missing or empty, and in both cases subscribes OperateWithSlots to every slot. Each
    /// saved entry holds a slot's JSON plus its item id, and the item info is linked back from
    /// ItemsStorage by that id.
    /// </summary>
    public void LoadInventoryData()
    {
        string data = PlayerPrefs.GetString(playerPrefsSaveKey, string.Empty);
        if (data != string.Empty)
        {
            AllSlotData allSlotData = JsonUtility.FromJson<AllSlotData>(data);
            // InitSlots sets the list to MaxInventorySize slots, and the loop below reads
            // slotsData[i] for each of them, so a non-empty save needs at least that many entries.
            InitSlots();
            ItemsStorage.LoadData();
            if (allSlotData.slotsData.Length != 0)
            {
                for (int i = 0; i < inventorySlots.Count; i++)
                {
                    // The slot object from InitSlots is replaced, so Index, available and the
                    // other fields come from whatever JsonUtility restored.
                    inventorySlots[i] = JsonUtility.FromJson<InventorySlot>(allSlotData.slotsData[i].slotInfo);
                    // An id with no match in ItemsStorage leaves ItemInfo as JsonUtility restored
                    // it.
                    BaseItemInfo itemInfo = ItemsStorage.Items.FirstOrDefault(item => item.Id == allSlotData.slotsData[i].itemID);
                    if (itemInfo != null)
                    {
                        inventorySlots[i].ItemInfo = itemInfo;
                    }
                    else
                    {
                    }
                    // SlotType is reset to AllSlotType whatever was saved, so the
                    // FindFirstEmptySlot test matches every loaded slot.
                    inventorySlots[i].SlotType = AllSlotType;
                }
            }
        }
        else
        {
            InitSlots();
        }

        for (int i = 0; i < inventorySlots.Count; i++)
        {
            inventorySlots[i].SlotEvent += OperateWithSlots;
            // Empty slots get their count and durability zeroed, so leftover numbers from a save
            // do not show on an empty slot.
            if (inventorySlots[i].ItemID == InventorySlot.noItemId)
            {
                inventorySlots[i].currentDurability = 0;
                inventorySlots[i].CurrentCount = 0;
            }
        }
    }

    #endregion

    #region Useful functions
    /// <summary>
    /// Opens the player-chest view for the chest that the ResourceDetector on this object points
    /// at. Every story item in any of its lists adds a diary note each time this runs. Then
    /// OperateWithSlots is hooked to each chest slot whose CanAddEvent returns true.
    /// </summary>
    public void DisplayPlayerChest()
    {
        ICSO.interfaceController.ShowPlayerChest();
        PlayerChest playerChest = GetComponent<ResourceDetector>().currentResource.GetComponent<PlayerChest>();

        List<InventorySlot> storyItems = new List<InventorySlot>();
        for (int i = 0; i < playerChest.playerChestLists.Count; i++)
        {
            List<InventorySlot> currentStoryItems = playerChest.playerChestLists[i].FindAll(some => some.ItemSlotType == InventorySlotType.Story);
            for (int j = 0; j < currentStoryItems.Count; j++)
            {
                storyItems.Add(currentStoryItems[j]);
            }
        }
        if (storyItems != null && storyItems.Count != 0)
        {
            for (int i = 0; i < storyItems.Count; i++)
            {
                // Story slots are expected to hold a StoryItemInfo; for any other item info the
                // as-cast gives null.
                playerDiary.AddNote(new DiaryNote((storyItems[i].ItemInfo as StoryItemInfo).noteID, NoteState.New, NoteType.Normal));
            }
        }

        for (int i = 0; i < playerChest.playerChestLists.Count; i++)
        {
            for (int j = 0; j < playerChest.playerChestLists[i].Count; j++)
            {
                if (playerChest.playerChestLists[i][j].CanAddEvent(OperateWithSlots))
                {
                    playerChest.playerChestLists[i][j].SlotEvent += OperateWithSlots;
                }
            }
        }
    }
    /// <summary>
    /// Opens the ship-chest view and hooks OperateWithSlots to each slot of
    /// playerChestsStorageSO.currentChest whose CanAddEvent returns true.
    /// </summary>
    public void DisplayShipChest()
    {
        ICSO.interfaceController.ShowShipChest();
        OneChest shipChest = playerChestsStorageSO.currentChest;

        for (int j = 0; j < shipChest.inventorySlots.Count; j++)
        {
            if (shipChest.inventorySlots[j].CanAddEvent(OperateWithSlots))
            {
                shipChest.inventorySlots[j].SlotEvent += OperateWithSlots;
            }
        }
    }
    /// <summary>
    /// Uses only empty open slots, never an existing partial stack of the item. AddToStack takes
    /// value by ref and leaves in it what did not fit, and any leftover goes to the next empty slot
    /// by recursion. Returns false once no empty slot remains, even if earlier slots already took
    /// part of the amount; those parts stay where they were placed.
    /// </summary>
    public bool TryAddItem(int value, BaseItemInfo item)
    {
        int index = FindFirstEmptySlot();
        if (index != -1)
        {
            InventorySlot slot = inventorySlots[index];
            if (slot.IsEmpty && item != null)
            {
                slot.ItemInfo = item;
            }
            slot.AddToStack(ref value);
            if (value > 0)
            {
                return TryAddItem(value, item);
            }
            return true;
        }
        return false;
    }
    public void AddItem(InventorySlot slot, BaseItemInfo item)
    {
    }
    /// <summary>
    /// True if any slot is open and empty, or holds the same item below MaxInStack. The ItemID test
    /// comes first, so MaxInStack is read only on filled slots. ComplexAdd uses this to decide
    /// whether another pass can place anything.
    /// </summary>
    public bool CanAddItem(int itemID)
    {
        return inventorySlots.Any(slot => ((slot.ItemInfo == null && slot.available)
                                                        || (slot.ItemID != InventorySlot.noItemId && slot.ItemID == itemID && slot.CurrentCount < slot.ItemInfo.MaxInStack)));

    }
    /// <summary>
    /// Unlike CanAddItem, the whole amount must fit one existing stack: a stack of 8 with
    /// MaxInStack 10 accepts amount 2 but not 3. Otherwise an open empty slot of type AllSlotType
    /// is enough. The &amp;&amp; terms bind before the ||.
    /// </summary>
    public bool CanFillStack(int id, int amount)
    {
        return inventorySlots.Any(slot =>
            slot.ItemID == id && slot.CurrentCount + amount <= slot.ItemInfo.MaxInStack ||
            slot.ItemID == InventorySlot.noItemId && slot.SlotType == AllSlotType && slot.available
                );
    }

    /// <summary>
    /// Moves the whole count with no MaxInStack check, so the caller decides whether the sum fits;
    /// addFrom is cleared afterwards.
    /// </summary>
    public void SimpleAdd(InventorySlot addTo, InventorySlot addFrom)
    {
        addTo.CurrentCount += addFrom.CurrentCount;
        addFrom.ClearSlot();
    }

    /// <summary>
    /// Adds an item given by name and count into carried slots. An unknown imageName returns
    /// without placing or reporting anything. itemId doubles as the loop flag and is set to
    /// noItemId once the whole count is placed. Each pass tops up the first partial stack or takes
    /// the first empty slot, then reports the amount placed. Example: with MaxInStack 10, a stack
    /// of 6 and count 7 give a difference of 4, so the stack becomes 10, count drops to 3 and 4 is
    /// reported; the next pass places the 3.
    /// </summary>
    public void ComplexAdd(CloudItem addSlot, EventItemInfo itemInfo, bool sendInfo = true)
    {
        int itemId;
        BaseItemInfo storedItem = ItemsStorage.Items.FirstOrDefault(someItem => someItem.Name == addSlot.imageName);
        if (storedItem != null)
        {
            itemId = storedItem.Id;
        }
        else
        {
            return;
        }
        string itemNameNow = addSlot.imageName;
        while (itemId != InventorySlot.noItemId)
        {
            if (CanAddItem(itemId))
            {
                int index = FindFirstNotFullSlot(itemId);
                index = index == -1 ? FindFirstEmptySlot() : index;
                // The temporary slot only serves to read the item's info and slot type; it never
                // enters the list.
                InventorySlot temporarySlot = new InventorySlot();
                temporarySlot.available = true;
                temporarySlot.ItemInfo = ItemsStorage.Items.FirstOrDefault(someItem => someItem.Name == addSlot.imageName);

                // A diary note is added on every pass that places a story item.
                if (temporarySlot.ItemSlotType == InventorySlotType.Story)
                {
                    playerDiary.AddNote(new DiaryNote((temporarySlot.ItemInfo as StoryItemInfo).noteID, NoteState.New, NoteType.Normal));
                }

                inventorySlots[index].ItemInfo = temporarySlot.ItemInfo;
                // Space left in the chosen stack; the remaining count is compared with it to
                // choose between placing all of the count or filling the stack.
                int difference = inventorySlots[index].ItemInfo.MaxInStack - inventorySlots[index].CurrentCount;
                if (difference >= addSlot.count)
                {


                    // itemInfo is the caller's object, filled in and sent on each pass, so
                    // afterwards it holds the last report.
                    itemInfo.count = addSlot.count;
                    itemInfo.itemName = inventorySlots[index].ItemName;
                    itemInfo.itemType = inventorySlots[index].ItemType.ToString();
                    itemInfo.type = ItemEventType.income.ToString();
                    SendItemEvent(itemInfo);

                    inventorySlots[index].CurrentCount += addSlot.count;
                    // Armor and weapons start at their maxDurability and every other item gets
                    // durability 1; the cast assumes such items are EquipmentItemInfo.
                    if ((temporarySlot.ItemSlotType & Armor) != 0 || temporarySlot.ItemSlotType == InventorySlotType.Weapon)
                    {
                        inventorySlots[index].currentDurability = (temporarySlot.ItemInfo as EquipmentItemInfo).maxDurability;
                    }
                    else
                    {
                        inventorySlots[index].currentDurability = 1;
                    }

                    addSlot.count = 0;
                    itemId = InventorySlot.noItemId;
                }
                else
                {
                    inventorySlots[index].CurrentCount = inventorySlots[index].ItemInfo.MaxInStack;
                    if ((temporarySlot.ItemSlotType & Armor) != 0 || temporarySlot.ItemSlotType == InventorySlotType.Weapon)
                    {
                        inventorySlots[index].currentDurability = (temporarySlot.ItemInfo as EquipmentItemInfo).maxDurability;
                    }
                    else
                    {
                        inventorySlots[index].currentDurability = 1;
                    }
                    addSlot.count -= difference;

                    itemInfo.count = difference;
                    itemInfo.itemName = inventorySlots[index].ItemName;
                    itemInfo.itemType = inventorySlots[index].ItemType.ToString();
                    itemInfo.type = ItemEventType.income.ToString();
                    SendItemEvent(itemInfo);
                }
            }
            else
            {
                // With no room, OnNoSpace is raised and the unplaced rest stays in addSlot.count.
                if (OnNoSpace != null)
                {
                    OnNoSpace();
                }
                break;
            }
        }
    }
    /// <summary>
    /// Moves the contents of addSlot into carried slots by the same top-up-then-empty rule,
    /// shrinking or clearing addSlot as it goes. Unlike the name-based overload, it sends one event
    /// with the total after the loop. The quest event and the collect notification fire only when
    /// ShowNotification and questAdd are both true and something moved. Lack of space is signalled
    /// by OnNoSpace when ShowNotification is false, and by a NoSpaceInInventory notification
    /// otherwise.
    /// </summary>
    public void ComplexAdd(InventorySlot addSlot, EventItemInfo itemInfo, bool ShowNotification = true, bool questAdd = true, bool sendEvent = true)
    {
        if (addSlot.ItemID == InventorySlot.noItemId)
        {
            return;
        }
        // Id, name, type and display name are read before the loop because ClearSlot empties
        // addSlot once everything fits.
        int count = 0;
        int id = addSlot.ItemID;
        string name = addSlot.ItemName;
        ItemType type = addSlot.ItemType;
        string notificationName = addSlot.ItemInfo.Name;
        bool noSpaceError = false;
        // The loop ends when ClearSlot has emptied addSlot or when no slot can take more.
        while (addSlot.ItemID != InventorySlot.noItemId)
        {
            if (CanAddItem(addSlot.ItemID))
            {
                int index = FindFirstNotFullSlot(addSlot.ItemID);
                index = index == -1 ? FindFirstEmptySlot() : index;
                inventorySlots[index].ItemInfo = addSlot.ItemInfo;
                int difference = inventorySlots[index].ItemInfo.MaxInStack - inventorySlots[index].CurrentCount;
                if (difference >= addSlot.CurrentCount)
                {

                    inventorySlots[index].CurrentCount += addSlot.CurrentCount;
                    // The target stack takes the source's durability, overwriting what it had.
                    inventorySlots[index].currentDurability = addSlot.currentDurability;
                    count += addSlot.CurrentCount;
                    addSlot.ClearSlot();
                }
                else
                {
                    inventorySlots[index].CurrentCount = inventorySlots[index].ItemInfo.MaxInStack;
                    inventorySlots[index].currentDurability = addSlot.currentDurability;
                    // Only part fits: the stack is filled and addSlot keeps the rest for the next
                    // pass. Example: a stack of 15 of 20 with 12 incoming takes 5 and leaves 7.
                    addSlot.CurrentCount -= difference;
                    count += difference;


                }
                inventorySlots[index].ValuesChanged();
            }
            else
            {
                if (!ShowNotification && OnNoSpace != null)
                {
                    OnNoSpace();
                }
                noSpaceError = true;
                break;
            }
        }
        // Refreshes the source so its view shows what is left, or that it is empty.
        addSlot.ValuesChanged();

        itemInfo.itemName = name;
        itemInfo.count = count;
        itemInfo.type = ItemEventType.income.ToString();
        itemInfo.itemType = type.ToString();
        if (sendEvent)
        {
            SendItemEvent(itemInfo);
        }
        if (ShowNotification)
        {
            if (questAdd && count != 0)
            {
                if (questEvent != null)
                {
                    questEvent(this, new CollectQuestEventArgs(count, QuestType.Collect, id));
                }
                notificationEvent.Raise(count, notificationName, NotificationType.Collecting);
            }

            if (noSpaceError)
            {
                notificationEvent.Raise(NotificationType.NoSpaceInInventory);
            }
        }

    }

    /// <summary>
    /// Moves a worn item back into carried slots. A bag goes through EquipBag with the chosen slot,
    /// which may refuse the move. Any other item has its stats and models removed, and its whole
    /// count is added to the target without a MaxInStack check. When CanAddItem finds no room,
    /// OnNoSpace is raised and the item stays worn.
    /// </summary>
    public void TakeOffEquipmant(InventorySlot addSlot)
    {
        if (addSlot.ItemID == InventorySlot.noItemId)
        {
            return;
        }
        int count = 0;
        int id = addSlot.ItemID;
        string itemName = addSlot.ItemInfo.Name;
        if (CanAddItem(addSlot.ItemID))
        {
            int index = FindFirstNotFullSlot(addSlot.ItemID);
            index = index == -1 ? FindFirstEmptySlot() : index;

            // For a bag, the target slot is passed as the incoming slot, so EquipBag checks the
            // smaller size and swaps the worn bag into that slot.
            if (addSlot.ItemSlotType == InventorySlotType.Bag)
            {
                EquipBag(addSlot, inventorySlots[index]);
            }
            else
            {
                UnequipItem(addSlot);

                inventorySlots[index].ItemInfo = addSlot.ItemInfo;
                inventorySlots[index].CurrentCount += addSlot.CurrentCount;
                inventorySlots[index].currentDurability = addSlot.currentDurability;
                count += addSlot.CurrentCount;
                addSlot.ClearSlot();
                inventorySlots[index].ValuesChanged();


            }
            // Refreshes default hair, pants and shirt, since the emptied slot may be one they
            // stand in for.
            CheckDefaultModels();
        }
        else
        {
            if (OnNoSpace != null)
            {
                OnNoSpace();
            }
        }
        addSlot.ValuesChanged();

    }

    /// <summary>
    /// Runs the same top-up-then-empty loop as ComplexAdd, but into list number index of
    /// playerChestSO.playerChest. It stops quietly when nothing fits, with no events, notifications
    /// or OnNoSpace, and what did not fit stays in addSlot.
    /// </summary>
    public void ComplexAddToChest(InventorySlot addSlot, int index)
    {
        if (addSlot.ItemID == InventorySlot.noItemId)
        {
            return;
        }
        int count = 0;
        int id = addSlot.ItemID;
        string name = addSlot.ItemInfo.Name;
        while (addSlot.ItemID != InventorySlot.noItemId)
        {
            if (CanAddItemToChest(addSlot.ItemID, index))
            {
                int indexToChest = FindFirstNotFullSlotInChest(addSlot.ItemID, index);
                indexToChest = indexToChest == -1 ? FindFirstEmptySlotInChest(index) : indexToChest;
                playerChestSO.playerChest.playerChestLists[index][indexToChest].ItemInfo = addSlot.ItemInfo;
                int difference = playerChestSO.playerChest.playerChestLists[index][indexToChest].ItemInfo.MaxInStack - playerChestSO.playerChest.playerChestLists[index][indexToChest].CurrentCount;

                if (difference >= addSlot.CurrentCount)
                {

                    playerChestSO.playerChest.playerChestLists[index][indexToChest].CurrentCount += addSlot.CurrentCount;
                    playerChestSO.playerChest.playerChestLists[index][indexToChest].currentDurability = addSlot.currentDurability;
                    count += addSlot.CurrentCount;
                    addSlot.ClearSlot();
                }
                else
                {
                    playerChestSO.playerChest.playerChestLists[index][indexToChest].CurrentCount = playerChestSO.playerChest.playerChestLists[index][indexToChest].ItemInfo.MaxInStack;
                    playerChestSO.playerChest.playerChestLists[index][indexToChest].currentDurability = addSlot.currentDurability;
                    addSlot.CurrentCount -= difference;
                    count += difference;


                }
                playerChestSO.playerChest.playerChestLists[index][indexToChest].ValuesChanged();
            }
            else
            {
                break;
            }
        }
        addSlot.ValuesChanged();

    }

    /// <summary>
    /// Room test for chest list index, by the same rule as CanAddItem.
    /// </summary>
    public bool CanAddItemToChest(int itemID, int index)
    {
        return playerChestSO.playerChest.playerChestLists[index].Any(slot => ((slot.ItemInfo == null && slot.available)
                                                        || (slot.ItemID != InventorySlot.noItemId && slot.ItemID == itemID && slot.CurrentCount < slot.ItemInfo.MaxInStack)));

    }
    /// <summary>
    /// First stack of the item in chest list index that is not full, or -1.
    /// </summary>
    public int FindFirstNotFullSlotInChest(int itemID, int index)
    {
        return playerChestSO.playerChest.playerChestLists[index].FindIndex(i => !i.IsFullStack && i.ItemID == itemID);
    }

    /// <summary>
    /// First open empty slot of type AllSlotType in chest list index, or -1.
    /// </summary>
    public int FindFirstEmptySlotInChest(int index)
    {
        return playerChestSO.playerChest.playerChestLists[index].FindIndex(i => i.ItemInfo == null && i.available && i.SlotType == AllSlotType);
    }

    /// <summary>
    /// Same loop as ComplexAddToChest with playerChestsStorageSO.currentChest as the target; the
    /// leftover stays in addSlot when space runs out.
    /// </summary>
    public void ComplexAddToShipChest(InventorySlot addSlot)
    {
        if (addSlot.ItemID == InventorySlot.noItemId)
        {
            return;
        }
        int count = 0;
        int id = addSlot.ItemID;
        string name = addSlot.ItemInfo.Name;
        while (addSlot.ItemID != InventorySlot.noItemId)
        {
            if (CanAddItemToShipChest(addSlot.ItemID))
            {
                int indexToChest = FindFirstNotFullSlotInShipChest(addSlot.ItemID);
                indexToChest = indexToChest == -1 ? FindFirstEmptySlotInShipChest() : indexToChest;
                playerChestsStorageSO.currentChest.inventorySlots[indexToChest].ItemInfo = addSlot.ItemInfo;
                int difference = playerChestsStorageSO.currentChest.inventorySlots[indexToChest].ItemInfo.MaxInStack - playerChestsStorageSO.currentChest.inventorySlots[indexToChest].CurrentCount;

                if (difference >= addSlot.CurrentCount)
                {

                    playerChestsStorageSO.currentChest.inventorySlots[indexToChest].CurrentCount += addSlot.CurrentCount;
                    playerChestsStorageSO.currentChest.inventorySlots[indexToChest].currentDurability = addSlot.currentDurability;
                    count += addSlot.CurrentCount;
                    addSlot.ClearSlot();
                }
                else
                {
                    playerChestsStorageSO.currentChest.inventorySlots[indexToChest].CurrentCount = playerChestsStorageSO.currentChest.inventorySlots[indexToChest].ItemInfo.MaxInStack;
                    playerChestsStorageSO.currentChest.inventorySlots[indexToChest].currentDurability = addSlot.currentDurability;
                    addSlot.CurrentCount -= difference;
                    count += difference;


                }
                playerChestsStorageSO.currentChest.inventorySlots[indexToChest].ValuesChanged();
            }
            else
            {
                break;
            }
        }
        addSlot.ValuesChanged();

    }

    /// <summary>
    /// Room test on the current ship chest, by the same rule as CanAddItem.
    /// </summary>
    public bool CanAddItemToShipChest(int itemID)
    {
        return playerChestsStorageSO.currentChest.inventorySlots.Any(slot => ((slot.ItemInfo == null && slot.available)
                                                        || (slot.ItemID != InventorySlot.noItemId && slot.ItemID == itemID && slot.CurrentCount < slot.ItemInfo.MaxInStack)));

    }
    /// <summary>
    /// First stack of the item in the current ship chest that is not full, or -1.
    /// </summary>
    public int FindFirstNotFullSlotInShipChest(int itemID)
    {
        return playerChestsStorageSO.currentChest.inventorySlots.FindIndex(i => !i.IsFullStack && i.ItemID == itemID);
    }

    /// <summary>
    /// First open empty slot of type AllSlotType in the current ship chest, or -1.
    /// </summary>
    public int FindFirstEmptySlotInShipChest()
    {
        return playerChestsStorageSO.currentChest.inventorySlots.FindIndex(i => i.ItemInfo == null && i.available && i.SlotType == AllSlotType);
    }

    /// <summary>
    /// Same loop as ComplexAddToChest with the loot list of boxSO.dropContainer as the target; the
    /// leftover stays in addSlot when space runs out.
    /// </summary>
    public void ComplexAddToLoot(InventorySlot addSlot)
    {
        if (addSlot.ItemID == InventorySlot.noItemId)
        {
            return;
        }
        int count = 0;
        int id = addSlot.ItemID;
        string name = addSlot.ItemInfo.Name;
        while (addSlot.ItemID != InventorySlot.noItemId)
        {
            if (CanAddItemToLoot(addSlot.ItemID))
            {
                int indexToChest = FindFirstNotFullSlotInLoot(addSlot.ItemID);
                indexToChest = indexToChest == -1 ? FindFirstEmptySlotInLoot() : indexToChest;
                boxSO.dropContainer.loot[indexToChest].ItemInfo = addSlot.ItemInfo;
                int difference = boxSO.dropContainer.loot[indexToChest].ItemInfo.MaxInStack - boxSO.dropContainer.loot[indexToChest].CurrentCount;

                if (difference >= addSlot.CurrentCount)
                {

                    boxSO.dropContainer.loot[indexToChest].CurrentCount += addSlot.CurrentCount;
                    boxSO.dropContainer.loot[indexToChest].currentDurability = addSlot.currentDurability;
                    count += addSlot.CurrentCount;
                    addSlot.ClearSlot();
                }
                else
                {
                    boxSO.dropContainer.loot[indexToChest].CurrentCount = boxSO.dropContainer.loot[indexToChest].ItemInfo.MaxInStack;
                    boxSO.dropContainer.loot[indexToChest].currentDurability = addSlot.currentDurability;
                    addSlot.CurrentCount -= difference;
                    count += difference;


                }
                boxSO.dropContainer.loot[indexToChest].ValuesChanged();
            }
            else
            {
                break;
            }
        }
        addSlot.ValuesChanged();

    }

    /// <summary>
    /// Room test on the open box's loot list, by the same rule as CanAddItem.
    /// </summary>
    public bool CanAddItemToLoot(int itemID)
    {
        return boxSO.dropContainer.loot.Any(slot => ((slot.ItemInfo == null && slot.available)
                                                        || (slot.ItemID != InventorySlot.noItemId && slot.ItemID == itemID && slot.CurrentCount < slot.ItemInfo.MaxInStack)));

    }
    /// <summary>
    /// First stack of the item in the loot list that is not full, or -1.
    /// </summary>
    public int FindFirstNotFullSlotInLoot(int itemID)
    {
        return boxSO.dropContainer.loot.FindIndex(i => !i.IsFullStack && i.ItemID == itemID);
    }

    /// <summary>
    /// First open empty slot of type AllSlotType in the loot list, or -1.
    /// </summary>
    public int FindFirstEmptySlotInLoot()
    {
        return boxSO.dropContainer.loot.FindIndex(i => i.ItemInfo == null && i.available && i.SlotType == AllSlotType);
    }

    public void RemoveItem(BaseItemInfo item)
    {
    }
    /// <summary>
    /// Removes the slot object itself, so the list gets shorter and later slots move down one
    /// position while their Index fields stay as they were.
    /// </summary>
    public void RemoveItemAt(int slotIndex)
    {
        inventorySlots.RemoveAt(slotIndex);
    }
    /// <summary>
    /// First slot that has no item, is open and has SlotType exactly AllSlotType, or -1; closed
    /// bag-area slots are skipped.
    /// </summary>
    public int FindFirstEmptySlot()
    {
        return inventorySlots.FindIndex(i => i.ItemInfo == null && i.available && i.SlotType == AllSlotType);
    }
    /// <summary>
    /// First slot holding this item whose stack is not full, or -1.
    /// </summary>
    public int FindFirstNotFullSlot(int itemID)
    {
        return inventorySlots.FindIndex(i => !i.IsFullStack && i.ItemID == itemID);
    }
    public BaseItemInfo GetItemById(int itemId)
    {
        return null;
    }

    /// <summary>
    /// Opens or closes extraSize slots at the edge of the open area and moves
    /// AvailableInventorySize with it. Items in closed slots stay where they are, and sizeChanged
    /// is not raised here.
    /// </summary>
    public void ChangeSize(int extraSize, bool isPositive)
    {
        if (isPositive)
        {
            AvailableInventorySize += extraSize;
            // Opens the extraSize slots past the old size. For example, from 10, extraSize 3 opens
            // indices 10 to 12.
            for (int i = AvailableInventorySize - extraSize; i < AvailableInventorySize; i++)
            {
                inventorySlots[i].available = true;
            }
        }
        else
        {
            AvailableInventorySize -= extraSize;

            // Closes the extraSize slots past the new size. For example, 13 minus 3 closes
            // indices 12 down to 10.
            for (int i = AvailableInventorySize + extraSize - 1; i >= AvailableInventorySize; i--)
            {
                inventorySlots[i].available = false;
            }
        }
    }
    /// <summary>
    /// Sets the open area to the default slots plus extraSlots. Every slot past the default is
    /// closed first, then indices from defaultInventorySize up to defaultInventorySize + extraSlots
    /// - 1 are opened. Example: extraSlots 5 opens 10 to 14 and leaves 15 to 24 closed.
    /// AvailableInventorySize is not changed here.
    /// </summary>
    public void SetSize(int extraSlots)
    {
        for (int i = defaultInventorySize; i < inventorySlots.Count; i++)
        {
            inventorySlots[i].available = false;
        }
        for (int i = defaultInventorySize; i < defaultInventorySize + extraSlots; i++)
        {
            inventorySlots[i].available = true;
        }

        sizeChanged.Raise();
    }

    public void ClearAt(int index)
    {
        inventorySlots[index].ClearSlot();
    }

    /// <summary>
    /// Builds MaxInventorySize fresh slots, each with its Index and type AllSlotType, and open only
    /// below AvailableInventorySize; with a size of 10 that opens slots 0 to 9. Callers must hook
    /// OperateWithSlots again on the new slots.
    /// </summary>
    private void InitSlots()
    {
        inventorySlots = new List<InventorySlot>();

        for (int i = 0; i < MaxInventorySize; i++)
        {
            inventorySlots.Add(new InventorySlot());
            inventorySlots[i].Index = i;
            inventorySlots[i].SlotType = AllSlotType;
            inventorySlots[i].available = i < AvailableInventorySize ? true : false;
        }
    }

    /// <summary>
    /// Handles one slot acting on another: sender is the slot that raised the event, and
    /// SlotEventArgs carries the other slot. If either belongs to EquipmentSlots, bags go through
    /// EquipBag and the food slot merges from the carried slot. Any other equipment is unequipped,
    /// the incoming item is equipped and the two slots are swapped. Between two non-equipment
    /// slots, different items swap and the same item stacks.
    /// </summary>
    public void OperateWithSlots(object sender, EventArgs args)
    {

        InventorySlot callerSlot = sender as InventorySlot;
        InventorySlot targetSlot = (args as SlotEventArgs).Slot;

        if (!InventorySlot.IsSlotsValid(callerSlot, targetSlot))
        {
            return;
        }
        if (EquipmentSlots.Contains(callerSlot) || EquipmentSlots.Contains(targetSlot))
        {
            // If both are equipment slots, the caller is treated as the equipment side.
            InventorySlot equipSlot = EquipmentSlots.Contains(callerSlot) ? callerSlot : targetSlot;
            InventorySlot invSlot = equipSlot == callerSlot ? targetSlot : callerSlot;

            if (equipSlot.ItemSlotType == InventorySlotType.Bag || invSlot.ItemSlotType == InventorySlotType.Bag)
            {
                EquipBag(equipSlot, invSlot);
                CheckDefaultModels();
            }
            else if (equipSlot.SlotType == InventorySlotType.Food)
            {
                // Food is merged from the carried slot into the food slot rather than swapped.
                InventorySlot.MergeSlots(invSlot, equipSlot);
                CheckDefaultModels();
            }
            else
            {
                // Stats and models change before the swap, while equipSlot still holds the old
                // item and invSlot the new one; after SwapItems the old item sits in invSlot.
                UnequipItem(equipSlot);
                EquipItem(invSlot);
                InventorySlot.SwapItems(equipSlot, invSlot);
                CheckDefaultModels();
            }



        }
        else
        if (callerSlot.ItemID != targetSlot.ItemID)
        {
            // Different items, including a filled slot against an empty one, trade places.
            InventorySlot.SwapItems(callerSlot, targetSlot);
        }
        else
        {
            // The same item on both sides is combined by StackItems.
            InventorySlot.StackItems(callerSlot, targetSlot);
        }

        CheckDefaultModels();
    }


    /// <summary>
    /// Collects a drop container. Its loot is generated once, guarded by isGenerated, and every
    /// story item adds a diary note. Food matching the food slot's item merges there first, unless
    /// that slot is empty or full. A drop with isVisible false goes straight into carried slots
    /// through ComplexAdd. A visible drop becomes displayableBox, gets OperateWithSlots on its
    /// slots and opens the box view.
    /// </summary>
    public void AddItems(DropContainer drop, bool ShowNotification = true)
    {
        if (drop == null)
        {
            return;
        }
        if (!drop.isGenerated)
        {
            // The flag is set before generating, so a later call on the same drop keeps its loot
            // instead of generating it again.
            drop.isGenerated = true;
            drop.GenerateLootByCollections();
        }

        List<InventorySlot> storyItems = drop.loot.FindAll(some => some.ItemSlotType == InventorySlotType.Story);
        if (storyItems != null && storyItems.Count != 0)
        {
            for (int i = 0; i < storyItems.Count; i++)
            {
                playerDiary.AddNote(new DiaryNote((storyItems[i].ItemInfo as StoryItemInfo).noteID, NoteState.New, NoteType.Normal));
            }
        }

        List<InventorySlot> foodItems = drop.loot.FindAll(some => some.ItemSlotType == InventorySlotType.Food);
        // An empty food slot is not filled from loot here; that food then goes through ComplexAdd
        // with the rest when the drop is not visible.
        if (foodItems != null && foodItems.Count != 0 && foodSlot.ItemID != InventorySlot.noItemId)
        {
            for (int i = 0; i < foodItems.Count; i++)
            {
                if (foodSlot.ItemID == foodItems[i].ItemID && !foodSlot.IsMaxStuck)
                {
                    foodSlot.MergeSlots(foodItems[i]);
                    foodSlot.ValuesChanged();
                }
            }
        }
        if (drop.sendEquipment)
        {
            // The drop's lootKey and the worn gear text from GetEquipmentString are passed
            // together to LocReporter.Farm when sendEquipment is set.
            LocReporter.Farm(ObjectType.source.ToString(), drop.lootKey, GetEquipmentString(), 0);
        }

        if (!drop.isVisible)
        {
            // One EventItemInfo is shared by all loot slots; ComplexAdd overwrites its name, count
            // and types on each call, while objectName and detail1 stay as set here.
            EventItemInfo itemInfo = new EventItemInfo();
            itemInfo.objectName = drop.lootKey;
            itemInfo.detail1 = ItemDetail1.source.ToString();

            List<InventorySlot> lootSlots = drop.loot;
            for (int i = 0; i < lootSlots.Count; i++)
            {
                if (lootSlots[i].ItemID == InventorySlot.noItemId)
                {
                    continue;
                }
                ComplexAdd(lootSlots[i], itemInfo, ShowNotification);
            }

        }
        else
        {
            displayableBox.dropContainer = drop;
            for (int i = 0; i < drop.loot.Count; i++)
            {
                if (drop.loot[i].CanAddEvent(OperateWithSlots))
                {
                    drop.loot[i].SlotEvent += OperateWithSlots;
                }
            }
            if (ICSO != null)
            {
                ICSO.interfaceController.ShowBox();
            }
        }
    }

    /// <summary>
    /// Stores the object on RestObjSO before opening the restorable-object view.
    /// </summary>
    public void DisplayResorableObject(RestorableObject restorableObject)
    {
        RestObjSO.restorableObject = restorableObject;
        ICSO.interfaceController.ShowRestorableObject();
    }
    /// <summary>
    /// Puts a full stack of the item with this id into the first partial stack of it, or else into
    /// the first empty open slot, replacing the count rather than adding to it: a stack of 3 with
    /// MaxInStack 20 becomes 20. An unknown id, or no free slot, does nothing.
    /// </summary>
    public void AddItemToInventoryByID(int id)
    {
        int index = FindFirstNotFullSlot(id);

        index = index == -1 ? FindFirstEmptySlot() : index;
        BaseItemInfo temporaryInfo = ItemsStorage.Items.FirstOrDefault(item => item.Id == id);
        if (temporaryInfo != null && index != -1)
        {
            inventorySlots[index].ItemInfo = temporaryInfo;
            // ItemInfo was set just above, so this always takes MaxInStack.
            inventorySlots[index].CurrentCount = inventorySlots[index].ItemInfo == null ? 1 : temporaryInfo.MaxInStack;
            // Durability is set only for items that are not stackable, not a bag and have some
            // slot type; the cast assumes those items are EquipmentItemInfo.
            if ((temporaryInfo.InventorySlotType & StackableSlotType) == 0
                && (temporaryInfo.InventorySlotType & InventorySlotType.Bag) == 0
                && temporaryInfo.InventorySlotType != 0)
            {
                inventorySlots[index].currentDurability = (temporaryInfo as EquipmentItemInfo).maxDurability;
            }
            inventorySlots[index].ValuesChanged();
        }
        else
        {

        }
    }

    /// <summary>
    /// For each recipe component, in the same order, sums CurrentCount over all carried slots with
    /// that id, closed ones included: stacks of 4 and 7 give 11.
    /// </summary>
    public List<int> GetItemsCount(List<RecipeComponent> components)
    {
        List<int> counts = new List<int>();
        for (int i = 0; i < components.Count; i++)
        {
            counts.Add(inventorySlots.Where(someItem => someItem.ItemID == components[i].id).Sum(SomeItem => SomeItem.CurrentCount));
        }
        return counts;
    }

    /// <summary>
    /// number = количетсво крафтов.
    /// кидается сообщение на каждый ресурс.
    /// </summary>
    /// <param name="components"></param>
    /// <param name="number"></param>
    public void UseItemsForCraft(List<RecipeComponent> components, EventItemInfo eventInfo, int number = 1)
    {
        // Needs scale with the craft count, so neededCount 2 with number 3 asks for 6. Nothing
        // checks beforehand that enough is carried; any shortfall simply stays in neededToTakeIt.
        List<int> neededToTakeIt = components.Select(com => com.neededCount).ToList();
        for (int i = 0; i < neededToTakeIt.Count; i++)
        {
            neededToTakeIt[i] = neededToTakeIt[i] * number;
        }
        eventInfo.type = ItemEventType.decome.ToString();
        for (int i = 0; i < components.Count; i++)
        {
            // The smallest stacks of the component are used first. Example: a need of 6 with
            // stacks of 2 and 5 clears the 2, leaving a need of 4, then takes 4 from the 5, which
            // keeps 1.
            List<InventorySlot> needed = inventorySlots.Where(some => some.ItemID == components[i].id).OrderBy(it => it.CurrentCount).ToList();
            for (int j = 0; j < needed.Count; j++)
            {
                // Once a component's need reaches 0, its remaining stacks are skipped.
                if (neededToTakeIt[i] <= 0)
                {
                    continue;
                }
                else if (needed[j].CurrentCount <= neededToTakeIt[i])
                {
                    #region mixpanel SimpleItemsSend
                    eventInfo.itemType = needed[j].ItemType.ToString();
                    eventInfo.itemName = needed[j].ItemName;
                    eventInfo.count = needed[j].CurrentCount;
                    SendItemEvent(eventInfo);
                    #endregion


                    neededToTakeIt[i] -= needed[j].CurrentCount;
                    needed[j].ClearSlot();
                }
                else
                {
                    #region mixpanel SimpleItemsSend
                    eventInfo.itemType = needed[j].ItemType.ToString();
                    eventInfo.itemName = needed[j].ItemName;
                    eventInfo.count = neededToTakeIt[i];
                    SendItemEvent(eventInfo);
                    #endregion
                    needed[j].CurrentCount -= neededToTakeIt[i];
                    neededToTakeIt[i] = 0;
                }
            }
        }

        for (int i = 0; i < neededToTakeIt.Count; i++)
        {
        }
    }
    public void ApplyOneObject(InventorySlot s1)
    {
    }

    public void ApplyTwoItems(InventorySlot s1, InventorySlot s2)
    {
    }

    /// <summary>
    /// Snapshots the worn slots and then the carried slots, in that order, as slot JSON plus item
    /// id. Each filled slot is reported as lost on death, with assasin as objectName. The result,
    /// with this object's position and scene, goes to playerLoot.LoadData. The slots themselves are
    /// left as they are; OnDie clears them afterwards.
    /// </summary>
    public void CreateDropString(string assasin)
    {
        List<InventorySlot> temporarySlots = new List<InventorySlot>();
        temporarySlots.AddRange(EquipmentSlots);
        temporarySlots.AddRange(inventorySlots);
        PlayerLootData playerLootData = new PlayerLootData();
        List<SlotData> slotsData = new List<SlotData>();

        EventItemInfo dropInfo = new EventItemInfo();
        dropInfo.type = ItemEventType.decome.ToString();
        dropInfo.detail1 = ItemDetail1.death.ToString();
        dropInfo.objectName = assasin;
        for (int i = 0; i < temporarySlots.Count; i++)
        {
            slotsData.Add(new SlotData(JsonUtility.ToJson(temporarySlots[i]), temporarySlots[i].ItemID));

            if (temporarySlots[i].ItemID != InventorySlot.noItemId)
            {
                dropInfo.itemType = temporarySlots[i].ItemType.ToString();
                dropInfo.itemName = temporarySlots[i].ItemName;
                dropInfo.count = temporarySlots[i].CurrentCount;
                SendItemEvent(dropInfo);
            }


        }

        playerLootData.slotsData = slotsData.ToArray();
        playerLootData.position = transform.position;
        playerLootData.sceneName = scenesManager.currentScene;
        playerLoot.LoadData(JsonUtility.ToJson(playerLootData));
    }
    /// <summary>
    /// The drop snapshot is taken before any slot is wiped, so it still holds everything the player
    /// had.
    /// </summary>
    public void OnDie(string assasin)
    {

        CreateDropString(assasin);

        // The worn gear is taken off first, so its stats and models go with it.
        for (int i = 0; i < EquipmentSlots.Count; i++)
        {
            UnequipItem(EquipmentSlots[i]);
        }
        // A new equipment list replaces the old one, and each new slot is hooked to
        // OperateWithSlots and emptied.
        InitEquipmentSlots();
        for (int i = 0; i < EquipmentSlots.Count; i++)
        {
            EquipmentSlots[i].SlotEvent += OperateWithSlots;
            EquipmentSlots[i].ItemInfo = null;
            EquipmentSlots[i].currentDurability = 0;
            EquipmentSlots[i].CurrentCount = 0;
        }

        // InitSlots opens slots by AvailableInventorySize, which can still include a bag's extra
        // slots, so the loop below leaves open only the first defaultInventorySize slots.
        // AvailableInventorySize itself keeps its value.
        InitSlots();
        for (int i = 0; i < inventorySlots.Count; i++)
        {
            inventorySlots[i].SlotEvent += OperateWithSlots;
            inventorySlots[i].currentDurability = 0;
            inventorySlots[i].CurrentCount = 0;
            inventorySlots[i].ItemInfo = null;
            inventorySlots[i].available = i < defaultInventorySize;
        }
        // The new equipment slots replace the ones the food slot and the equipment report held.
        foodSlot = EquipmentSlots.First(s => s.SlotType == InventorySlotType.Food);
        InitSortedSlots();
        CheckDefaultModels();
        // No weapon is worn any more, so the attack animation returns to hand; this needs a
        // PlayerManager on the same object.
        GetComponent<PlayerManager>().currentPlayerStatsSO.SetAttackAnimation(AttackAnimation.Hand);
    }

    /// <summary>
    /// True if at least one drop item could be placed, not necessarily all of them.
    /// </summary>
    public bool CanCollectLoot(List<DropItem> loot)
    {
        return loot.Any(l => CanAddItem(l.itemID));
    }
    /// <summary>
    /// Zero counts and the literal item name "null" are not reported; everything else goes to
    /// LocReporter.Item. Being static, it needs no instance.
    /// </summary>
    public static void SendItemEvent(EventItemInfo item)
    {
        if (item.count == 0 || item.itemName == "null")
        {
            return;
        }
        LocReporter.Item(item.type, item.itemType, item.itemName, item.detail1, item.detail2, item.objectName, item.count, item.expirience);
    }
    #endregion
    #endregion

    #region Equipment part

    #region StatsOperations

    /// <summary>
    /// Hand work or a zero requirement needs no tool. Otherwise the worn weapon, then each carried
    /// weapon, is checked for an instrumentType flag shared with requireType. Carried weapons count
    /// even in closed slots, and the casts assume weapon slots hold WeaponItemInfo.
    /// </summary>
    public bool CanCollectResource(InstrumentType requireType)
    {
        if (requireType == InstrumentType.Hand || requireType == 0)
        {
            return true;
        }

        InventorySlot Weapon = EquipmentSlots.FirstOrDefault(item => item.SlotType == InventorySlotType.Weapon && item.ItemID != InventorySlot.noItemId);
        bool weaponFits = false;
        if (Weapon != null)
        {
            weaponFits = (((Weapon.ItemInfo as WeaponItemInfo).instrumentType & requireType) != 0) ? true : false;
            if (weaponFits)
            {
                return true;
            }
        }

        List<InventorySlot> inventoryWeapons = inventorySlots.FindAll(item => item.ItemSlotType == InventorySlotType.Weapon && item.ItemID != InventorySlot.noItemId).ToList();
        bool inventoryWeaponFits = false;
        if (inventoryWeapons != null && inventoryWeapons.Count != 0)
        {
            for (int i = 0; i < inventoryWeapons.Count; i++)
            {
                inventoryWeaponFits = (((inventoryWeapons[i].ItemInfo as WeaponItemInfo).instrumentType & requireType) != 0) ? true : false;
                if (inventoryWeaponFits)
                {
                    return true;
                }
            }
        }
        return false;


    }


    /// <summary>
    /// Makes a fitting tool available for collecting. Nothing happens if no weapon fits or the worn
    /// one already does. Otherwise the first fitting carried weapon is stored in onCollectResource
    /// and MergeSlots is called on it with the worn weapon slot. Stats and models are not changed
    /// here, and OnEndCollect makes the reverse call.
    /// </summary>
    public void OnBeginCollect(InstrumentType requireType)
    {
        if (!CanCollectResource(requireType))
        {
            return;
        }
        // This lookup also accepts an empty weapon slot, which is then passed to MergeSlots as it
        // is.
        InventorySlot Weapon = EquipmentSlots.FirstOrDefault(item => item.SlotType == InventorySlotType.Weapon);

        if (Weapon != null && Weapon.ItemID != InventorySlot.noItemId && (((Weapon.ItemInfo as WeaponItemInfo).instrumentType & requireType) != 0))
        {
            return;
        }

        List<InventorySlot> inventoryWeapons = inventorySlots.Where(item => item.ItemSlotType == InventorySlotType.Weapon && item.ItemID != InventorySlot.noItemId).ToList();

        if (inventoryWeapons != null && inventoryWeapons.Count != 0)
        {
            for (int i = 0; i < inventoryWeapons.Count; i++)
            {
                if (((inventoryWeapons[i].ItemInfo as WeaponItemInfo).instrumentType & requireType) != 0)
                {
                    onCollectResource = inventoryWeapons[i];
                    onCollectResource.MergeSlots(Weapon);
                    Weapon.ValuesChanged();
                    return;
                }
            }
        }

    }

    /// <summary>
    /// Undoes OnBeginCollect with the reverse MergeSlots call and clears onCollectResource; with
    /// nothing stored, it does nothing.
    /// </summary>
    public void OnEndCollect()
    {
        if (onCollectResource == null)
        {
            return;
        }

        InventorySlot Weapon = EquipmentSlots.FirstOrDefault(item => item.SlotType == InventorySlotType.Weapon);
        Weapon.MergeSlots(onCollectResource);
        Weapon.ValuesChanged();
        onCollectResource = null;
    }

    #endregion



    #region Loading and saving

    /// <summary>
    /// Sets up the gendered model roots and default models as Awake does, then rebuilds
    /// EquipmentSlots from the JSON under equipmentSaveKey, or as fresh empty slots. Each fresh
    /// slot is replaced by the first saved slot of the same SlotType, so the list keeps the
    /// InitEquipmentSlots order, and a type missing from the save makes First throw. Afterwards
    /// every slot is hooked to OperateWithSlots, default models are updated, worn items get their
    /// stats and models, and sortedSlots is rebuilt.
    /// </summary>
    public void LoadEquipmentData()
    {
        if (playerStats.playerManager.currentPlayerStats.playerGender)
            equipmentModels = equipmentModelsMan;
        else
            equipmentModels = equipmentModelsWoman;
        defaultHair = equipmentModels.FirstOrDefault(item => item.Find("Hair") != null);
        defaultHair = defaultHair.Find("Hair");
        defaultPants = equipmentModels.FirstOrDefault(item => item.Find("Default_Pants") != null);
        defaultPants = defaultPants.Find("Default_Pants");

        if (!playerStats.playerManager.currentPlayerStats.playerGender)
        {
            defaultShirt = equipmentModels.FirstOrDefault(item => item.Find("Default_Chest") != null);
            defaultShirt = defaultShirt.Find("Default_Chest");
        }

        string data = PlayerPrefs.GetString(equipmentSaveKey, string.Empty);
        if (data != string.Empty)
        {

            AllSlotData allSlotData = JsonUtility.FromJson<AllSlotData>(data);
            InitEquipmentSlots();
            ItemsStorage.LoadData();

            List<InventorySlot> temporarySlots = new List<InventorySlot>();
            for (int i = 0; i < allSlotData.slotsData.Length; i++)
            {
                // Item infos are linked by id from ItemsStorage; an unknown id leaves ItemInfo as
                // JsonUtility restored it.
                temporarySlots.Add(JsonUtility.FromJson<InventorySlot>(allSlotData.slotsData[i].slotInfo));
                BaseItemInfo itemInfo = ItemsStorage.Items.FirstOrDefault(item => item.Id == allSlotData.slotsData[i].itemID);
                if (itemInfo != null)
                {
                    temporarySlots[i].ItemInfo = itemInfo;
                }
            }
            if (allSlotData.slotsData.Length != 0)
            {
                for (int i = 0; i < EquipmentSlots.Count; i++)
                {
                    // The lookup is by SlotType, not by position, so the order of the saved
                    // entries does not matter.
                    EquipmentSlots[i] = temporarySlots.First(item => item.SlotType == EquipmentSlots[i].SlotType);

                }
            }

        }
        else
        {
            Debug.Log("Creating empty Equipment with zero slots");
            InitEquipmentSlots();
        }



        for (int i = 0; i < EquipmentSlots.Count; i++)
        {
            EquipmentSlots[i].SlotEvent += OperateWithSlots;
            // Empty slots get their count and durability zeroed.
            if (EquipmentSlots[i].ItemID == InventorySlot.noItemId)
            {
                EquipmentSlots[i].currentDurability = 0;
                EquipmentSlots[i].CurrentCount = 0;
            }
        }

        CheckDefaultModels();
        // Applies stats and shows models for each worn item in the new slots.
        EquipmentChanged();
        InitSortedSlots();
    }


    /// <summary>
    /// Fixed report order Head, Chest, Pants, Boots, Weapon, Food, Bag, whatever the enum order in
    /// EquipmentSlots; First throws if any of these types is missing.
    /// </summary>
    public void InitSortedSlots()
    {
        sortedSlots = new List<InventorySlot>();
        sortedSlots.Add(EquipmentSlots.First(s => s.SlotType == InventorySlotType.Head));
        sortedSlots.Add(EquipmentSlots.First(s => s.SlotType == InventorySlotType.Chest));
        sortedSlots.Add(EquipmentSlots.First(s => s.SlotType == InventorySlotType.Pants));
        sortedSlots.Add(EquipmentSlots.First(s => s.SlotType == InventorySlotType.Boots));
        sortedSlots.Add(EquipmentSlots.First(s => s.SlotType == InventorySlotType.Weapon));
        sortedSlots.Add(EquipmentSlots.First(s => s.SlotType == InventorySlotType.Food));
        sortedSlots.Add(EquipmentSlots.First(s => s.SlotType == InventorySlotType.Bag));
    }

    /// <summary>
    /// Wraps the GetItemString text of each sorted slot in braces, adding nothing between them;
    /// sortedSlots must be built first.
    /// </summary>
    public string GetEquipmentString()
    {
        string equipmentString = "{";
        for (int i = 0; i < sortedSlots.Count; i++)
        {
            equipmentString += InventorySlot.GetItemString(sortedSlots[i]);
        }
        return equipmentString + "}";
    }

    #endregion

    #region Modifications

    public bool CanAttack()
    {
        return true;
    }
    /// <summary>
    /// A worn weapon loses its durabilityDecrement on each attack: durability 5 with decrement 2
    /// goes to 3, then 1, then -1, so it breaks on the third attack. A broken weapon is reported,
    /// its stats and model are removed, a notification shows its name and the slot is cleared. The
    /// name is read before ClearSlot empties the slot.
    /// </summary>
    public void OnAttack()
    {

        InventorySlot Weapon = EquipmentSlots.FirstOrDefault(item => item.ItemSlotType == InventorySlotType.Weapon
                                                                            && item.ItemID != InventorySlot.noItemId);
        if (Weapon != null)
        {

            Weapon.currentDurability -= (Weapon.ItemInfo as WeaponItemInfo).durabilityDecrement;


            if (Weapon.currentDurability <= 0)
            {
                SendItemEvent(new EventItemInfo()
                {
                    type = ItemEventType.decome.ToString(),
                    itemType = Weapon.ItemType.ToString(),
                    itemName = Weapon.ItemName,
                    detail1 = ItemDetail1.broken.ToString(),
                    objectName = "character",
                    count = 1
                });
                UnequipItem(Weapon);
                notificationEvent.Raise(Weapon.ItemName, NotificationType.WeaponBroke);
                Weapon.ClearSlot();
                CheckDefaultModels();
            }
            Weapon.ValuesChanged();
        }
    }

    /// <summary>
    /// Every worn armor piece loses its own durabilityDecrement on each hit. Any piece that reaches
    /// 0 or below breaks as in OnAttack: it is reported, unequipped, announced by name and cleared.
    /// </summary>
    public void OnTakeDamage()
    {

        List<InventorySlot> armorSlots = EquipmentSlots.Where(item => (item.SlotType & Inventory.Armor) != 0
                                                                && item.ItemID != InventorySlot.noItemId).ToList();
        for (int i = 0; i < armorSlots.Count; i++)
        {


            // The cast assumes armor slots hold ArmorItemInfo.
            armorSlots[i].currentDurability -= (armorSlots[i].ItemInfo as ArmorItemInfo).durabilityDecrement;

            if (armorSlots[i].currentDurability <= 0)
            {
                SendItemEvent(new EventItemInfo()
                {
                    type = ItemEventType.decome.ToString(),
                    itemType = armorSlots[i].ItemType.ToString(),
                    itemName = armorSlots[i].ItemName,
                    detail1 = ItemDetail1.broken.ToString(),
                    objectName = "character",
                    count = 1
                });
                UnequipItem(armorSlots[i]);
                notificationEvent.Raise(armorSlots[i].ItemName, NotificationType.ArmorBroke);
                armorSlots[i].ClearSlot();
                CheckDefaultModels();
            }
            armorSlots[i].ValuesChanged();
        }
    }

    #endregion

    #region Utility

    void ApplyAllItemsStats()
    {
        for (int i = 0; i < EquipmentSlots.Count; i++)
        {
            if (EquipmentSlots[i].ItemID == InventorySlot.noItemId)
            {
                continue;
            }
            EquipmentSlots[i].ItemInfo.ApplyStats(playerStats, true);
        }
    }

    /// <summary>
    /// Swaps the worn bag with a bag slot or an empty slot and resizes the open area to the
    /// incoming bag's additionalSlots. A larger or equal bag is swapped without further checks. A
    /// smaller bag, or taking the bag off, is refused if any item sits past the new size, or if the
    /// incoming slot itself lies past it, since the old bag would land there. Example: going from 8
    /// extra slots to 4 needs slots 14 to 24 empty and the incoming slot below 14; taking the bag
    /// off needs 10 to 24 empty.
    /// </summary>
    void EquipBag(InventorySlot currentBagSlot, InventorySlot incomingSlot)
    {
        int extraSlots = 0;
        int expectedExtraSlots = 0;
        if (currentBagSlot.ItemSlotType == InventorySlotType.Bag && currentBagSlot.ItemID != InventorySlot.noItemId)
        {
            extraSlots = (currentBagSlot.ItemInfo as BagItemInfo).additionalSlots;
        }
        if (incomingSlot.ItemSlotType == InventorySlotType.Bag && incomingSlot.ItemID != InventorySlot.noItemId)
        {
            expectedExtraSlots = (incomingSlot.ItemInfo as BagItemInfo).additionalSlots;
        }


        // An empty slot inside the bag area cannot receive the worn bag, so the move is ignored.
        if (incomingSlot.Index >= defaultInventorySize && incomingSlot.ItemID == InventorySlot.noItemId)
        {
            return;
        }

        if (extraSlots <= expectedExtraSlots)
        {
            // Stats move before the swap, while each slot still holds its own bag, and SetSize
            // opens or closes slots before SwapItems.
            UnequipItem(currentBagSlot);
            EquipItem(incomingSlot);
            SetSize(expectedExtraSlots);
            InventorySlot.SwapItems(currentBagSlot, incomingSlot);

        }
        else
        {
            // Refuses when an item still sits in a slot that the smaller size would close.
            if (inventorySlots.Where(item => item.Index >= defaultInventorySize + expectedExtraSlots && item.ItemID != InventorySlot.noItemId).ToList().Count > 0)
            {
                return;
            }
            // Refuses when the old bag would land in a slot that is about to close.
            if (incomingSlot.Index >= defaultInventorySize + expectedExtraSlots)
            {
                return;
            }
            Debug.Log("you want do some shit");
            UnequipItem(currentBagSlot);
            EquipItem(incomingSlot);
            SetSize(expectedExtraSlots);

            InventorySlot.SwapItems(currentBagSlot, incomingSlot);
        }
        // Raised after each completed swap in either branch; the early returns skip it.
        sizeChanged.Raise();


    }

    /// <summary>
    /// Makes EquipmentSize open slots and gives them types in enum order, skipping Resource, Ammo
    /// and Story.
    /// </summary>
    private void InitEquipmentSlots()
    {
        EquipmentSlots = new List<InventorySlot>();

        for (int i = 0; i < EquipmentSize; i++)
        {
            EquipmentSlots.Add(new InventorySlot());
            EquipmentSlots[i].Index = i;
            EquipmentSlots[i].available = true;

        }
        int count = 0;
        foreach (InventorySlotType slotType in Enum.GetValues(typeof(InventorySlotType)))
        {
            if (slotType == InventorySlotType.Resource || slotType == InventorySlotType.Ammo || slotType == InventorySlotType.Story)
            {
                continue;
            }
            EquipmentSlots[count].SlotType = slotType;
            count++;

        }


    }

    /// <summary>
    /// Applies the item's stats and shows every child named like the item under each model root;
    /// empty slots are ignored.
    /// </summary>
    public void EquipItem(InventorySlot incomingSlot)
    {
        if (incomingSlot.ItemID == InventorySlot.noItemId)
        {
            return;
        }
        incomingSlot.ItemInfo.ApplyStats(playerStats, true);
        for (int i = 0; i < equipmentModels.Count; i++)
        {
            Transform model = equipmentModels[i].Find(incomingSlot.ItemName);
            if (model != null)
            {
                model.gameObject.SetActive(true);
            }
        }


    }

    /// <summary>
    /// Shows default pants and hair when the Pants or Head slot is empty and hides them otherwise;
    /// the default shirt follows the Chest slot only for playerGender false. Needs the default
    /// models set by Awake or LoadEquipmentData.
    /// </summary>
    public void CheckDefaultModels()
    {

        if (EquipmentSlots.First(it => it.SlotType == InventorySlotType.Pants).ItemID == InventorySlot.noItemId)
        {
            defaultPants.gameObject.SetActive(true);
        }
        else
        {
            defaultPants.gameObject.SetActive(false);

        }
        if (EquipmentSlots.First(it => it.SlotType == InventorySlotType.Head).ItemID == InventorySlot.noItemId)
        {
            defaultHair.gameObject.SetActive(true);
        }
        else
        {
            defaultHair.gameObject.SetActive(false);

        }

        if (!playerStats.playerManager.currentPlayerStats.playerGender)
        {
            if (EquipmentSlots.First(it => it.SlotType == InventorySlotType.Chest).ItemID == InventorySlot.noItemId)
            {
                defaultShirt.gameObject.SetActive(true);
            }
            else
            {
                defaultShirt.gameObject.SetActive(false);

            }
        }

    }

    /// <summary>
    /// Removes the item's stats and hides one child named like the item, stopping at the first
    /// model root that has such a child; empty slots are ignored.
    /// </summary>
    public void UnequipItem(InventorySlot incomingSlot)
    {
        if (incomingSlot.ItemID == InventorySlot.noItemId)
        {
            return;
        }
        incomingSlot.ItemInfo.ApplyStats(playerStats, false);
        for (int i = 0; i < equipmentModels.Count; i++)
        {
            Transform model = equipmentModels[i].Find(incomingSlot.ItemName);
            if (model != null)
            {
                model.gameObject.SetActive(false);
                break;
            }

        }




    }

    /// <summary>
    /// Puts a full stack of the item into the equipment slot whose SlotType equals the item's slot
    /// type exactly, and applies its stats; models and default models are not changed here. An
    /// unknown id looks for a Resource slot, which InitEquipmentSlots does not create, so nothing
    /// happens.
    /// </summary>
    public void AddItemToEquipmentByID(int id)
    {
        BaseItemInfo itemInfo = ItemsStorage.Items.FirstOrDefault(item => item.Id == id);
        int index = ActualSlotIndex(itemInfo == null ? InventorySlotType.Resource : itemInfo.InventorySlotType);
        if (itemInfo != null && index != -1)
        {
            EquipmentSlots[index].ItemInfo = itemInfo;
            // ItemInfo was set just above, so the count is MaxInStack.
            EquipmentSlots[index].CurrentCount = EquipmentSlots[index].ItemInfo == null ? 1 : itemInfo.MaxInStack;
            if ((itemInfo.InventorySlotType & StackableSlotType) == 0
                && (itemInfo.InventorySlotType & InventorySlotType.Bag) == 0
                && itemInfo.InventorySlotType != 0)
            {
                Debug.Log(itemInfo.InventorySlotType);
                EquipmentSlots[index].currentDurability = (itemInfo as EquipmentItemInfo).maxDurability;
            }
            EquipmentSlots[index].ItemInfo.ApplyStats(playerStats, true);
        }
        else
        {

        }
    }
    /// <summary>
    /// Index of the first equipment slot whose SlotType equals slotType exactly, so a combined flag
    /// value matches none; returns -1 when there is no match.
    /// </summary>
    public int ActualSlotIndex(InventorySlotType slotType)
    {
        InventorySlot slot = EquipmentSlots.FirstOrDefault(item => item.SlotType == slotType);
        if (slot != null)
        {
            return EquipmentSlots.IndexOf(slot);
        }
        else
        {
            return -1;
        }
    }

    #endregion

    #region Events

    /// <summary>
    /// Applies stats and shows models again for each worn item, as done after loading.
    /// </summary>
    public void EquipmentChanged()
    {
        for (int i = 0; i < EquipmentSlots.Count; i++)
        {
            if (EquipmentSlots[i].ItemID == InventorySlot.noItemId)
            {
                continue;
            }
            EquipItem(EquipmentSlots[i]);
        }

    }


    #endregion


    #endregion





}
