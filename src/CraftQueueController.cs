/*
 * Runs a crafting queue whose slots are saved in PlayerPrefs and advanced both in real time and by
 * the gap between two times fetched from a web server. Enabling reloads the ready-item slots and
 * the queue. Start launches a polling loop that runs one StartCraftItem coroutine at a time on the
 * head slot, and RecalculateQueue, which waits for both times and fast-forwards the queue by their
 * difference. A finished head goes to AddToReadyItems, and MoveQueue then shifts the unlocked
 * slots forward. Listeners are told through OnQueueChanged after each change, and the queue is
 * written back only in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class CraftQueueController : MonoBehaviour
{
    public event QueueChanged OnQueueChanged;

    [HideInInspector] public List<InventorySlot> readyItems;
    [HideInInspector] public List<ItemInCraft> craftQueue;

    /// <summary>
    /// Number of ready-item slots InitReadyItems creates.
    /// </summary>
    private int MaxCount = 5;
    string queueSaveKey = "CraftQueue";
    string readyItemsSaveKey = "ReadyItems";

    public ItemsStorage storage;
    public CraftQueueControllerSO craftQContrSO;
    public Coroutine craftItemCoroutine;
    public Coroutine generalCraftCoroutine;

    [HideInInspector]
    public Inventory inventory;

    public PlayerStatsSO playerStatsSO;

    /// <summary>
    /// Filled by GetCurrnetTime and DownloadLastTime; RecalculateQueue takes their difference as
    /// the time spent away.
    /// </summary>
    DateTime currnetTime = new DateTime();
    DateTime lastPushTime = new DateTime();

    /// <summary>
    /// True when some slot is unlocked and empty; AddToCraft checks it first, so its FirstOrDefault
    /// never returns null.
    /// </summary>
    public bool canCraft => craftQueue.Any(item => item.type == ItemInQueueType.Available);
    /// <summary>
    /// StartCraftItem waits on this before finishing a craft, so a craft stays at the head until
    /// some ready slot is empty.
    /// </summary>
    public bool canAddReadyItem => readyItems.Any(item => item.ItemID == InventorySlot.noItemId);

    ShoppingManager shoppingManager;
    string urlString = GameManager.webAddress;
    /// <summary>
    /// Each of these two handles is set to null by its own coroutine when it ends, and
    /// RecalculateQueue polls them as completion flags.
    /// </summary>
    Coroutine currnetTimeCor;
    Coroutine LastTimeCor;
    /// <summary>
    /// Only decides whether a craft should start; StartCraftItem always works on craftQueue[0], not
    /// on this reference.
    /// </summary>
    ItemInCraft queuedItem;
    public NotificationEvent notification;
    
    private void Awake()
    {
        // Publishes this instance on the shared asset, where CraftQueueDisplayer reads it in its
        // own Awake.
        craftQContrSO.queueController = this;
        inventory = GetComponent<Inventory>();
        shoppingManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<ShoppingManager>();
    }

    void OnEnable()
    {
        playerStatsSO.craftQueueController = this;
        // Runs on every enable and replaces both in-memory lists with the saved state.
        LoadReadyItems();
        InitCraftQueue();
    }

    private void OnDestroy()
    {
        // Saves every slot, including the remaining time of the one in progress; ready items are
        // not written here.
        PlayerPrefs.SetString(queueSaveKey, JsonUtility.ToJson(new AllItemsInCraft { itemsInCraft = craftQueue }));
    }

    private void Start()
    {
        generalCraftCoroutine = StartCoroutine(CraftControllCoroutine());
        StartCoroutine(RecalculateQueue());
    }
    
    #region CraftTimer

    public void OnApplicationPause(bool pause)
    {
        if (!pause) StartCoroutine(RecalculateQueue());
        else StartCoroutine(UploadLastTime());
    }

    public void OnApplicationFocus(bool focus)
    {
        // Only losing focus pushes the time; on regaining it the resume reads the saved one.
        if (!focus) StartCoroutine(UploadLastTime());
    }

    public void OnApplicationQuit()
    {
        StartCoroutine(UploadLastTime());
    }
    #endregion
    
    /// <summary>
    /// Polls once per fixed update. A new craft starts only while craftItemCoroutine is null, and
    /// StartCraftItem clears it only at its very end, so crafts never overlap.
    /// </summary>
    IEnumerator CraftControllCoroutine()
    {
        while (true)
        {
            if (craftItemCoroutine == null)
            {
                // && binds tighter than ||, so this matches a Ready slot holding an item, or any
                // InProgress slot whatever its item ID.
                queuedItem = craftQueue.FirstOrDefault(item => item.itemID != InventorySlot.noItemId && item.type == ItemInQueueType.Ready ||
                                                               item.type == ItemInQueueType.InProgress);
                if (queuedItem != null)
                {
                    craftItemCoroutine = StartCoroutine(StartCraftItem());
                    yield return new WaitForFixedUpdate();
                }
            }

            yield return new WaitForFixedUpdate();
        }
    }

    public void InitCraftQueue()
    {
        craftQueue = new List<ItemInCraft>();
        AllItemsInCraft allItems =
            JsonUtility.FromJson<AllItemsInCraft>(PlayerPrefs.GetString(queueSaveKey));

        // With nothing saved, or an empty saved list, builds two open slots and three locked ones,
        // each locked slot getting a different last constructor argument.
        if (allItems == null || allItems.itemsInCraft.Count == 0)
        {
            craftQueue.Add(new ItemInCraft(0,0, InventorySlot.noItemId, ItemInQueueType.Available, 0));
            craftQueue.Add(new ItemInCraft(0,0, InventorySlot.noItemId, ItemInQueueType.Available, 0));
            craftQueue.Add(new ItemInCraft(0, 0, InventorySlot.noItemId, ItemInQueueType.Unavailable, 100));
            craftQueue.Add(new ItemInCraft(0, 0, InventorySlot.noItemId, ItemInQueueType.Unavailable, 200));
            craftQueue.Add(new ItemInCraft(0, 0, InventorySlot.noItemId, ItemInQueueType.Unavailable, 300));
        }
        else
        {
            // The saved list replaces the fresh one, so slot count and lock states come from the
            // save.
            craftQueue = allItems.itemsInCraft;
        }
    }

    public void InitReadyItems()
    {
        readyItems = new List<InventorySlot>();

        for (int i = 0; i < MaxCount; i++)
        {
            readyItems.Add(new InventorySlot());
            readyItems[i].available = true;
        }
    }

    public void AddToCraft(int itemID, int TimeToCraft, int countToCraft)
    {
        if (!canCraft) return;
        // Fills the first open slot. With [InProgress, Available, Available, locked, locked], slot
        // 1 becomes Ready and the polling loop picks it up after the head finishes.
        ItemInCraft itemInCraft = craftQueue.FirstOrDefault(item => item.type == ItemInQueueType.Available);

        itemInCraft.type = ItemInQueueType.Ready;
        itemInCraft.itemID = itemID;
        itemInCraft.countToCraft = countToCraft;
        itemInCraft.timeToCraft = TimeToCraft;

        OnQueueChangedCall();
    }

    /// <summary>
    /// Always counts down slot 0, one unit per second, raising a change on each tick; a head with 3
    /// seconds left finishes after about 3 seconds and 3 notifications.
    /// </summary>
    IEnumerator StartCraftItem()
    {
        craftQueue[0].type = ItemInQueueType.InProgress;

        while (craftQueue[0].timeToCraft > 0)
        {
            craftQueue[0].timeToCraft--;
            OnQueueChangedCall();
            yield return new WaitForSeconds(1);
        }

        while (!canAddReadyItem)
        {
            yield return null;
        }

        // The head is marked open again before MoveQueue copies the next slot over it.
        craftQueue[0].type = ItemInQueueType.Available;
        notification.Raise(NotificationType.EndCraft);

        AddToReadyItems();
        MoveQueue();
        OnQueueChangedCall();
        // Clearing the handle lets CraftControllCoroutine start the next craft.
        craftItemCoroutine = null;
    }

    /// <summary>
    /// Only unlocked slots shift, so locked ones keep their places. With [done, Ready B, empty,
    /// locked, locked], the result is [B, empty, cleared, locked, locked]. Assumes at least one
    /// unlocked slot exists.
    /// </summary>
    public void MoveQueue()
    {
        List<ItemInCraft> itemInCrafts = craftQueue.Where(item => item.type != ItemInQueueType.Unavailable).ToList();
        for (int i = 0; i < itemInCrafts.Count - 1; i++)
        {
            itemInCrafts[i].itemID = itemInCrafts[i + 1].itemID;
            itemInCrafts[i].timeToCraft = itemInCrafts[i + 1].timeToCraft;
            itemInCrafts[i].countToCraft = itemInCrafts[i + 1].countToCraft;
            itemInCrafts[i].type = itemInCrafts[i + 1].type;
        }
        // The last unlocked slot is emptied, since its contents moved up one place.
        itemInCrafts[itemInCrafts.Count - 1].ClearItem();
    }

    public void AddToReadyItems()
    {
        // An empty head yields nothing.
        if (craftQueue[0].itemID == InventorySlot.noItemId)
        {
            return;
        }
        InventorySlot newSlot = new InventorySlot();
        newSlot.ItemInfo = 
            storage.Items.FirstOrDefault(item => item.Id == craftQueue[0].itemID);
        newSlot.CurrentCount = craftQueue[0].countToCraft;
        // Inventory.Armor is used as a bit mask, so any overlapping armor flag counts; armor and
        // weapons are cast to EquipmentItemInfo and start at full durability.
        if((newSlot.ItemSlotType & Inventory.Armor) != 0 || newSlot.ItemSlotType == InventorySlotType.Weapon)
        {
            newSlot.currentDurability = ((EquipmentItemInfo)newSlot.ItemInfo).maxDurability;
            shoppingManager.AddCraft(newSlot.ItemName, false, newSlot.CurrentCount);
        }
        else
        {
            newSlot.currentDurability = 1;
            shoppingManager.AddCraft(newSlot.ItemName, true, newSlot.CurrentCount);
        }
    }
    
    public void AddReadyItemToInventory(int index)
    {
        // Out-of-range indexes are ignored.
        if (index < 0 || index >= readyItems.Count) return;
        

        OnQueueChangedCall();
    }

    public void OnQueueChangedCall()
    {
        if (OnQueueChanged != null)
            OnQueueChanged();
    }

    IEnumerator RecalculateQueue()
    {
        // Both requests run at once; the loop below waits until each has cleared its handle.
        currnetTimeCor = StartCoroutine(GetCurrnetTime());
        LastTimeCor = StartCoroutine(DownloadLastTime());
        while (currnetTimeCor != null || LastTimeCor != null)
        {
            yield return null;
        }
        TimeSpan elapsed = currnetTime.Subtract(lastPushTime);
        // The absolute value makes a clock that went backwards still count as time passed.
        int timeDifference = (int)Mathf.Abs((float)elapsed.TotalSeconds);

        // Consumes the gap slot by slot. With 90 seconds away, a head at 60 and the next at 50:
        // the head finishes, 30 remain, the next drops to 20 and the loop stops.
        while (timeDifference > 0 && craftQueue.Any(Item => Item.timeToCraft > 0))
        {
            if (craftQueue[0].timeToCraft > timeDifference)
            {
                craftQueue[0].timeToCraft -= timeDifference;
                break;
            }

            timeDifference -= craftQueue[0].timeToCraft;
            craftQueue[0].timeToCraft = 0;
            craftQueue[0].type = ItemInQueueType.Available;
            // AddToReadyItems looks the item up in storage.Items right after.
            storage.LoadData();
            AddToReadyItems();
            MoveQueue();
            OnQueueChangedCall();
        }
    }

    public void LoadReadyItems()
    {
        string data = PlayerPrefs.GetString(readyItemsSaveKey, string.Empty);
        if (data != string.Empty)
        {
            AllSlotData allReadyItems = JsonUtility.FromJson<
                AllSlotData>(data);

            // The fresh slots set the count, so the loop below reads MaxCount saved entries and
            // needs that many in slotsData.
            InitReadyItems();
            storage.LoadData();
          
            if (allReadyItems.slotsData.Length != 0)
            {
                for (int i = 0; i < readyItems.Count; i++)
                {
                    readyItems[i] = JsonUtility.FromJson<InventorySlot>(allReadyItems.slotsData[i].slotInfo);
                    // ItemInfo is linked again by ID from storage, since it is looked up rather
                    // than taken from the slot's own JSON.
                    BaseItemInfo itemInfo = storage.Items.FirstOrDefault(
                        item => item.Id == allReadyItems.slotsData[i].itemID);
                    if (itemInfo != null)
                    {
                        readyItems[i].ItemInfo = itemInfo;
                    }
                }
            }
        }
        else
        {
            InitReadyItems();
        }

        // Empty slots get count and durability zeroed, whatever was loaded.
        for(int i = 0; i < readyItems.Count; i++)
        {
            if(readyItems[i].ItemID == InventorySlot.noItemId)
            {
                readyItems[i].currentDurability = 0;
                readyItems[i].CurrentCount = 0;
            }
        }
    }

    IEnumerator GetCurrnetTime()
    {
        WWW www = new WWW(urlString + "time");
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            // ParseExact throws if the server text is in any other format.
            currnetTime = 
                DateTime.ParseExact(www.text, "yyyy-MM-dd HH:mm:ss", 
                System.Globalization.CultureInfo.InvariantCulture);
        }
        else
        {
            Debug.Log(www.error);
            // As for the last push time, a failed request falls back to the local clock.
            currnetTime = DateTime.Now;
        }

        // A null handle tells RecalculateQueue this request is done.
        currnetTimeCor = null;
    }

    IEnumerator UploadLastTime()
    {
        string url = urlString + "timer/craft";
        WWWForm form = new WWWForm();
        // The form carries only the player's localID; errors are just logged.
        form.AddField("localID", playerStatsSO.playerManager.currentPlayerStats.localID);
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
            Debug.Log(www.error);
    }

    IEnumerator DownloadLastTime()
    {
        // The localID comes from the PlayerManager on this GameObject, while the upload reads it
        // through playerStatsSO.
        string url = urlString + "timer/craft?localID=" + GetComponent<PlayerManager>().currentPlayerStats.localID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            Debug.Log(www.responseCode);
            Debug.Log(www.downloadHandler.text);
            // If both requests fail, both times are local now and the fast-forward is about zero.
            lastPushTime = DateTime.Now;
        }
        else
        {
            lastPushTime = DateTime.ParseExact(www.downloadHandler.text, "yyyy-MM-dd HH:mm:ss",
                System.Globalization.CultureInfo.InvariantCulture);
        }

        LastTimeCor = null;
    }
}
