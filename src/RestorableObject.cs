/*
 * Lets the player restore an object by filling a fixed row of slots with the items listed for it,
 * and marks it built once every required count is met. Awake starts GetDataAndLoad, which reads
 * the required items from RestorableObjectsItemsStorage, waits for the RestorableObjects store to
 * report IsUpdated, then rebuilds the slots from saved JSON or from the requirements. Items arrive
 * through TryAddItem or through each slot's SlotEvent, each capped at the required count, with an
 * item event sent and the state saved. CompleteBuild swaps the container's first child for
 * donePrefab, frees listed deck cells, may restore a floor, and raises the build events, one of
 * them picked up by the player's PlotSequenceController.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class RestorableObject : MonoBehaviour
{
    /// <summary>
    /// Filled by SubToPlayer with the player's PlotSequenceController handler; raised by OnBuild.
    /// </summary>
    private event EventHandler OnBuildEvent;

    /// <summary>
    /// Matched both against RestorableObjectItems.name and against the key in RestorableObjects, so
    /// the two must agree.
    /// </summary>
    public string SaveKey;
    /// <summary>
    /// Switches the item events between unlock and production/build details.
    /// </summary>
    public bool isUnlock;
    public ItemsStorage itemsStorage;
    public RestorableObjectsItemsStorage restItemsStorage;
    /// <summary>
    /// Required items by slot position; slot i needs BottomRestorableList[i].
    /// </summary>
    public List<RestorableItem> BottomRestorableList = new List<RestorableItem>();
    public RestorableObjects restorableObjects;
    public List<InventorySlot> BottomItems;
    public bool isBuilded;
    public Transform restoreContainer;
    public GameObject donePrefab;

    const int topItemsSize = 6;
    const int bottomItemsSize = 10;
    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    public string buildButtonString = "_restore_default";

    public PlayerShipStuffStorage stuffStorageSO;
    public bool isRestorFloor;
    public int floorToRestore;

    private void Awake()
    {

        StartCoroutine(GetDataAndLoad());
    }

    void InitSlots()
    {
        BottomItems = new List<InventorySlot>();
        // Every slot starts locked; LoadData unlocks only those with a matching required item.
        for (int i = 0; i < bottomItemsSize; i++)
        {
            BottomItems.Add(new InventorySlot());
            BottomItems[i].Index = i;
            BottomItems[i].available = false;
            BottomItems[i].SlotType = Inventory.AllSlotType;
        }
    }

    void SaveData()
    {
        // Objects without a key are never saved.
        if (string.IsNullOrEmpty(SaveKey))
        {
            return;
        }
        var slotsData = new List<SlotData>();

        foreach (var slot in BottomItems)
        {
            slotsData.Add(new SlotData(JsonUtility.ToJson(slot), slot.ItemID));
        }

        var data = new RestorableSlotsData();
        data.slotsData = slotsData.ToArray();
        data.isBuilded = isBuilded;

        // UpdateObjectData stores the JSON under SaveKey, replacing any earlier entry for it.
        restorableObjects.UpdateObjectData(SaveKey, JsonUtility.ToJson(data));
    }

    public void LoadRequiredItems()
    {
        var objectList = restItemsStorage.restObjects;

        // If no entry matches SaveKey, thisObject is null and the next line throws.
        var thisObject = objectList.FirstOrDefault((reqItems) =>  reqItems.name == SaveKey);

        BottomRestorableList = thisObject.BottomRestorableList;
    }



    public System.Collections.IEnumerator GetDataAndLoad()
	{
        LoadRequiredItems();

        // Waits for the store to report IsUpdated so saved slots are not read before the store's
        // data is in place.
        while (!restorableObjects.IsUpdated)
        {
            yield return null;
        }
        // One extra frame before loading.
        yield return null;
        LoadData();

        // Shows the done prefab right away if the saved state is already built.
        BuildIfDone();

        StartCoroutine(SubToPlayer());
    }


    void LoadData()
    {
        var data = restorableObjects.GetObjectData(SaveKey);
        // GetObjectData returns an empty string for unknown keys, which sends a new object to the
        // fresh setup below.
        if (data != string.Empty)
        {
            var slotsData = JsonUtility.FromJson<RestorableSlotsData>(data);
            InitSlots();
            isBuilded = slotsData.isBuilded;
            int difference = 0;

            for (int i = 0; i < slotsData.slotsData.Length; i++)
            {
                // Saved slots replace the fresh ones one by one, each first locked and then
                // unlocked only if its required item is found.
                BottomItems[i + difference] = JsonUtility.FromJson<InventorySlot>(slotsData.slotsData[i].slotInfo);
                BottomItems[i + difference].available = false;
                // Slots past the requirement list keep their saved contents but stay locked.
                if (i >= BottomRestorableList.Count)
                {
                    continue;
                }
                // Item info comes from the current requirement list, not from the saved slot.
                var thisItemInfo = itemsStorage.Items.FirstOrDefault(item => item.Id == BottomRestorableList[i + difference].ItemID);
                if (thisItemInfo != null)
                {
                    BottomItems[i + difference].ItemInfo = thisItemInfo;
                    BottomItems[i + difference].available = true;
                }
            }
        }
        else
        {
            InitSlots();
            // Without a save, slot i is unlocked with the item info of requirement i; the other
            // slots stay empty and locked.
            for (int i = 0; i < BottomRestorableList.Count; i++)
            {
                var thisItemInfo = itemsStorage.Items.FirstOrDefault(item => item.Id == BottomRestorableList[i].ItemID);
                if (thisItemInfo != null)
                {
                    BottomItems[i].ItemInfo = thisItemInfo;
                    BottomItems[i].available = true;
                }
            }
        }

        for (int i = 0; i < BottomItems.Count; i++)
        {

                // Every slot, locked or not, forwards drops to TryAddItemBottom, which checks
                // availability itself.
                BottomItems[i].SlotEvent += TryAddItemBottom;

        }
    }

    /// <summary>
    /// Moves items from incomingSlot into every matching unlocked slot, each capped at its required
    /// count, then saves.
    /// </summary>
    public void TryAddItem(InventorySlot incomingSlot)
    {
        EventItemInfo info = new EventItemInfo();
        info.type = ItemEventType.decome.ToString();
        info.itemName = incomingSlot.ItemName;
        info.objectName = SaveKey;

        if (!isUnlock)
        {
            info.itemType = incomingSlot.ItemType.ToString();
            info.detail1 = ItemDetail1.produced.ToString();
            info.detail2 = BuildingLocation.island.ToString();
        }
        else
        {
            info.detail1 = ItemDetail1.unlock_dungeon.ToString();
            info.itemType = ItemType.unlock.ToString();
        }




        // An empty incoming slot changes nothing, though SaveData still runs.
        if (incomingSlot.ItemID != InventorySlot.noItemId)
        {
            for (int i = 0; i < BottomItems.Count; i++)
            {
                if (BottomItems[i].ItemID == incomingSlot.ItemID)
                {
                    if (BottomItems[i].ItemID != InventorySlot.noItemId)
                    {
                        if (BottomItems[i].available)
                        {
                            // The cap comes from the requirement at the slot's Index, so Index has
                            // to line up with BottomRestorableList.
                            if (BottomItems[i].CurrentCount + incomingSlot.CurrentCount <= BottomRestorableList[BottomItems[i].Index].RequiredCount)
                            {
                                info.count = incomingSlot.CurrentCount;
                                BottomItems[i].CurrentCount += incomingSlot.CurrentCount;
                                incomingSlot.ClearSlot();
                            }
                            else
                            {
                                // Only the shortfall moves. Example: required 10, current 7,
                                // incoming 5: 7 + 5 = 12 > 10, so 3 move, the slot reaches 10 and
                                // 2 stay in incomingSlot; the event reports 3.
                                int difference = BottomRestorableList[BottomItems[i].Index].RequiredCount - BottomItems[i].CurrentCount;
                                info.count = difference;
                                BottomItems[i].CurrentCount = BottomRestorableList[BottomItems[i].Index].RequiredCount;

                                incomingSlot.CurrentCount -= difference;
                            }
                            BottomItems[i].ValuesChanged();
                            incomingSlot.ValuesChanged();
                            // One item event per slot that took items, with count set to what was
                            // actually moved.
                            Inventory.SendItemEvent(info);
                        }
                    }
                }

            }
        }
        // Saves on every call, whether or not anything moved.
        SaveData();
    }

    /// <summary>
    /// SlotEvent handler: sender is the target slot and the args carry the slot being dropped on
    /// it.
    /// </summary>
    public void TryAddItemBottom(object sender, System.EventArgs args)
    {
        var recepient = sender as InventorySlot;
        var incomingSlot = (args as SlotEventArgs).Slot;

        // Only the same, non-empty item can go into an unlocked slot; anything else is ignored
        // without saving.
        if (recepient.ItemID == incomingSlot.ItemID)
        {
            if (recepient.ItemID != InventorySlot.noItemId)
            {
                if (recepient.available)
                {

                    EventItemInfo info = new EventItemInfo();
                    info.type = ItemEventType.decome.ToString();
                    info.itemName = incomingSlot.ItemName;
                    info.objectName = SaveKey;

                    if (!isUnlock)
                    {
                        info.itemType = incomingSlot.ItemType.ToString();
                        info.detail1 = ItemDetail1.produced.ToString();
                        info.detail2 = BuildingLocation.island.ToString();
                    }
                    else
                    {
                        info.detail1 = ItemDetail1.unlock_dungeon.ToString();
                        info.itemType = ItemType.unlock.ToString();
                    }

                    if (recepient.CurrentCount + incomingSlot.CurrentCount <= BottomRestorableList[recepient.Index].RequiredCount)
                    {
                        info.count = incomingSlot.CurrentCount;
                        recepient.CurrentCount += incomingSlot.CurrentCount;
                        incomingSlot.ClearSlot();
                    }
                    else
                    {
                        // Same capping as TryAddItem: the incoming slot keeps whatever is beyond
                        // RequiredCount minus the current count.
                        int difference = BottomRestorableList[recepient.Index].RequiredCount - recepient.CurrentCount;
                        info.count = difference;
                        recepient.CurrentCount = BottomRestorableList[recepient.Index].RequiredCount;

                        incomingSlot.CurrentCount -= difference;
                    }
                    Inventory.SendItemEvent(info);
                    SaveData();
                }
            }
        }
    }

    /// <summary>
    /// Checks only the first BottomRestorableList.Count slots; an empty requirement list counts as
    /// done.
    /// </summary>
    public bool CheckIsDone()
    {
        bool isDone = true;

        for (int i = 0; i < BottomRestorableList.Count; i++)
        {
            if (BottomItems[i].CurrentCount < BottomRestorableList[i].RequiredCount)
            {
                isDone = false;
                break;
            }
        }
        return isDone;
    }

    public void CompleteBuild()
    {
        if (!CheckIsDone())
        {
            return;
        }

        Debug.Log("Restored");

        // The built flag is saved before the item events and visual swap.
        isBuilded = true;
        SaveData();

        EventItemInfo info = new EventItemInfo();
        info.type = ItemEventType.decome.ToString();
        info.objectName = SaveKey;

        // Sends one event per non-empty slot, reporting its full count as used for the build; the
        // same info object is reused for each.
        for (int i = 0; i < BottomItems.Count; i++)
        {
            if (BottomItems[i].ItemID != InventorySlot.noItemId)
            {
                info.itemName = BottomItems[i].ItemName;
                info.count = BottomItems[i].CurrentCount;
                if (!isUnlock)
                {
                    info.itemType = BottomItems[i].ItemType.ToString();
                    info.detail1 = ItemDetail1.buildings.ToString();
                    info.detail2 = ItemDetail2.build.ToString();
                }
                else
                {
                    info.itemType = ItemType.unlock.ToString();
                    info.detail1 = ItemDetail1.unlock_dungeon.ToString();
                    info.detail2 = String.Empty;

                }
                Inventory.SendItemEvent(info);
            }
        }


        // Destroy takes effect at the end of the frame, so donePrefab is added beside the old
        // child until then; the container must have at least one child.
        Destroy(restoreContainer.GetChild(0).gameObject);
        Instantiate(donePrefab, restoreContainer);

        var objectList = restItemsStorage.restObjects;
        var thisObject = objectList.FirstOrDefault((reqItems) => reqItems.name == SaveKey);
        var deckCells = thisObject.deckCells;
        // Deck cells listed for this object in the item storage are emptied through the ship
        // storage.
        if (deckCells != null)
        {
            if (deckCells.Count > 0)
            {
                stuffStorageSO.EmptyCellsAfterRestore(deckCells);
            }
        }


        if (isRestorFloor)
        {
            stuffStorageSO.RestoreFloorComplitly(floorToRestore);
        }

        OnBuild();
    }


    public GameEvent buildEvent;
    public Vector3SO buildingPosition;

    /// <summary>
    /// Called only from CompleteBuild; two separate notifications follow.
    /// </summary>
    public void OnBuild()
    {
        // Null until SubToPlayer has attached the player's handler, in which case no quest event
        // is raised.
        if (OnBuildEvent != null)
        {
            OnBuildEvent(this, new RestoreObjectQuestEventArgs(1, QuestType.Restore, SaveKey));
        }

        // The particle effect needs both the position asset and the game event; either one missing
        // skips it.
        if (buildingPosition == null || buildEvent == null)
        {
            return;
        }

        // The particle type is set through a static field before the event is raised.
        ParticlesManager.conreteParticleType = ParticleType.BuildingPlace;

        buildingPosition.value = transform.position;
        buildEvent.Raise();

    }



    public void BuildIfDone()
    {
        // Display only: nothing is saved and no events are raised when loading a built object.
        if (!isBuilded)
        {
            return;
        }
        Destroy(restoreContainer.GetChild(0).gameObject);
        Instantiate(donePrefab, restoreContainer);
    }

    public System.Collections.IEnumerator SubToPlayer()
    {
        var player = GameObject.FindGameObjectWithTag("Player");

        // Polls once per physics step until an object tagged "Player" exists.
        while (player == null)
        {
            yield return new WaitForFixedUpdate();
            player = GameObject.FindGameObjectWithTag("Player");
        }
        // The handler is added once per call; the player object must carry a
        // PlotSequenceController.
        OnBuildEvent += player.GetComponent<PlotSequenceController>().OnEventCall;

    }
}
