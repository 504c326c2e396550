/*
 * Builds the player's chest as a list of slot lists and fills it from JSON saved under the
 * PlayerChest key once the game download has finished. Awake links this component to its asset,
 * and Start polls every frame until GameDownloader reports the download before InitLists runs, so
 * playerChestLists is null until then. With no save, every slot is created empty and the first
 * slot gets one item with the starting id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerChest : MonoBehaviour
{
    private const int ListSize = 36;
    /// <summary>
    /// With MaxListsCount and AvailableListsCount both 1, there is a single list of 36 slots and
    /// all of it is available.
    /// </summary>
    private const int MaxListsCount = 1;
    private const int AvailableListsCount = 1;
    private const int FirstItemID = 139;
    private const string saveKey = "PlayerChest";
    public ItemsStorage storage;
    
    
    public List<List<InventorySlot>> playerChestLists;

    public PlayerChestSO SO;

    private void Awake()
    {
        SO.playerChest = this;
    }

    private void Start()
    {
        StartCoroutine(InitAfterDownload());
    }

    public IEnumerator InitAfterDownload()
    {
        while (!GameDownloader.downloaded)
        {
            yield return null;
        }             
        InitLists();
    }
    
    private void InitLists()
    {
        var jsonData = PlayerPrefs.GetString(saveKey, string.Empty);
        var data = JsonUtility.FromJson<AllSlotData>(jsonData);
        // The empty-string test comes first, so data is not read when nothing was saved.
        if (jsonData == string.Empty || data.slotsData.Length == 0)
        {
            InitSlots();
            SetFirstItem();
        }
        else
        {
            // Loading needs at least AvailableListsCount * ListSize = 36 saved entries, read in
            // order; each deserialized slot replaces the fresh one whole, and its ItemInfo is null
            // when no stored item has the saved id.
            InitSlots();
            var index = 0;
            for (int j = 0; j < AvailableListsCount; j++)
            {
                for (int i = 0; i < ListSize; i++)
                {
                    playerChestLists[j][i] = JsonUtility.FromJson<InventorySlot>(data.slotsData[index].slotInfo);
                    playerChestLists[j][i].ItemInfo = storage.Items.FirstOrDefault(item => item.Id == data.slotsData[index].itemID);
                    index++;
                }
            }
        }
    }
    
    private void SetFirstItem()
    {
        playerChestLists[0][0].available = true;
        playerChestLists[0][0].ItemInfo = storage.Items.FirstOrDefault(i => i.Id == FirstItemID);
        playerChestLists[0][0].CurrentCount = 1;
        playerChestLists[0][0].currentDurability = 1;
    }

    private void InitSlots()
    {
        playerChestLists = new List<List<InventorySlot>>();
        for (int i = 0; i < MaxListsCount; i++)
        {
            playerChestLists.Add(new List<InventorySlot>());
        }

        // Indices keep counting across lists, so with two lists the second would start at 36.
        var uniqueIndex = 0;
        for (int i = 0; i < MaxListsCount; i++)
        {
            for (int j = 0; j < ListSize; j++)
            {
                playerChestLists[i].Add(new InventorySlot());
                playerChestLists[i][j].Index = uniqueIndex;
                playerChestLists[i][j].SlotType = Inventory.AllSlotType;
                playerChestLists[i][j].available = i < AvailableListsCount;
                uniqueIndex++;
            }
        }
    }

    /// <summary>
    /// A list counts as open when its first slot is available.
    /// </summary>
    public bool IsListOpend(int index) => playerChestLists[index][0].available;

    /// <summary>
    /// True when every list before index is open; index 0 is always true because the loop does not
    /// run.
    /// </summary>
    public bool CanBuyList(int index)
    {
        for (var i = 0; i < index; i++)
        {
            if (!playerChestLists[i][0].available)
            {
                return false;
            }
        }

        return true;
    }

}
