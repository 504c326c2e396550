/*
 * Keeps a chest's loot and emptied state in a per-scene save held by a ScenesChestsStorage asset.
 * Awake builds a key from scene, name and position, registers chests that have no save yet, and
 * refills the DropContainer from saved JSON. An empty chestDrop string marks a chest as emptied:
 * HideChest writes it, and OnEnable and InitDrop read it. Remaining loot is written back when the
 * container reports it was closed, and again when the chest is disabled.
 */
using System;
using UnityEngine;

public class ControlledChest : MonoBehaviour
{
    public ScenesChestsStorage chestsStorageSO;
    public Transform resource;

    private string nameSave;

    [HideInInspector]
    public DropContainer dropContainer;

    private void Awake()
    {
        // Example: scene "Island", object "Chest" at (1, 2, 3) gives "Island_Chest_123"; the three
        // coordinates are joined with no separator.
        nameSave += gameObject.scene.name + "_" + name + "_" + transform.position.x + transform.position.y + transform.position.z;

        dropContainer = GetComponentInChildren<DropContainer>();

        if (chestsStorageSO != null)
        {
            // Only a chest with no save yet is handed to AddChest.
            if (!chestsStorageSO.IsConcreteChestSave(nameSave))
            {
                chestsStorageSO.AddChest(this);
            }
        }
        
        if (dropContainer != null)
        {
            // Awake runs before OnEnable, so saved loot is already in the container when OnEnable
            // checks for the emptied marker.
            InitDrop();
            dropContainer.boxIsEmpty += CloseDrop;
        }
    }

    private void OnEnable()
    {
        chestsStorageSO.AllSaveLoaded += ChestsStorage_SaveLoaded;
        if (chestsStorageSO.IsConcreteChestSave(nameSave))
        {
            // HideChest stores an empty string, so an emptied chest switches itself off again each
            // time it is enabled.
            if (chestsStorageSO.GetCocreteChestSave(nameSave).chestDrop == string.Empty)
            {
                gameObject.SetActive(false);
            }
        }
    }

    private void OnDisable()
    {
        if (chestsStorageSO != null)
        {
            chestsStorageSO.AllSaveLoaded -= ChestsStorage_SaveLoaded;
            chestsStorageSO.RemoveChest(this);
        }
        // This also runs when HideChest deactivates the chest, but SaveDrop skips an empty
        // container, so the empty marker is not overwritten.
        SaveDrop();
    }

    /// <summary>
    /// Heard while enabled: once the saves arrive from the server, a chest that has one hides its
    /// resource.
    /// </summary>
    private void ChestsStorage_SaveLoaded(object sender, EventArgs e)
    {
        if (resource.gameObject.activeInHierarchy && chestsStorageSO.GetCocreteChestSave(nameSave) != null)
        {
            resource.gameObject.SetActive(false);
        }
    }

    private void CloseDrop(object sender, EventArgs e)
    {
        // An emptied box is marked and hidden; a box with items left has those items stored
        // instead.
        if (dropContainer.LootIsEmpty())
        {
            HideChest();
        }
        else
        {
            SaveDrop();
        }
    }

    private void InitDrop()
    {
        SceneChestSave chestSave = chestsStorageSO.GetCocreteChestSave(nameSave);

        if (chestSave != null)
        {
            if (chestSave.chestDrop != string.Empty)
            {


                // SaveDrop only writes containers flagged as generated, so restored loot stays
                // saveable.
                dropContainer.isGenerated = true;

                AllSlotData data = JsonUtility.FromJson<AllSlotData>(chestSave.chestDrop);

                dropContainer.InitSlots(data);
                
            }
        }
    }

    public void HideChest()
    {
        chestsStorageSO.AddConcreteChestSave(nameSave, String.Empty);

        resource.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    private void SaveDrop()
    {
        // A container with no loot left is never written here, so an existing save stays as it is.
        if (dropContainer != null && dropContainer.isVisible && dropContainer.isGenerated && !dropContainer.LootIsEmpty())
        {
            var slotsData = new System.Collections.Generic.List<SlotData>();
            foreach (var slot in dropContainer.loot)
            {
                slotsData.Add(new SlotData(JsonUtility.ToJson(slot), slot.ItemID));
            }
            var allSlots = new AllSlotData();
            allSlots.slotsData = slotsData.ToArray();

            chestsStorageSO.AddConcreteChestSave(nameSave, JsonUtility.ToJson(allSlots));
        }
    }
}
