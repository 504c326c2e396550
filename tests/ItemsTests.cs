/*
 * Drives the game's item classes end to end without a scene: each test builds a player, an
 * interface, cells and containers through the helper methods at the bottom, then fires pointer
 * events and button handlers and runs engine frames. Afterwards it checks slot contents, player
 * stats, model parts and text. MakePlayer fills the storage, inventory, playerManager and model
 * fields, and MakeInterface then fills ui, menuState, sprites, diaryStorage, selector and the cell
 * lists from that inventory, so MakePlayer has to run first. MakeCell and the panel helpers read
 * the interface fields, so they come after MakeInterface. The static
 * Inventory.AvailableInventorySize is reset around every test because a worn bag raises it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Items, inventory, loot and drag and drop: the player's bag and equipment, loot boxes, the dead
/// body's loot and the item screens, driven through the game's own classes.
/// </summary>
public class ItemsTests : GameTest
{
    // Ids of data/ItemsStorage.json.
    const int Wood = 1;
    const int Stone = 2;
    const int StoneAxe = 3;
    const int StonePickaxe = 4;
    const int Spear = 6;
    const int Helmet = 7;
    const int SmallBag = 8;
    const int Berries = 9;
    const int DiaryPage = 11;
    /// <summary>
    /// Id of the item a newly created player chest holds in its first slot (see the double tap into
    /// chest test).
    /// </summary>
    const int Rope = 139;

    /// <summary>
    /// Set by MakePlayer from LoadItems; Fill uses it when present and loads a fresh storage
    /// otherwise.
    /// </summary>
    ItemsStorage storage;
    Inventory inventory;
    PlayerManager playerManager;
    Transform model;
    GameObject ui;
    /// <summary>
    /// The leftPanel and rightPanel values the tests set here decide where a double tap on a bag
    /// cell sends the item.
    /// </summary>
    DeffaultMenuState menuState;
    SpriteAtlasContainer sprites;
    DiaryStorage diaryStorage;
    SelectedItemController selector;
    /// <summary>
    /// Cell i is bound to inventory.inventorySlots[i] for all MaxInventorySize slots, so cells over
    /// closed slots exist too and can refuse a drop.
    /// </summary>
    List<BaseInventoryItemView> bagCells;
    /// <summary>
    /// Built in the order of inventory.EquipmentSlots; EquipmentCell finds a cell by the SlotType
    /// of its bound slot.
    /// </summary>
    List<EquipmnetItemView> equipmentCells;

    public ItemsTests()
    {
        // The size is static and a worn bag raises it, from 10 to 15 with SmallBag, so a bag from
        // an earlier test would leak into this one without the reset.
        Inventory.AvailableInventorySize = Inventory.defaultInventorySize;
    }

    public override void Dispose()
    {
        base.Dispose();
        // Reset again after the engine is torn down, so the raised size cannot reach whatever runs
        // next in the process.
        Inventory.AvailableInventorySize = Inventory.defaultInventorySize;
    }

    // The bag and the equipment come back from the saved JSON, items resolved by id.
    [Fact]
    public void LoadsBagAndEquipmentFromSavedJson()
    {
        // A full-length bag in which only the first defaultInventorySize slots are open, as a save
        // holds it.
        InventorySlot[] bag = EmptySlots(Inventory.MaxInventorySize);
        // Fill runs before MakePlayer here, so storage is still null and each Fill call loads its
        // own copy of the definitions.
        Fill(bag[0], Wood, 7);
        Fill(bag[1], Spear, 1, 30);
        // Written to PlayerPrefs under the key that LoadInventoryData reads in MakePlayer; the
        // second Fill's 30 is the spear's saved durability.
        PlayerPrefs.SetString("Inventory", SaveString(bag));
        InventorySlot[] equipment = EmptyEquipment();
        // The helmet is saved in the head slot with durability 40, to check that durability
        // survives the load.
        Fill(equipment.First(s => s.SlotType == InventorySlotType.Head), Helmet, 1, 40);
        Fill(equipment.First(s => s.SlotType == InventorySlotType.Bag), SmallBag, 1);
        PlayerPrefs.SetString("Equipment", SaveString(equipment));

        // The player is created only after both strings are stored, because MakePlayer loads the
        // bag and equipment as soon as the object is active.
        MakePlayer();

        Assert.IsType<ResourceItemInfo>(inventory.inventorySlots[0].ItemInfo);
        Assert.Equal(7, inventory.inventorySlots[0].CurrentCount);
        // The saved JSON carries only the id, so getting WeaponItemInfo back shows the slot was
        // resolved through the storage to the right subclass.
        Assert.IsType<WeaponItemInfo>(inventory.inventorySlots[1].ItemInfo);
        Assert.Equal(30f, inventory.inventorySlots[1].currentDurability);
        InventorySlot head = EquipmentSlot(InventorySlotType.Head);
        Assert.Equal("leather_helmet", Assert.IsType<ArmorItemInfo>(head.ItemInfo).Name);
        Assert.Equal(40f, head.currentDurability);
        // The worn helmet and bag are applied: armour, its model, and 5 more open bag slots.
        Assert.Equal(5, playerManager.currentPlayerStats.playerCurrentArmor);
        Assert.True(model.Find("leather_helmet").gameObject.activeSelf);
        Assert.False(model.Find("Hair").gameObject.activeSelf);
        // 15 open slots: the default 10 plus the bag's 5.
        Assert.Equal(15, inventory.inventorySlots.Count(s => s.available));
        // Both loads ran LoadData again; the definitions are the same twelve.
        Assert.Equal(12, storage.Items.Count);
        Assert.EndsWith("}-1", inventory.inventorySlots[2].ToJson());

        // The player made again in the next scene: the bag adds its 5 slots to the default size once.
        MakePlayer();
        // The second MakePlayer reads the same saved equipment. The size stays 15, not 20, because
        // the bag's 5 are added to the default size and not to the already raised value.
        Assert.Equal(15, Inventory.AvailableInventorySize);
        // Slot 14 is the last of the 15 open slots (indices 0 to 14).
        Assert.True(inventory.inventorySlots[14].available);
    }

    // Drag and drop moves a stack to an empty cell and stacks onto the same item.
    [Fact]
    public void DragAndDropMovesAndStacks()
    {
        MakePlayer();
        MakeInterface();
        // Two wood stacks, 15 and 10, one stone stack and a worn spear (durability 4); the drags
        // below move each of them once.
        Fill(inventory.inventorySlots[0], Wood, 15);
        Fill(inventory.inventorySlots[1], Wood, 10);
        Fill(inventory.inventorySlots[2], Stone, 4);
        Fill(inventory.inventorySlots[3], Spear, 1, 4);

        // Stone onto an empty cell: the whole stack of 4 moves and slot 2 becomes empty.
        Drag(bagCells[2], bagCells[5]);
        // Wood 15 onto wood 10: the target fills to the stack limit of 20, so 15 + 10 = 25 leaves
        // 5 in the source cell.
        Drag(bagCells[0], bagCells[1]);
        // The spear moves onto empty cell 6 and carries its wear bar with it.
        Drag(bagCells[3], bagCells[6]);

        // The emptied cells show neither the old count nor the wear bar.
        Assert.False(bagCells[2].countText.gameObject.activeSelf);
        Assert.False(bagCells[3].slider.gameObject.activeSelf);
        Assert.True(bagCells[6].slider.gameObject.activeSelf);

        Assert.True(inventory.inventorySlots[2].IsEmpty);
        Assert.Equal(Stone, inventory.inventorySlots[5].ItemID);
        Assert.Equal(4, inventory.inventorySlots[5].CurrentCount);
        Assert.Equal(20, inventory.inventorySlots[1].CurrentCount);
        Assert.Equal(5, inventory.inventorySlots[0].CurrentCount);
        Assert.Equal("20", bagCells[1].countText.text);
        Assert.Equal("5", bagCells[0].countText.text);

        // A chest cell in a scroll list scrolls the list, however long the finger rests on it.
        GameObject list = Panel("List");
        list.AddComponent<ScrollRect>();
        // A loose stone stack in a chest-type cell, not bound to the bag.
        DraggableObject chestIcon = MakeCell<BaseInventoryItemView>(list.transform, Loose(Stone, 3), ItemCellType.Chest).draggableObject;
        PointerEventData pointer = new PointerEventData(null) { pointerDrag = chestIcon.gameObject, position = new Vector2(700, 90) };
        chestIcon.OnPointerDown(pointer);
        chestIcon.OnBeginDrag(pointer);
        // Six frames of holding the pointer before the drag moves, long enough that a hold-to-drag
        // would start if the cell allowed it.
        Engine.RunFrames(6);
        chestIcon.OnDrag(pointer);
        // The icon has not left its cell: the drag went to the list instead.
        Assert.Equal(Vector3.zero, chestIcon.transform.localPosition);
        // End drag and pointer up close the gesture so no drag state is left on the icon.
        chestIcon.OnEndDrag(pointer);
        chestIcon.OnPointerUp(pointer);
    }

    // Dropping a helmet on the head cell equips it: armour and model change.
    [Fact]
    public void DropOnEquipmentCellEquipsTheItem()
    {
        MakePlayer();
        MakeInterface();
        // Helmet in the bag with durability 80, not yet worn.
        Fill(inventory.inventorySlots[0], Helmet, 1, 80);

        // A drop onto the head cell goes through the same Drag helper as a bag-to-bag move.
        Drag(bagCells[0], EquipmentCell(InventorySlotType.Head));

        Assert.True(inventory.inventorySlots[0].IsEmpty);
        Assert.Equal(Helmet, EquipmentSlot(InventorySlotType.Head).ItemID);
        // 5 is the helmet's armour value; the tooltip test shows the same 5 under "Armor:".
        Assert.Equal(5, playerManager.currentPlayerStats.playerCurrentArmor);
        Assert.True(model.Find("leather_helmet").gameObject.activeSelf);
        Assert.False(model.Find("Hair").gameObject.activeSelf);
    }

    // Loot dragged into an empty bag cell counts for the collect quest of that item.
    [Fact]
    public void LootDraggedIntoEmptyBagCellCountsForCollectQuest()
    {
        MakePlayer();
        MakeInterface();
        // Quest for 100 wood, so the 6 collected below counts as progress and does not finish it.
        QuestController quest = GiveCollectQuest(Wood, 100);
        // The bag is the open left panel, as when a box is being looted.
        menuState.leftPanel = ItemCellType.Bag;
        // A visible crate with exactly 6 wood (min and max both 6). Its loot stays in drop.loot
        // until it is dragged, unlike a hidden bush, whose loot goes straight into the bag.
        DropContainer drop = MakeDropContainer("crate", true, new LootNamespace.Item { itemID = Wood, minValue = 6, maxValue = 6 });
        // Makes the crate the current source of loot for the inventory; the loot cell below is
        // bound to its first loot slot.
        inventory.AddItems(drop);
        BaseInventoryItemView lootCell = MakeCell<BaseInventoryItemView>(ui.transform, drop.loot[0], ItemCellType.Loot);

        // Loot onto an empty bag cell; the quest counts the 6 that arrive.
        Drag(lootCell, bagCells[3]);

        Assert.Equal(Wood, inventory.inventorySlots[3].ItemID);
        Assert.Equal(6, inventory.inventorySlots[3].CurrentCount);
        Assert.True(drop.loot[0].IsEmpty);
        Assert.Equal(6, quest.progress);

        // A box restored from its save, as ControlledChest does, still names itself as the source.
        DropContainer saved = MakeDropContainer("chest_7", true);
        // Marked generated and filled from an AllSlotData as a save holds it: one slot of 2 stone.
        saved.isGenerated = true;
        saved.InitSlots(new AllSlotData { slotsData = new[] { new SlotData(JsonUtility.ToJson(Loose(Stone, 2)), Stone) } });
        // Same path as the crate above; the drag then has to name this box as its source in the
        // log.
        inventory.AddItems(saved);
        Drag(MakeCell<BaseInventoryItemView>(ui.transform, saved.loot[0], ItemCellType.Loot), bagCells[4]);
        Assert.Equal(Stone, inventory.inventorySlots[4].ItemID);
        // The log from the drag names the source object, here the restored box.
        Assert.Contains(logs, l => l.Contains("Object name: chest_7"));
    }

    // ComplexAdd fills the partial stack, then empty cells; what doesn't fit stays, with the
    // 'no space' notification.
    [Fact]
    public void ComplexAddFillsStacksThenEmptySlotsAndKeepsTheRest()
    {
        MakePlayer();
        // Key and English name pairs for the notices: the wood name and the collected phrase make
        // "25 x Wood collected", and the last pair is the no-space text.
        Transform notices = MakeNotifications("wood", "Wood", " collected", "collected", "No enough space in Inventory!", "No space in the bag");
        // Slot 0 holds a partial wood stack (15 of 20), slot 1 stays empty, and every other open
        // slot holds a full stone stack.
        Fill(inventory.inventorySlots[0], Wood, 15);
        for (int i = 2; i < Inventory.defaultInventorySize; i++)
            Fill(inventory.inventorySlots[i], Stone, 20);
        // A loose stack of 40 wood, so what does not fit is left in it.
        InventorySlot incoming = Loose(Wood, 40);

        // Trace: 5 wood tops slot 0 to 20, 20 go into empty slot 1, and 40 - 25 = 15 stay in
        // incoming; the notices report 25 and no space.
        inventory.ComplexAdd(incoming, new EventItemInfo());

        Assert.Equal(20, inventory.inventorySlots[0].CurrentCount);
        Assert.Equal(Wood, inventory.inventorySlots[1].ItemID);
        Assert.Equal(20, inventory.inventorySlots[1].CurrentCount);
        Assert.Equal(15, incoming.CurrentCount);
        Assert.Equal(new[] { "25 x Wood collected", "No space in the bag" }, Notices(notices));
    }

    // Without notifications a full bag raises OnNoSpace, which opens the 'no space' pop-up.
    [Fact]
    public void FullBagWithoutNotificationsOpensNoSpacePopUp()
    {
        MakePlayer();
        MakeInterface();
        // The pop-up is made before the add so it exists when OnNoSpace is raised.
        PopUpController popUp = MakePopUp();
        // Every open slot holds a full stone stack, so not one wood fits.
        for (int i = 0; i < Inventory.defaultInventorySize; i++)
            Fill(inventory.inventorySlots[i], Stone, 20);

        // With ShowNotification off, the no-space case goes to the pop-up instead of the notice
        // area.
        inventory.ComplexAdd(Loose(Wood, 3), new EventItemInfo(), ShowNotification: false);

        Assert.True(popUp.popUp.gameObject.activeSelf);
        Assert.Equal("No space in the bag", popUp.popUpSubject.text);
        // Nothing is added in part: no slot holds wood.
        Assert.DoesNotContain(inventory.inventorySlots, s => s.ItemID == Wood);
    }

    // A hidden container's loot goes straight into the bag.
    [Fact]
    public void PicksUpLootFromDropContainer()
    {
        MakePlayer();
        // Not visible, so AddItems puts the loot into the bag at once. The spear's roll of 100
        // sets its durability, not its count.
        DropContainer drop = MakeDropContainer("bush", false,
            new LootNamespace.Item { itemID = Wood, minValue = 3, maxValue = 3 },
            new LootNamespace.Item { itemID = Spear, minValue = 100, maxValue = 100 });

        inventory.AddItems(drop);

        // Summed over all slots, because the wood may land in any open cell.
        Assert.Equal(3, inventory.inventorySlots.Where(s => s.ItemID == Wood).Sum(s => s.CurrentCount));
        InventorySlot spear = inventory.inventorySlots.Single(s => s.ItemID == Spear);
        // A roll of 100% gives exactly the spear's maximum durability.
        Assert.Equal(50f, spear.currentDurability);
        // The container is empty after the pick-up.
        Assert.True(drop.LootIsEmpty());
    }

    // Take all from an open box moves its loot into the bag and closes the emptied box.
    [Fact]
    public void TakeAllFromOpenBox()
    {
        MakePlayer();
        MakeInterface();
        // The inventory's displayable box; adding a visible crate ties it to this box, and the
        // chest panel shows the box's loot.
        BoxSO box = inventory.displayableBox;
        DropContainer drop = MakeDropContainer("crate", true,
            new LootNamespace.Item { itemID = Stone, minValue = 8, maxValue = 8 },
            new LootNamespace.Item { itemID = Berries, minValue = 2, maxValue = 2 });
        inventory.AddItems(drop);
        // Counts clicks on the panel's close button, which Take all is expected to press once.
        int closed = 0;
        ChestDisplayer chest = MakeChestDisplayer(box, () => closed++);
        // A frame lets the chest panel see the new loot and turn on Take all.
        Engine.RunFrame();
        Assert.True(chest.TakeAllButton.interactable);

        chest.OnTakeAllButtonClick();

        Assert.Equal(8, inventory.inventorySlots.Where(s => s.ItemID == Stone).Sum(s => s.CurrentCount));
        Assert.Equal(2, inventory.inventorySlots.Where(s => s.ItemID == Berries).Sum(s => s.CurrentCount));
        // With the box empty, Take all turns off, the panel closes once and the crate's object is
        // deactivated.
        Assert.False(chest.TakeAllButton.interactable);
        Assert.Equal(1, closed);
        Assert.False(drop.gameObject.activeSelf);
    }

    // Panels enabled before their inventory or box is there (as at scene start) take them when
    // they come.
    [Fact]
    public void PanelsEnabledBeforeTheirInventoryOrBoxTakeThemWhenTheyCome()
    {
        MakePlayer();
        MakeInterface();
        // The box panel is opened before any crate exists; with an empty localization dictionary
        // the header shows its fallback text.
        ChestDisplayer chest = MakeChestDisplayer(inventory.displayableBox, () => { });
        Assert.Equal("not localized", chest.headerText.text);
        // The crate comes after the panel is already enabled; the next frame has to pick it up.
        inventory.AddItems(MakeDropContainer("crate", true, new LootNamespace.Item { itemID = Stone, minValue = 8, maxValue = 8 }));
        Engine.RunFrame();
        Assert.True(chest.TakeAllButton.interactable);

        GameObject panel = Panel("Equipment2");
        // Disabled while wired, then enabled while its InventorySO still has no inventory, as at
        // scene start.
        panel.SetActive(false);
        EquipmentDisplayer equipment = panel.AddComponent<EquipmentDisplayer>();
        equipment.inventorySO = ScriptableObject.CreateInstance<InventorySO>();
        equipment.Selector = selector;
        equipment.itemsView = new List<EquipmnetItemView> { MakeCell<EquipmnetItemView>(panel.transform, new InventorySlot(), ItemCellType.Equipmant) };
        panel.SetActive(true);
        // The inventory arrives only now; after a frame the cell has to be bound to the first
        // equipment slot.
        equipment.inventorySO.inventory = inventory;
        Engine.RunFrame();
        Assert.Same(inventory.EquipmentSlots[0], equipment.itemsView[0].itemSlot);
        // Nothing in the delayed wiring logged an exception.
        Assert.DoesNotContain(logs, l => l.StartsWith("Exception"));
    }

    // A double tap on a bag cell moves the item into the open chest.
    [Fact]
    public void DoubleTapMovesItemIntoOpenChest()
    {
        MakePlayer();
        MakeInterface();
        // A new player chest, whose first slot already holds one rope.
        PlayerChest chest = MakePlayerChest();
        // Chest list 0, slot 1 holds 18 wood; the bag's 7 wood in slot 4 go to the chest.
        Fill(chest.playerChestLists[0][1], Wood, 18);
        Fill(inventory.inventorySlots[4], Wood, 7);
        // Bag on the left and chest on the right pick the chest as the double tap's target.
        menuState.leftPanel = ItemCellType.Bag;
        menuState.rightPanel = ItemCellType.Chest;

        // Trace: 2 wood top chest slot 1 to 20, and the other 5 go into the first empty chest
        // slot, slot 2; bag slot 4 is empty.
        DoubleTap(bagCells[4]);

        Assert.True(inventory.inventorySlots[4].IsEmpty);
        // A new chest keeps its first item, one of it, in the first slot.
        Assert.Equal((Rope, 1), (chest.playerChestLists[0][0].ItemID, chest.playerChestLists[0][0].CurrentCount));
        Assert.Equal(20, chest.playerChestLists[0][1].CurrentCount);
        Assert.Equal(Wood, chest.playerChestLists[0][2].ItemID);
        Assert.Equal(5, chest.playerChestLists[0][2].CurrentCount);
    }

    // With the equipment panel open, a double tap on a bag cell equips the item.
    [Fact]
    public void DoubleTapOnBagCellWithEquipmentOpenEquips()
    {
        MakePlayer();
        MakeInterface();
        // Spear with durability 50 in bag slot 2, with the equipment panel open on the right.
        Fill(inventory.inventorySlots[2], Spear, 1, 50);
        menuState.leftPanel = ItemCellType.Bag;
        menuState.rightPanel = ItemCellType.Equipmant;
        // A tap, then the bag is closed and opened again within the double-tap time.
        bagCells[2].draggableObject.OnPointerClick(new PointerEventData(null));
        bagCells[2].transform.parent.gameObject.SetActive(false);
        bagCells[2].transform.parent.gameObject.SetActive(true);
        // 30 frames pass after the tap and the panel toggle; the spear must still not be equipped.
        Engine.RunFrames(30);
        Assert.True(EquipmentSlot(InventorySlotType.Weapon).IsEmpty);

        // A real double tap afterwards does equip it.
        DoubleTap(bagCells[2]);

        Assert.Equal(Spear, EquipmentSlot(InventorySlotType.Weapon).ItemID);
        // Equipping the spear also sets the attack animation in the player's stats.
        Assert.Equal(AttackAnimation.Spear, playerManager.currentPlayerStatsSO.attackAnimation);
    }

    // A double tap on a bag cell moves the item into the open ship chest, the repair panel
    // (up to the part's needed count) or the restorable object on the right.
    [Fact]
    public void DoubleTapMovesItemIntoShipChestRepairPanelAndRestorableObject()
    {
        MakePlayer();
        MakeInterface();
        // Three right-hand targets exist at once; rightPanel decides which one each double tap
        // uses.
        ShipChestDisplay shipChest = MakeShipChestWindow();
        ShipCellManager ghost = MakeRepairPanel();
        RestorableObject bridge = MakeRestorableObject("island_bridge");
        // Wood 7 goes to the ship chest, wood 6 to the repair panel and stone 3 to the bridge.
        Fill(inventory.inventorySlots[0], Wood, 7);
        Fill(inventory.inventorySlots[1], Wood, 6);
        Fill(inventory.inventorySlots[2], Stone, 3);
        menuState.leftPanel = ItemCellType.Bag;

        // Each rightPanel value is set just before its double tap, because the tap reads it when
        // it is handled.
        menuState.rightPanel = ItemCellType.ShipChest;
        DoubleTap(bagCells[0]);
        menuState.rightPanel = ItemCellType.Repair;
        DoubleTap(bagCells[1]);
        menuState.rightPanel = ItemCellType.Ship;
        DoubleTap(bagCells[2]);

        Assert.True(inventory.inventorySlots[0].IsEmpty);
        // The ship chest is the current chest of playerChestsStorageSO, and its first slot got all
        // 7 wood.
        Assert.Equal(Wood, inventory.playerChestsStorageSO.currentChest.inventorySlots[0].ItemID);
        Assert.Equal("7", shipChest.displayers[0].countText.text);
        // The window's first cell and its Take all button follow the chest.
        Assert.True(shipChest.takeAllButton.interactable);
        // Workbench needs 4 wood: 2 stay in the bag, the cell's repair record keeps the 4.
        RepairPartDisplay woodPart = inventory.playerShipStuffSO.repairItemDisplay.partsCellsParent.GetComponentInChildren<RepairPartDisplay>();
        // Trace: 6 wood offered, 4 needed, so 6 - 4 = 2 stay in bag slot 1.
        Assert.Equal(2, inventory.inventorySlots[1].CurrentCount);
        // The part cell and its maxCount text show 4 of 4, and the ghost cell's repair record now
        // holds the same 4.
        Assert.Equal(4, woodPart.itemSlot.CurrentCount);
        Assert.Equal("/4", woodPart.maxCountText.text);
        Assert.Equal(4, ghost.repairItem.repairParts.Single(p => p.id == Wood).count);
        // Build stays off with only the wood part supplied.
        Assert.False(inventory.playerShipStuffSO.repairItemDisplay.buildButton.interactable);
        // The bridge needs 3 stone, which is all there was; its progress is saved.
        Assert.True(inventory.inventorySlots[2].IsEmpty);
        Assert.Equal(3, bridge.BottomItems.Single(s => s.ItemID == Stone).CurrentCount);
        // The bridge's progress as saved under its key; the stone is in the second saved slot.
        RestorableSlotsData saved = JsonUtility.FromJson<RestorableSlotsData>(bridge.restorableObjects.GetObjectData("island_bridge"));
        Assert.Equal(3, JsonUtility.FromJson<InventorySlot>(saved.slotsData[1].slotInfo).CurrentCount);
        // Not done with these 3 stone alone.
        Assert.False(bridge.CheckIsDone());
    }

    // The Equip button puts a bag on and opens its slots.
    [Fact]
    public void EquipButtonPutsOnBagAndOpensSlots()
    {
        MakePlayer();
        MakeInterface();
        // A small bag in bag slot 3, selected by a click before the Equip button is used.
        Fill(inventory.inventorySlots[3], SmallBag, 1);

        // Click selects the cell, which turns on the selector buttons that fit the item.
        bagCells[3].Click();
        Assert.True(selector.EquipButton.interactable);
        selector.EquipSelectedItem();

        Assert.Equal(SmallBag, EquipmentSlot(InventorySlotType.Bag).ItemID);
        Assert.True(inventory.inventorySlots[3].IsEmpty);
        // 15 open slots after equipping, in the slots and in the static size alike.
        Assert.Equal(15, inventory.inventorySlots.Count(s => s.available));
        Assert.Equal(15, Inventory.AvailableInventorySize);
    }

    // Delete asks the pop-up first; confirming clears the cell.
    [Fact]
    public void DeleteButtonClearsCellAfterConfirm()
    {
        MakePlayer();
        MakeInterface();
        // The pop-up is created before Delete so the confirmation can open.
        PopUpController popUp = MakePopUp();
        Fill(inventory.inventorySlots[1], Stone, 9);

        // Select the 9 stone in slot 1.
        bagCells[1].Click();
        selector.DeleteSelectedItem();
        Assert.True(popUp.popUp.gameObject.activeSelf);
        Assert.Equal("Delete the item?", popUp.popUpSubject.text);
        // Until confirmed, the stone stays in its slot.
        Assert.Equal(Stone, inventory.inventorySlots[1].ItemID);
        // Confirming clears the slot, hides the pop-up and turns off Delete, since nothing is
        // selected any more.
        popUp.ConfirmButton();

        Assert.True(inventory.inventorySlots[1].IsEmpty);
        Assert.False(popUp.popUp.gameObject.activeSelf);
        Assert.False(selector.DeleteButton.interactable);
    }

    // Use eats one food (satiety, thirst and hp rise) and reads a story item.
    [Fact]
    public void UseButtonEatsFoodAndReadsStoryItem()
    {
        MakePlayer();
        MakeInterface();
        int questPanelShown = 0;
        // A fresh event to count how often using the story item raises it.
        selector.showQuestPanel = ScriptableObject.CreateInstance<GameEvent>();
        Listen(selector.showQuestPanel, () => questPanelShown++);
        // Satiety, thirst and hp start at 50, so the rise from one berry can be read off.
        playerManager.currentPlayerStats.playerCurrentSatiety = 50;
        playerManager.currentPlayerStats.playerCurrentThirst = 50;
        playerManager.currentPlayerStats.playerCurrentHP = 50;
        // Three berries and one diary page, used one after another through the selector.
        Fill(inventory.inventorySlots[0], Berries, 3);
        Fill(inventory.inventorySlots[1], DiaryPage, 1);

        bagCells[0].Click();
        Assert.True(selector.UseButton.interactable);
        selector.UseSelectedItem();
        bagCells[1].Click();
        selector.UseSelectedItem();

        // One berry: satiety 50 + 10 = 60 (the berries' satiety in the storage test), thirst 55,
        // hp 52.
        Assert.Equal(60, playerManager.currentPlayerStats.playerCurrentSatiety);
        Assert.Equal(55, playerManager.currentPlayerStats.playerCurrentThirst);
        Assert.Equal(52, playerManager.currentPlayerStats.playerCurrentHP);
        // One of the three berries is eaten; the diary page is used up and shows the quest panel
        // once.
        Assert.Equal(2, inventory.inventorySlots[0].CurrentCount);
        Assert.True(inventory.inventorySlots[1].IsEmpty);
        Assert.Equal(1, questPanelShown);
    }

    // Divide moves half of a stack into the first empty cell.
    [Fact]
    public void DivideSplitsStackIntoFirstEmptyCell()
    {
        MakePlayer();
        MakeInterface();
        // A full stone stack in slot 0 keeps slot 0 from being the first empty cell, so the split
        // lands in slot 2.
        Fill(inventory.inventorySlots[0], Stone, 20);
        Fill(inventory.inventorySlots[1], Wood, 7);

        bagCells[1].Click();
        Assert.True(selector.divideButton.interactable);
        // Trace: 7 wood split, 4 stay in slot 1 and 3 move to slot 2, so the kept half takes the
        // odd one.
        selector.Dvivide();

        Assert.Equal(4, inventory.inventorySlots[1].CurrentCount);
        Assert.Equal(Wood, inventory.inventorySlots[2].ItemID);
        Assert.Equal(3, inventory.inventorySlots[2].CurrentCount);
        Assert.Equal("4", bagCells[1].countText.text);
    }

    // Collecting swaps the right tool from the bag into the hand and back.
    [Fact]
    public void CollectingPicksTheRightToolFromTheBag()
    {
        MakePlayer();
        // Axe and pickaxe in the bag at full durability; the hand is empty.
        Fill(inventory.inventorySlots[0], StoneAxe, 1, 100);
        Fill(inventory.inventorySlots[1], StonePickaxe, 1, 100);
        InventorySlot weapon = EquipmentSlot(InventorySlotType.Weapon);

        // Neither tool is a hoe, so hoe resources can't be collected.
        Assert.False(inventory.CanCollectResource(InstrumentType.StoneHoe | InstrumentType.IronHoe));
        Assert.True(inventory.CanCollectResource(InstrumentType.StonePickaxe | InstrumentType.IronPickaxe));
        // The pickaxe moves from bag slot 1 into the weapon slot for the collect.
        inventory.OnBeginCollect(InstrumentType.StonePickaxe | InstrumentType.IronPickaxe);
        Assert.Equal(StonePickaxe, weapon.ItemID);
        Assert.True(inventory.inventorySlots[1].IsEmpty);
        // Ending the collect returns the pickaxe to the slot it came from and leaves the hand
        // empty; the axe is never moved.
        inventory.OnEndCollect();

        Assert.True(weapon.IsEmpty);
        Assert.Equal(StonePickaxe, inventory.inventorySlots[1].ItemID);
        Assert.Equal(StoneAxe, inventory.inventorySlots[0].ItemID);
    }

    // Attacks wear the weapon and hits wear the armour; at 0 they break with their notice.
    [Fact]
    public void DurabilityWearsAndItemsBreakAtZero()
    {
        MakePlayer();
        Transform notices = MakeNotifications("Your weapon is broken - ", "Weapon broken:", "spear", "Spear", "Your equipement is broken - ", "Broken:", "leather_helmet", "Leather helmet");
        // Spear durability 4 and helmet durability 6, then MergeSlots moves each into its
        // equipment slot.
        Fill(inventory.inventorySlots[0], Spear, 1, 4);
        Fill(inventory.inventorySlots[1], Helmet, 1, 6);
        inventory.inventorySlots[0].MergeSlots(EquipmentSlot(InventorySlotType.Weapon));
        inventory.inventorySlots[1].MergeSlots(EquipmentSlot(InventorySlotType.Head));
        // Attack power with the spear worn, kept to compare after it breaks.
        int attackWithSpear = playerManager.currentPlayerStats.playerCurrentAttackPower;

        // Trace: an attack takes the spear from 4 to 2 and a hit takes the helmet from 6 to 2; the
        // second attack and hit push both to zero or below and break them.
        inventory.OnAttack();
        inventory.OnTakeDamage();
        Assert.Equal(2f, EquipmentSlot(InventorySlotType.Weapon).currentDurability);
        Assert.Equal(2f, EquipmentSlot(InventorySlotType.Head).currentDurability);
        inventory.OnAttack();
        inventory.OnTakeDamage();

        Assert.True(EquipmentSlot(InventorySlotType.Weapon).IsEmpty);
        Assert.True(EquipmentSlot(InventorySlotType.Head).IsEmpty);
        // Breaking removes the spear's 10 attack, the helmet's armour, and its model, showing the
        // hair again.
        Assert.Equal(attackWithSpear - 10, playerManager.currentPlayerStats.playerCurrentAttackPower);
        Assert.Equal(0, playerManager.currentPlayerStats.playerCurrentArmor);
        Assert.True(model.Find("Hair").gameObject.activeSelf);
        // One notice per broken item, built from the localized pairs above.
        Assert.Equal(new[] { "Weapon broken: Spear", "Broken: Leather helmet" }, Notices(notices));
    }

    // Death drops everything into the body loot, which is saved with the place of death and
    // taken back with Take all.
    [Fact]
    public void DeathDropsEverythingIntoBodyLootAndTakeAllGetsItBack()
    {
        MakePlayer();
        // The place of death, which the saved body loot must carry.
        inventory.transform.position = new Vector3(4, 0, -2);
        // Wood and a spear in the bag, a worn helmet (durability 70) and berries in the food slot,
        // so both bag and equipment feed the body loot.
        Fill(inventory.inventorySlots[0], Wood, 12);
        Fill(inventory.inventorySlots[6], Spear, 1, 20);
        Fill(inventory.inventorySlots[1], Helmet, 1, 70);
        inventory.inventorySlots[1].MergeSlots(EquipmentSlot(InventorySlotType.Head));
        Fill(inventory.inventorySlots[2], Berries, 2);
        inventory.inventorySlots[2].MergeSlots(EquipmentSlot(InventorySlotType.Food));

        // Death empties every bag and equipment slot.
        inventory.OnDie("Wolf");

        Assert.All(inventory.inventorySlots, s => Assert.True(s.IsEmpty));
        Assert.All(inventory.EquipmentSlots, s => Assert.True(s.IsEmpty));
        // The helmet went with its armour and model; berries picked up later go into the bag.
        Assert.Equal(0, playerManager.currentPlayerStats.playerCurrentArmor);
        Assert.False(model.Find("leather_helmet").gameObject.activeSelf);
        Assert.True(model.Find("Hair").gameObject.activeSelf);
        // The equipment save string no longer names the helmet.
        Assert.DoesNotContain("leather_helmet", inventory.GetEquipmentString());
        inventory.AddItems(MakeDropContainer("bush", false, new LootNamespace.Item { itemID = Berries, minValue = 3, maxValue = 3 }));
        Assert.Equal(3, inventory.inventorySlots.Where(s => s.ItemID == Berries).Sum(s => s.CurrentCount));
        // The body loot saved under a player id, then read back into a new PlayerLoot as a later
        // session would.
        string saved = inventory.playerLoot.GetDataToSave("player-1");
        PlayerLoot body = ScriptableObject.CreateInstance<PlayerLoot>();
        body.itemsStorage = storage;
        body.inventory = inventory;
        body.saveString = saved;
        body.InitSO();
        Assert.Equal(new Vector3(4, 0, -2), body.position);
        // Island1 is the scene MakePlayer gives the scenes manager.
        Assert.Equal("Island1", body.sceneName);
        // Four stacks: wood, spear, helmet and berries.
        Assert.Equal(4, body.items.Count(s => !s.IsEmpty));
        inventory.playerLoot = body;
        // The interface is made again so its cells and displayers see the restored body.
        MakeInterface();
        int closed = 0;
        PlayerLootDisplayer bodyLoot = MakePlayerLootDisplayer(() => closed++);

        bodyLoot.TakeAll();

        // All 12 wood come back; the spear's 20 and helmet's 70 durability survive the save and
        // the Take all.
        Assert.Equal(12, inventory.inventorySlots.Where(s => s.ItemID == Wood).Sum(s => s.CurrentCount));
        Assert.Equal(20f, inventory.inventorySlots.Single(s => s.ItemID == Spear).currentDurability);
        Assert.Equal(70f, inventory.inventorySlots.Single(s => s.ItemID == Helmet).currentDurability);
        // The body is empty and Take all closed its panel once.
        Assert.False(body.HaveItems());
        Assert.Equal(1, closed);
    }

    // The body loot saved at death is spawned where the player died when the game starts
    // again in that scene; Take all from the spawned player's loot gets it back.
    [Fact]
    public void BodyLootIsSpawnedWhereThePlayerDiedOnTheNextStartAndTakenBack()
    {
        MakePlayer();
        // The death happens in Home, so the next start has to load Home and spawn the body there.
        inventory.scenesManager.currentScene = "Home";
        inventory.transform.position = new Vector3(3, 0, 5);
        Fill(inventory.inventorySlots[0], Wood, 12);
        Fill(inventory.inventorySlots[4], Spear, 1, 20);
        inventory.OnDie("Wolf");
        // The device id is the local id the server knows this player by.
        string id = SystemInfo.deviceUniqueIdentifier;
        using TestServer server = new TestServer();
        // What GameUploader.UploadDeadPlayerLoot posts; the player is known and not at sea.
        server.Post("player-body", inventory.playerLoot.GetDataToSave(id));
        server.Post("player", "{\"localID\":\"" + id + "\",\"playerName\":\"Ann\"}");
        // Clears the running engine so the start scene builds from nothing but the server data.
        Engine.Reset();

        StartScene.Build(server.Url);
        Engine.RunFrame();
        GameManager gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        StartingNotifications notices = gameManager.startingNotifications;
        // The start shows its notifications first; each confirm closes one until the panel is
        // gone.
        Assert.True(Engine.RunUntil(() => notices.startingNotificationsPanel.gameObject.activeInHierarchy));
        while (notices.startingNotificationsPanel.gameObject.activeInHierarchy)
            notices.ConfirmButton();
        // Waits up to 3000 for the game manager to report the player loaded.
        Assert.True(Engine.RunUntil(() => gameManager.playerLoaded, 3000));

        Assert.Equal("Home", StartScene.Scenes.currentScene);
        // The body prefab's clone stands at the place of death.
        Assert.Equal(new Vector3(3, 0, 5), GameObject.Find("PlayerLoot(Clone)").transform.position);
        // The fields point at objects cleared by the reset, so they are taken from the new player.
        inventory = GameObject.FindGameObjectWithTag("Player").GetComponent<Inventory>();
        storage = inventory.ItemsStorage;
        Assert.All(inventory.inventorySlots, s => Assert.True(s.IsEmpty));
        // A new interface on the new inventory; MakePlayerLootDisplayer binds one cell per body
        // loot item.
        MakeInterface();
        int closed = 0;
        MakePlayerLootDisplayer(() => closed++).TakeAll();

        Assert.Equal(12, inventory.inventorySlots.Where(s => s.ItemID == Wood).Sum(s => s.CurrentCount));
        Assert.Equal(20f, inventory.inventorySlots.Single(s => s.ItemID == Spear).currentDurability);
        Assert.False(inventory.playerLoot.HaveItems());
        Assert.Equal(1, closed);
        // The emptied body is gone.
        Engine.RunFrame();
        Assert.Null(GameObject.Find("PlayerLoot(Clone)"));
    }

    // A long press shows the tooltip with the localized name, description and stats.
    [Fact]
    public void TooltipShowsLocalizedNameDescriptionAndStats()
    {
        MakePlayer();
        MakeInterface();
        // Tooltip with English names for the helmet and the armour stat.
        ShowDescriptionOfItem description = MakeTooltip();
        Fill(inventory.inventorySlots[0], Helmet, 1, 80);

        // A pressed long click opens the tooltip and selects the cell.
        bagCells[0].LongClick(true);

        Assert.Equal("Leather helmet", description.nameText.text);
        // MakeLocalization makes each description the name plus a full stop.
        Assert.Equal("Leather helmet.", description.descriptionText.text);
        Text[] stats = description.statsContainer.GetComponentsInChildren<Text>(true);
        // The first stat row holds the localized stat name with a colon, the second row its value.
        Assert.Equal("Armor:", stats[0].text);
        Assert.Equal("5", stats[1].text);
        Assert.Equal(1f, description.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(bagCells[0], selector.selectedItem);

        // On the right half of the screen, shop, cloud and technology tooltips flip as an item's does.
        Vector3 right = new Vector3(1500, 300, 0);
        bagCells[0].transform.position = right;
        bagCells[0].LongClick(true);
        Vector3 flipped = description.transform.position;
        Assert.True(flipped.x < right.x);
        // An inactive object, so the shop and cloud displays can be wired before any of their
        // set-up runs.
        GameObject cell = new GameObject("Offer");
        cell.SetActive(false);
        cell.transform.position = right;
        ShopItemDisplay shop = cell.AddComponent<ShopItemDisplay>();
        shop.shopItem = new ShopItem("leather_helmet", false, 1);
        CloudItemDisplay cloud = cell.AddComponent<CloudItemDisplay>();
        cloud.cloudItem = new CloudItem { imageName = "leather_helmet" };
        // The technologies tree lets the tooltip describe technology 1.
        description.technologies = Asset<TechnologiesTree>("TechnologiesTree.json");
        foreach (Action show in new Action[] { () => shop.OnPointerDown(null), () => cloud.OnPointerDown(null), () => description.ShowTechnologyDescription(1, right) })
        {
            // Reset before each show, so a right answer can't be left over from the previous one.
            description.transform.position = Vector3.zero;
            show();
            Assert.Equal(flipped, description.transform.position);
        }
    }

    // The top tabs switch on every click once the panel was opened again, and the currency
    // bar follows the panel.
    [Fact]
    public void TopTabsAndCurrencyBarSwitchWithThePanels()
    {
        GameObject bar = new GameObject("TopButtons");
        // Disabled while the three tabs and their labels are wired, then enabled with tab 0 as
        // current.
        bar.SetActive(false);
        SelectedButtonController tabs = bar.AddComponent<SelectedButtonController>();
        tabs.textMeshPro = bar.AddComponent<TMPro.TextMeshProUGUI>();
        SelectedButton[] buttons = new SelectedButton[3];
        for (int i = 0; i < buttons.Length; i++)
        {
            GameObject tab = new GameObject("Tab" + i);
            tab.transform.SetParent(bar.transform);
            buttons[i] = tab.AddComponent<SelectedButton>();
            buttons[i].icon = tab.AddComponent<Image>();
            buttons[i].textMesh = new GameObject("Label").AddComponent<TMPro.TextMeshProUGUI>();
            buttons[i].textMesh.text = "tab " + i;
            buttons[i].controller = tabs;
        }
        tabs.currentButton = buttons[0];
        bar.SetActive(true);
        CurrenciesController currencies = MakeCurrencies();

        // Selecting tab 2 moves the label text; ShowCraft shows the technology currency and hides
        // gold.
        tabs.SelectByIndex(2);
        currencies.ShowCraft();
        Assert.Equal(buttons[2], tabs.currentButton);
        Assert.Equal("tab 2", tabs.textMeshPro.text);
        Assert.False(currencies.goldTransform.gameObject.activeSelf);
        Assert.True(currencies.techTransform.gameObject.activeSelf);
        // Turning the bar off and on stands for the panel being opened again; the next select must
        // still switch.
        bar.SetActive(false);
        bar.SetActive(true);
        tabs.SelectByIndex(1);
        currencies.ShowShop();

        Assert.Equal(buttons[1], tabs.currentButton);
        Assert.Equal("tab 1", tabs.textMeshPro.text);
        Assert.True(currencies.goldTransform.gameObject.activeSelf && currencies.keyTransform.gameObject.activeSelf);
        // In the shop view the bar moves to its shop position.
        Assert.Equal(currencies.shopPosition, currencies.GetComponent<RectTransform>().anchoredPosition);
    }

    // Rules the jobs rest on.

    [Fact]
    public void StorageLoadsEachEntryAsItsOwnSubclassAndSkipsInvalidEntries()
    {
        ItemsStorage items = LoadItems();
        // An entry with empty JSON, which LoadData has to skip instead of adding.
        items.ItemsDataList.Add(new ItemsStorage.ItemData("FoodItemInfo", string.Empty));
        // Loading twice must not double the definitions: the count stays 12.
        items.LoadData();
        items.LoadData();

        Assert.Equal(12, items.Items.Count);
        FoodItemInfo berries = Assert.IsType<FoodItemInfo>(items.Items.Single(i => i.Name == "berries"));
        Assert.Equal(10, berries.satiety);
        // Berries show only their count, with no durability bar.
        Assert.Equal(DisplayItemStatus.CountOnly, berries.DisplayItem());
        Assert.Equal(1, Assert.IsType<StoryItemInfo>(items.Items.Single(i => i.Id == DiaryPage)).noteID);
        Assert.Equal(InstrumentType.StoneAxe, Assert.IsType<WeaponItemInfo>(items.Items.Single(i => i.Id == StoneAxe)).instrumentType);
    }

    [Fact]
    public void ItemsDontGoIntoClosedOrWrongSlots()
    {
        MakePlayer();
        MakeInterface();
        Fill(inventory.inventorySlots[0], Wood, 5);
        Fill(inventory.inventorySlots[1], Berries, 2);

        // A closed bag cell (no bag worn) and an equipment cell of another type refuse the drop.
        Drag(bagCells[0], bagCells[12]);
        // Wood onto the head cell is refused as well.
        Drag(bagCells[0], EquipmentCell(InventorySlotType.Head));
        // Food goes into the food cell.
        Drag(bagCells[1], EquipmentCell(InventorySlotType.Food));

        // Both refused drops leave all 5 wood in slot 0.
        Assert.Equal(5, inventory.inventorySlots[0].CurrentCount);
        Assert.True(inventory.inventorySlots[12].IsEmpty);
        Assert.True(EquipmentSlot(InventorySlotType.Head).IsEmpty);
        Assert.Equal(Berries, EquipmentSlot(InventorySlotType.Food).ItemID);
    }

    [Fact]
    public void BagCantBeTakenOffWhileItsSlotsHoldItems()
    {
        MakePlayer();
        MakeInterface();
        Fill(inventory.inventorySlots[0], SmallBag, 1);
        // The bag is worn, which opens slots 10 to 14; slot 12 then gets stone.
        inventory.inventorySlots[0].MergeSlots(EquipmentSlot(InventorySlotType.Bag));
        Fill(inventory.inventorySlots[12], Stone, 3);

        // Refused while slot 12 holds stone.
        inventory.TakeOffEquipmant(EquipmentSlot(InventorySlotType.Bag));
        Assert.Equal(SmallBag, EquipmentSlot(InventorySlotType.Bag).ItemID);
        inventory.inventorySlots[12].ClearSlot();
        // With the bag's slots empty, taking it off puts it back in bag slot 0 and closes the
        // extra slots.
        inventory.TakeOffEquipmant(EquipmentSlot(InventorySlotType.Bag));

        Assert.True(EquipmentSlot(InventorySlotType.Bag).IsEmpty);
        Assert.Equal(SmallBag, inventory.inventorySlots[0].ItemID);
        Assert.Equal(Inventory.defaultInventorySize, inventory.inventorySlots.Count(s => s.available));
    }

    [Fact]
    public void RestoreSlotShowsCountOfMaxCountAndRaisesOnEveryRedraw()
    {
        MakePlayer();
        MakeInterface();
        // A loose slot for a restorable object cell, not part of the bag.
        InventorySlot slot = new InventorySlot { available = true, SlotType = Inventory.AllSlotType };
        RestoreSlotItemView view = MakeCell<RestoreSlotItemView>(ui.transform, slot, ItemCellType.Ship);
        int redraws = 0;
        // Counts redraws; each DisplayItem and each Fill (through ValuesChanged) raises it.
        view.OnDisplayEvent += (s, e) => redraws++;
        List<bool> presses = new List<bool>();
        view.showDesctiptionEvent += (s, e) => presses.Add(((LongClickEventArgs)e).pressed);
        // The object needs 5 of the item in this cell.
        view.MaxCount = 5;

        // Redraw 1: the empty slot hides its count.
        view.DisplayItem();
        Assert.False(view.countText.gameObject.activeSelf);
        // Redraw 2: 3 of 5 are shown in the not-enough colour.
        Fill(slot, Wood, 3);
        Assert.Equal("3", view.countText.text);
        Assert.Equal("/5", view.maxCountText.text);
        Assert.Equal(RestorableObjectDisplayer.notEnoughtColor, view.countText.color);
        // Setting the count alone does not redraw; the DisplayItem after it is redraw 3, now in
        // the ready colour.
        slot.CurrentCount = 5;
        view.DisplayItem();
        // Pointer down and up give one pressed and one released description event.
        view.OnPointerDown(null);
        view.OnPointerUp(null);

        Assert.Equal(RestorableObjectDisplayer.readyColor, view.countText.color);
        Assert.Equal(3, redraws);
        Assert.Equal(new[] { true, false }, presses);
    }

    // ---- set-up as the scene and the prefabs would make it ----

    /// <summary>
    /// The player prefab: PlayerManager, sound, animation and Inventory, a model with the default
    /// hair and pants and the helmet's model; the bag and equipment loaded as GameManager does.
    /// </summary>
    private void MakePlayer()
    {
        storage = LoadItems();
        GameObject player = new GameObject("Player");
        // Kept inactive until every reference is set, so the components' Awake and OnEnable run
        // with them in place.
        player.SetActive(false);
        PlayerStatsSO stats = ScriptableObject.CreateInstance<PlayerStatsSO>();
        playerManager = player.AddComponent<PlayerManager>();
        playerManager.currentPlayerStats = new PlayerStats();
        playerManager.currentPlayerStatsSO = stats;
        Events(playerManager);
        player.AddComponent<UnityEngine.AI.NavMeshAgent>();
        player.AddComponent<AudioSource>();
        player.AddComponent<PlayerSoundManager>();
        player.AddComponent<PlayerAnimationController>();
        model = new GameObject("ManModel").transform;
        model.SetParent(player.transform);
        model.gameObject.AddComponent<Animator>();
        // The model parts the equipment code toggles: wearing the helmet shows leather_helmet and
        // hides Hair.
        foreach (string part in new[] { "Hair", "Default_Pants", "Default_Chest", "leather_helmet" })
            new GameObject(part).transform.SetParent(model);
        model.Find("leather_helmet").gameObject.SetActive(false);
        playerManager.manModel = model.gameObject;
        playerManager.womanModel = new GameObject("WomanModel");
        new GameObject("InUICamera").transform.SetParent(player.transform);

        inventory = player.AddComponent<Inventory>();
        inventory.inventorySO = ScriptableObject.CreateInstance<InventorySO>();
        inventory.playerStats = stats;
        inventory.ItemsStorage = storage;
        inventory.playerLoot = ScriptableObject.CreateInstance<PlayerLoot>();
        inventory.playerLoot.itemsStorage = storage;
        // Man and woman lists share the one model, so either choice toggles the same parts.
        inventory.equipmentModelsMan = new List<Transform> { model };
        inventory.equipmentModelsWoman = new List<Transform> { model };
        inventory.sizeChanged = ScriptableObject.CreateInstance<GameEvent>();
        inventory.notificationEvent = ScriptableObject.CreateInstance<NotificationEvent>();
        inventory.scenesManager = ScriptableObject.CreateInstance<ScenesManager>();
        // The scene name the death test expects in the body loot.
        inventory.scenesManager.currentScene = "Island1";
        inventory.playerChestSO = ScriptableObject.CreateInstance<PlayerChestSO>();
        inventory.playerChestsStorageSO = ScriptableObject.CreateInstance<PlayerChestsStorage>();
        inventory.displayableBox = ScriptableObject.CreateInstance<BoxSO>();
        // The quest system is only reached through its OnEventCall here; it stays switched off.
        player.AddComponent<PlotSequenceController>().enabled = false;
        player.SetActive(true);
        // LocReporter is static, so every test points it at this player's stats again.
        LocReporter.playerStatsSO = stats;
        // Loaded after activation, then a frame lets Start run before the test goes on.
        inventory.LoadInventoryData();
        inventory.LoadEquipmentData();
        Engine.RunFrame();
    }

    /// <summary>
    /// The interface prefab as far as the item screens go: the sound manager and the selected-item
    /// buttons on the root, the bag's 25 cells, the 7 equipment cells, and a closed box panel.
    /// </summary>
    private void MakeInterface()
    {
        menuState = ScriptableObject.CreateInstance<DeffaultMenuState>();
        sprites = ScriptableObject.CreateInstance<SpriteAtlasContainer>();
        // Empty atlas lists, so cells can look up icons without real sprites.
        sprites.ItemsAtlases = new List<UnityEngine.U2D.SpriteAtlas>();
        sprites.TechnologyAtlases = new List<UnityEngine.U2D.SpriteAtlas>();
        sprites.otherAtlases = new List<UnityEngine.U2D.SpriteAtlas>();
        sprites.boxes = new UnityEngine.U2D.SpriteAtlas();
        diaryStorage = ScriptableObject.CreateInstance<DiaryStorage>();
        // The diary storage from the start data; cells use it for the story item.
        diaryStorage.Load(ReadData(Path.Combine("start", "diary-storage.json")));

        ui = new GameObject("Interface", typeof(RectTransform));
        // Kept inactive until the selector and displayers are wired, as in MakePlayer.
        ui.SetActive(false);
        ui.AddComponent<AudioSource>();
        ui.AddComponent<InterfaceSoundManager>();
        selector = ui.AddComponent<SelectedItemController>();
        selector.inventorySO = inventory.inventorySO;
        selector.playerstatsSO = inventory.playerStats;
        selector.EquipButton = Child<Button>(ui.transform, "Equip");
        selector.UseButton = Child<Button>(ui.transform, "Use");
        selector.DeleteButton = Child<Button>(ui.transform, "Delete");
        selector.divideButton = Child<Button>(ui.transform, "Divide");

        GameObject bagPanel = Panel("Inventory");
        bagCells = new List<BaseInventoryItemView>();
        // One cell per bag slot up to MaxInventorySize, each bound to the slot with the same
        // index.
        for (int i = 0; i < Inventory.MaxInventorySize; i++)
            bagCells.Add(MakeCell<BaseInventoryItemView>(bagPanel.transform, inventory.inventorySlots[i], ItemCellType.Bag));
        GameObject equipmentPanel = Panel("Equipment");
        equipmentCells = new List<EquipmnetItemView>();
        for (int i = 0; i < inventory.EquipmentSlots.Count; i++)
            equipmentCells.Add(MakeCell<EquipmnetItemView>(equipmentPanel.transform, inventory.EquipmentSlots[i], ItemCellType.Equipmant));

        EquipmentDisplayer equipment = equipmentPanel.AddComponent<EquipmentDisplayer>();
        equipment.inventorySO = inventory.inventorySO;
        equipment.Selector = selector;
        equipment.itemsView = equipmentCells;
        InventoryDisplayer bag = bagPanel.AddComponent<InventoryDisplayer>();
        bag.inventorySO = inventory.inventorySO;
        bag.selected = selector;
        bag.equipmentDisplayer = equipment;
        bag.pocketsParent = bagPanel.transform;
        GameObject boxPanel = Panel("Box");
        boxPanel.SetActive(false);
        ChestDisplayer chest = boxPanel.AddComponent<ChestDisplayer>();
        // Reuses the player's displayable box when there is one, so loot added to the inventory
        // shows in this panel.
        chest.box = inventory.displayableBox != null ? inventory.displayableBox : ScriptableObject.CreateInstance<BoxSO>();
        selector.inventoryDisplayer = bag;
        selector.equipmentDisplayer = equipment;
        selector.chestDisplayer = chest;
        ui.SetActive(true);
        // A frame lets the displayers run their set-up before the test acts.
        Engine.RunFrame();
    }

    private GameObject Panel(string name)
    {
        GameObject panel = new GameObject(name, typeof(RectTransform));
        // Parented under ui, so MakeInterface must have run; the panel is active at once, and
        // callers that still need wiring switch it off first.
        panel.transform.SetParent(ui.transform);
        return panel;
    }

    /// <summary>
    /// One item cell as the cell prefab has it: background image, icon, count, durability bar,
    /// highlight, the draggable icon holder and a drop zone.
    /// </summary>
    private T MakeCell<T>(Transform parent, InventorySlot slot, ItemCellType type) where T : BaseInventoryItemView
    {
        GameObject cell = new GameObject("Cell", typeof(RectTransform));
        // Inactive while the view's references are set, then enabled.
        cell.SetActive(false);
        cell.transform.SetParent(parent);
        cell.AddComponent<Image>();
        cell.AddComponent<DropZone>();
        T view = cell.AddComponent<T>();
        view.mainImage = Child<Image>(cell.transform, "Icon");
        view.countText = Child<Text>(cell.transform, "Count");
        view.HightlightImage = Child<Image>(cell.transform, "Highlight");
        view.slider = new GameObject("Durability").transform;
        view.slider.SetParent(cell.transform);
        Child<Image>(view.slider, "Fill");
        view.Sprites = sprites;
        view.menuState = menuState;
        view.diaryStorage = diaryStorage;
        view.inventorySO = inventory.inventorySO;
        view.cellType = type;
        view.itemSlot = slot;
        // Only the subclasses have these extra parts: a slot icon for equipment, and a background
        // and max count for restore and repair cells.
        if (view is EquipmnetItemView equipmentView)
            equipmentView.itemIcon = Child<Image>(cell.transform, "SlotIcon");
        if (view is RestoreSlotItemView restoreView)
        {
            restoreView.bkImage = cell.GetComponent<Image>();
            restoreView.maxCountText = Child<Text>(cell.transform, "MaxCount");
        }
        if (view is RepairPartDisplay repairView)
        {
            repairView.bkImage = cell.GetComponent<Image>();
            repairView.maxCountText = Child<Text>(cell.transform, "MaxCount");
        }
        // The drag holder the pointer events go to; its CanvasGroup is on the dragged object.
        GameObject drag = new GameObject("Drag", typeof(RectTransform));
        drag.transform.SetParent(cell.transform);
        drag.AddComponent<CanvasGroup>();
        view.draggableObject = drag.AddComponent<DraggableObject>();
        cell.SetActive(true);
        return view;
    }

    private static InventorySlot[] EmptySlots(int count)
    {
        InventorySlot[] slots = new InventorySlot[count];
        for (int i = 0; i < count; i++)
            slots[i] = new InventorySlot { Index = i, SlotType = Inventory.AllSlotType, available = i < Inventory.defaultInventorySize };
        return slots;
    }

    private static InventorySlot[] EmptyEquipment()
    {
        // Seven equipment slots in this order; each slot's Index is its place in the list.
        InventorySlotType[] types = { InventorySlotType.Weapon, InventorySlotType.Food, InventorySlotType.Head, InventorySlotType.Chest, InventorySlotType.Pants, InventorySlotType.Boots, InventorySlotType.Bag };
        return types.Select((t, i) => new InventorySlot { Index = i, SlotType = t, available = true }).ToArray();
    }

    /// <summary>
    /// The save format GameUploader posts and GameDownloader keeps in PlayerPrefs.
    /// </summary>
    private static string SaveString(InventorySlot[] slots)
    {
        AllSlotData data = new AllSlotData();
        // Each slot as its JSON plus its item id, wrapped in an AllSlotData.
        data.slotsData = slots.Select(s => new SlotData(JsonUtility.ToJson(s), s.ItemID)).ToArray();
        return JsonUtility.ToJson(data);
    }

    private void Fill(InventorySlot slot, int id, int count, float durability = 1f)
    {
        // First throws on an id the storage doesn't hold; without MakePlayer a fresh storage is
        // loaded on each call.
        slot.ItemInfo = (storage ?? LoadItems()).Items.First(i => i.Id == id);
        slot.CurrentCount = count;
        slot.currentDurability = durability;
        // Raises the slot's change so bound cells redraw, as the restore slot test counts.
        slot.ValuesChanged();
    }

    private InventorySlot Loose(int id, int count)
    {
        // A loose slot outside any inventory, open and accepting any item.
        InventorySlot slot = new InventorySlot { available = true, SlotType = Inventory.AllSlotType };
        Fill(slot, id, count);
        return slot;
    }

    private InventorySlot EquipmentSlot(InventorySlotType type)
    {
        return inventory.EquipmentSlots.First(s => s.SlotType == type);
    }

    private EquipmnetItemView EquipmentCell(InventorySlotType type)
    {
        return equipmentCells.First(c => c.itemSlot.SlotType == type);
    }

    /// <summary>
    /// What the event system sends for a drag from one cell onto another.
    /// </summary>
    private static void Drag(BaseInventoryItemView from, BaseInventoryItemView to)
    {
        // Begin the drag, enter the target's drop zone, then end the drag; the drop lands on the
        // zone entered last.
        PointerEventData pointer = new PointerEventData(null) { pointerDrag = from.draggableObject.gameObject };
        from.draggableObject.OnBeginDrag(pointer);
        to.GetComponent<DropZone>().OnPointerEnter(pointer);
        from.draggableObject.OnEndDrag(pointer);
    }

    private static void DoubleTap(BaseInventoryItemView cell)
    {
        PointerEventData pointer = new PointerEventData(null);
        // Two clicks one frame apart make the double tap; 15 frames then let its handling finish.
        cell.draggableObject.OnPointerClick(pointer);
        Engine.RunFrame();
        cell.draggableObject.OnPointerClick(pointer);
        Engine.RunFrames(15);
    }

    /// <summary>
    /// The notice area of the interface: a NotificationSystem listening to the inventory's
    /// NotificationEvent, with the notice prefab. Returns where the notices appear.
    /// </summary>
    private Transform MakeNotifications(params string[] localizedPairs)
    {
        LocalizationDictionary localization = MakeLocalization(localizedPairs);
        GameObject notices = new GameObject("Notifications", typeof(RectTransform));
        // Disabled while wired; the notice prefab stays inactive and serves as the template for
        // new notices.
        notices.SetActive(false);
        NotificationSystem system = notices.AddComponent<NotificationSystem>();
        system.localizationDictionary = localization;
        system.parrentTransform = notices.transform;
        GameObject prefab = new GameObject("Notice", typeof(RectTransform));
        prefab.SetActive(false);
        NotificationContainer container = prefab.AddComponent<NotificationContainer>();
        container.messageText = Child<Text>(prefab.transform, "Text");
        container.iconImage = Child<Image>(prefab.transform, "Icon");
        system.transformMessage = prefab.transform;
        NotificationEventListener listener = notices.AddComponent<NotificationEventListener>();
        // Listens to the inventory's notification event, so this area shows what the inventory
        // raises.
        listener.Event = inventory.notificationEvent;
        listener.notificationSystem = system;
        notices.SetActive(true);
        return notices.transform;
    }

    private static List<string> Notices(Transform notices)
    {
        // Includes inactive notices, so every one created is counted in order.
        return notices.GetComponentsInChildren<NotificationContainer>(true).Select(c => c.messageText.text).ToList();
    }

    /// <summary>
    /// An English dictionary of the given key, name pairs.
    /// </summary>
    private static LocalizationDictionary MakeLocalization(params string[] pairs)
    {
        LocalizationDictionary localization = ScriptableObject.CreateInstance<LocalizationDictionary>();
        List<string> items = new List<string>();
        // Takes the arguments two at a time; a trailing odd key is ignored. The description is the
        // name plus a full stop, e.g. Leather helmet gives "Leather helmet.".
        for (int i = 0; i + 1 < pairs.Length; i += 2)
            items.Add("{\"key\":\"" + pairs[i] + "\",\"name\":\"" + pairs[i + 1] + "\",\"description\":\"" + pairs[i + 1] + ".\"}");
        localization.AddLocalization(Languages.English, "{\"localizationItems\":[" + string.Join(",", items) + "]}");
        localization.LoadLocalizedText(Languages.English);
        return localization;
    }

    /// <summary>
    /// A collect quest running in the player's quest system.
    /// </summary>
    private QuestController GiveCollectQuest(int itemID, int count)
    {
        CollectQuest quest = ScriptableObject.CreateInstance<CollectQuest>();
        quest.itemID = itemID;
        quest.countToDo = count;
        // Uses the disabled quest controller MakePlayer adds, so MakePlayer must run first.
        PlotSequenceController plot = inventory.GetComponent<PlotSequenceController>();
        plot.currentQuest = new QuestController(quest);
        return plot.currentQuest;
    }

    /// <summary>
    /// A loot box or bush with one collection per item, each dropping for sure.
    /// </summary>
    private DropContainer MakeDropContainer(string key, bool visible, params LootNamespace.Item[] items)
    {
        LootStorage loot = ScriptableObject.CreateInstance<LootStorage>();
        loot.itemsLists = new List<Loot>();
        loot.items = new List<AllDrop>();
        LootNamespace.ObjectLoot objectLoot = new LootNamespace.ObjectLoot { key = key };
        foreach (LootNamespace.Item item in items)
            objectLoot.collections.Add(new LootNamespace.ItemsCollection { chance = 100f, items = new List<LootNamespace.Item> { item } });
        loot.itemsCollections = new List<LootNamespace.ObjectLoot> { objectLoot };
        GameObject box = new GameObject(key);
        box.SetActive(false);
        DropContainer drop = box.AddComponent<DropContainer>();
        drop.storage = storage;
        drop.lootStorage = loot;
        drop.lootKey = key;
        drop.isVisible = visible;
        box.SetActive(true);
        return drop;
    }

    private ChestDisplayer MakeChestDisplayer(BoxSO box, Action onClose)
    {
        // Reuses the closed box panel MakeInterface made, so MakeInterface must run first.
        ChestDisplayer chest = ui.GetComponentInChildren<ChestDisplayer>(true);
        GameObject panel = chest.gameObject;
        chest.box = box;
        chest.inventorySO = inventory.inventorySO;
        chest.localization = ScriptableObject.CreateInstance<LocalizationDictionary>();
        chest.inventoryDisplayer = selector.inventoryDisplayer;
        chest.Selector = selector;
        chest.gridTransform = new GameObject("Grid", typeof(RectTransform)).transform;
        chest.gridTransform.SetParent(panel.transform);
        for (int i = 0; i < 8; i++)
            MakeCell<BaseInventoryItemView>(chest.gridTransform, box.dropContainer != null ? box.dropContainer.loot[i] : new InventorySlot(), ItemCellType.Loot);
        chest.TakeAllButton = Child<Button>(panel.transform, "TakeAll");
        chest.CloseButton = Child<Button>(panel.transform, "Close");
        // The test's close callback runs when the close button is clicked.
        chest.CloseButton.onClick.AddListener(() => onClose());
        chest.headerText = Child<Text>(panel.transform, "Header");
        panel.SetActive(true);
        return chest;
    }

    private PlayerChest MakePlayerChest()
    {
        bool downloaded = GameDownloader.downloaded;
        // Forced on while the chest starts and restored afterwards, since the flag is static.
        GameDownloader.downloaded = true;
        GameObject chestObject = new GameObject("PlayerChest");
        chestObject.SetActive(false);
        PlayerChest chest = chestObject.AddComponent<PlayerChest>();
        chest.storage = storage;
        chest.SO = inventory.playerChestSO;
        chestObject.SetActive(true);
        // Two frames let the chest create its lists before the test fills them.
        Engine.RunFrames(2);
        GameDownloader.downloaded = downloaded;
        return chest;
    }

    /// <summary>
    /// A built chest on the ship, opened as the ship chest layer's animation event does, and its
    /// window with the 36 cells of the prefab.
    /// </summary>
    private ShipChestDisplay MakeShipChestWindow()
    {
        PlayerChestsStorage chests = inventory.playerChestsStorageSO;
        chests.storage = storage;
        chests.AddChest(0, 2, 1);
        ShipChestManager built = new GameObject("ShipChest").AddComponent<ShipChestManager>();
        built.chestsStorageSO = chests;
        built.cellIndex = 2;
        built.InitChest();
        // The built chest becomes current, as opening it would make it.
        chests.SetCurrentChest(built.oneChest);
        GameObject panel = Panel("ShipChest");
        panel.SetActive(false);
        ShipChestDisplay window = panel.AddComponent<ShipChestDisplay>();
        window.chestsStorageSO = chests;
        window.selector = selector;
        window.inventorySO = inventory.inventorySO;
        window.takeAllButton = Child<Button>(panel.transform, "TakeAll");
        window.grid = new GameObject("Grid", typeof(RectTransform)).transform;
        window.grid.SetParent(panel.transform);
        // One cell per slot of the chest.
        foreach (InventorySlot slot in built.oneChest.inventorySlots)
            MakeCell<BaseInventoryItemView>(window.grid, slot, ItemCellType.ShipChest);
        panel.SetActive(true);
        return window;
    }

    /// <summary>
    /// A workbench ghost on the ship with its empty repair record, chosen as the repair layer's
    /// animation event does, and the repair panel with two part cells. Returns the ghost's cell.
    /// </summary>
    private ShipCellManager MakeRepairPanel()
    {
        PlayerShipStuffStorage ship = ScriptableObject.CreateInstance<PlayerShipStuffStorage>();
        ship.technologiesTreeSO = Asset<TechnologiesTree>("TechnologiesTree.json");
        ship.recipesStorageSO = ScriptableObject.CreateInstance<RecipesStorage>();
        ship.recipesStorageSO.UpdateData(ReadData("RecipesStorage.json"));
        sprites.technologies = ship.technologiesTreeSO;
        inventory.playerShipStuffSO = ship;
        GameObject cellObject = new GameObject("Cell");
        cellObject.SetActive(false);
        ShipCellManager cell = cellObject.AddComponent<ShipCellManager>();
        // A ghost workbench of level 1, which the localization key workbench_1 names.
        cell.shipCell = new ShipCell { cellType = ShipCellType.Ghost, technologyType = TechnologyType.Workbench, techLevel = 1 };
        // Wood and stone parts start at 0 supplied.
        cell.repairItem = new RepairItem(0, 0, new List<RepairPart> { new RepairPart(Wood, 0), new RepairPart(Stone, 0) });
        ship.SetCurrentCellManager(cell);

        GameObject panel = Panel("Repair");
        panel.SetActive(false);
        RepairItemDispaly repair = panel.AddComponent<RepairItemDispaly>();
        repair.spriteAtlasSO = sprites;
        repair.localizationSO = MakeLocalization("workbench_1", "Workbench");
        repair.shipStuffStorageSO = ship;
        repair.itemsStorageSO = storage;
        repair.descriptionDisplayer = MakeTooltip();
        repair.subjectText = Child<Text>(panel.transform, "Subject");
        repair.itemImage = Child<Image>(panel.transform, "Image");
        repair.buildButton = Child<Button>(panel.transform, "Build");
        repair.partsCellsParent = new GameObject("Parts", typeof(RectTransform)).transform;
        repair.partsCellsParent.SetParent(panel.transform);
        // Two part cells, one for each part in the record.
        for (int i = 0; i < 2; i++)
            MakeCell<RepairPartDisplay>(repair.partsCellsParent, new InventorySlot(), ItemCellType.Repair);
        panel.SetActive(true);
        return cell;
    }

    /// <summary>
    /// A restorable object of the island with nothing saved yet, shown as
    /// Inventory.DisplayResorableObject does.
    /// </summary>
    private RestorableObject MakeRestorableObject(string key)
    {
        GameObject go = new GameObject(key);
        go.SetActive(false);
        RestorableObject restorable = go.AddComponent<RestorableObject>();
        restorable.SaveKey = key;
        restorable.itemsStorage = storage;
        restorable.restItemsStorage = Asset<RestorableObjectsItemsStorage>("RestorableObjectsItemsStorage.json");
        restorable.restorableObjects = ScriptableObject.CreateInstance<RestorableObjects>();
        // No saved restorable data, marked updated, so the object starts from nothing.
        restorable.restorableObjects.restorableObjects = new List<RestorableObjectData>();
        restorable.restorableObjects.IsUpdated = true;
        go.SetActive(true);
        // Three frames let the object set up its bottom slots before the inventory points at it.
        Engine.RunFrames(3);
        inventory.RestObjSO = ScriptableObject.CreateInstance<RestorableObjectSO>();
        inventory.RestObjSO.restorableObject = restorable;
        return restorable;
    }

    private PopUpController MakePopUp()
    {
        // An object tagged GameManager, made before the pop-up is added.
        GameObject gameManager = new GameObject("GameManager");
        gameManager.tag = "GameManager";
        PopUpController popUp = ui.AddComponent<PopUpController>();
        popUp.selectedItemController = selector;
        // Subject keys and their English texts: delete, no space, confirm and cancel.
        popUp.localizationDictionary = MakeLocalization("_delete_item", "Delete the item?", "_no_space", "No space in the bag", "_confirm", "Yes", "_cancel", "No");
        popUp.deleteConfirmSubject = "_delete_item";
        popUp.noSpaceSubject = "_no_space";
        popUp.confirmText = "_confirm";
        popUp.cancelText = "_cancel";
        popUp.popUp = new GameObject("PopUp", typeof(RectTransform)).transform;
        popUp.popUp.SetParent(ui.transform);
        popUp.confirmButton = Child<Button>(popUp.popUp, "Confirm").transform;
        popUp.confirmButtonText = Child<Text>(popUp.confirmButton, "Text");
        popUp.canselButton = Child<Button>(popUp.popUp, "Cancel").transform;
        popUp.cansecButtonText = Child<Text>(popUp.canselButton, "Text");
        popUp.cancelBackGround = popUp.canselButton.gameObject.AddComponent<Image>();
        popUp.coinCount = new GameObject("Coins").transform;
        popUp.coinImage = new GameObject("CoinImage").transform;
        popUp.popUpSubject = Child<Text>(popUp.popUp, "Subject");
        popUp.popUpDescription = Child<Text>(popUp.popUp, "Description");
        // A frame lets the pop-up set itself up before it is used.
        Engine.RunFrame();
        return popUp;
    }

    private PlayerLootDisplayer MakePlayerLootDisplayer(Action onClose)
    {
        GameObject panel = Panel("PlayerLoot");
        panel.SetActive(false);
        PlayerLootDisplayer displayer = panel.AddComponent<PlayerLootDisplayer>();
        displayer.selected = selector;
        displayer.inventory = inventory.inventorySO;
        displayer.gridTransform = new GameObject("Grid", typeof(RectTransform)).transform;
        displayer.gridTransform.SetParent(panel.transform);
        // One cell per body loot item, bound to the item's slot.
        for (int i = 0; i < inventory.playerLoot.items.Count; i++)
            MakeCell<BaseInventoryItemView>(displayer.gridTransform, inventory.playerLoot.items[i], ItemCellType.PlayerLoot);
        displayer.closeButton = Child<Button>(panel.transform, "Close");
        // The displayer's own OnClose runs first, then the test's counter.
        displayer.closeButton.onClick.AddListener(displayer.OnClose);
        displayer.closeButton.onClick.AddListener(() => onClose());
        panel.SetActive(true);
        return displayer;
    }

    private ShowDescriptionOfItem MakeTooltip()
    {
        LocalizationDictionary localization = MakeLocalization("leather_helmet", "Leather helmet", "_craft_armor", "Armor");
        GameObject tooltip = new GameObject("Description", typeof(RectTransform));
        tooltip.SetActive(false);
        tooltip.transform.SetParent(ui.transform);
        tooltip.AddComponent<CanvasGroup>();
        ShowDescriptionOfItem description = tooltip.AddComponent<ShowDescriptionOfItem>();
        description.localization = localization;
        description.storage = storage;
        description.mainImage = tooltip.AddComponent<Image>();
        description.nameText = Child<Text>(tooltip.transform, "Name");
        description.descriptionText = Child<Text>(tooltip.transform, "Text");
        description.statsContainer = new GameObject("Stats", typeof(RectTransform)).transform;
        description.statsContainer.SetParent(tooltip.transform);
        // Two stat rows, each a key text and a value text; the tooltip test reads them in that
        // order.
        for (int i = 0; i < 2; i++)
        {
            Transform row = new GameObject("Row", typeof(RectTransform)).transform;
            row.SetParent(description.statsContainer);
            Child<Text>(row, "Key");
            Child<Text>(row, "Value");
        }
        tooltip.SetActive(true);
        // The selector opens this tooltip on a long press.
        selector.description = description;
        return description;
    }

    private static CurrenciesController MakeCurrencies()
    {
        GameObject bar = new GameObject("Currencies", typeof(RectTransform));
        bar.SetActive(false);
        CurrenciesController currencies = bar.AddComponent<CurrenciesController>();
        currencies.goldTransform = Child<Text>(bar.transform, "Gold").transform;
        currencies.techTransform = Child<Text>(bar.transform, "Tech").transform;
        currencies.keyTransform = Child<Text>(bar.transform, "Key").transform;
        // The bar's anchored position for the craft and shop views; the tab test checks the shop
        // one.
        currencies.craftPosition = new Vector2(0, -40);
        currencies.shopPosition = new Vector2(120, -40);
        bar.SetActive(true);
        return currencies;
    }
}
