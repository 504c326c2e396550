/*
 * Shows the crafting queue of the controller published on the shared asset: the head slot with its
 * sprite, remaining time, count and a coin-priced skip button, plus the other slots in child
 * displayers. It subscribes to the controller's change event in Awake and redraws on each
 * notification while active. It also lets the player buy the next locked slot and pay to skip the
 * current craft.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CraftQueueDisplayer : MonoBehaviour
{
    public CraftQueueControllerSO craftQueue;
    public RightTime rightTime;

    public SpriteAtlasContainer atlases;
    public Transform queueContainer;

    public Image currentItem;
    public Text timerText;
    public Text countText;
    public Transform skipButton;
    public Text skipPriceText;
    public Text PlayerCoins;

    public PopUpController popUpController;
    /// <summary>
    /// Remaining seconds covered by one coin in CalculateSkipPrice.
    /// </summary>
    [Range(1, 1000)]
    public int secondsPerCoin = 1;
    /// <summary>
    /// Slot picked in BuyQueueSlot, held until ConfirmBuy.
    /// </summary>
    ItemInCraftDisplayer itemToBuy;

    [HideInInspector]
    public List<ItemInCraftDisplayer> queue;
    [HideInInspector]
    public List<BaseInventoryItemView> readyItems;
    private PlayerManager playerManager;

    public void Awake()
    {
        playerManager = craftQueue.queueController.GetComponent<PlayerManager>();
        queue = queueContainer.GetComponentsInChildren<ItemInCraftDisplayer>().ToList();
        // Child i-1 is bound to queue slot i, since slot 0 is shown separately; this needs at
        // least Count-1 child displayers. They share the ItemInCraft objects, and MoveQueue copies
        // fields rather than swapping objects, so shifts show up without rebinding.
        for (int i = 1; i < craftQueue.queueController.craftQueue.Count; i++)
        {
            queue[i-1].ItemInCraft = craftQueue.queueController.craftQueue[i];
            queue[i-1].DisplayItem();
            queue[i-1].clickEvent += BuyQueueSlot;
        }
        craftQueue.queueController.OnQueueChanged += OnQueueChanged;
        DisplayCurrentItem();
        DisplayOtherItems();
    }

    public void OnEnable()
    {
    }

    public void DisplayPlayerCoins()
    {
        PlayerCoins.text = playerManager.currentPlayerStats.goldCoin.ToString();
    }

    public void DisplayCurrentItem()
    {
        // An empty head hides the whole current-item area.
        if (craftQueue.queueController.craftQueue[0].itemID != InventorySlot.noItemId)
        {
            skipButton.gameObject.SetActive(true);
            SetSkipButton();

            currentItem.gameObject.SetActive(true);
            timerText.gameObject.SetActive(true);
            countText.gameObject.SetActive(true);

            currentItem.sprite = atlases.GetItemSpriteById(craftQueue.queueController.craftQueue[0].itemID);
            timerText.text = rightTime.ToReadableString(craftQueue.queueController.craftQueue[0].timeToCraft);
            countText.text = craftQueue.queueController.craftQueue[0].countToCraft.ToString();
        }
        else
        {
            skipButton.gameObject.SetActive(false);
            currentItem.gameObject.SetActive(false);
            timerText.gameObject.SetActive(false);
            countText.gameObject.SetActive(false);
        }
    }

    public void SetSkipButton()
    {
        int playerCoins = playerManager.currentPlayerStats.goldCoin;
        int skipPrice = CalculateSkipPrice();
        // The button is usable only when the player can afford the price.
        skipButton.GetComponent<Button>().interactable = playerCoins >= skipPrice;
        skipPriceText.text = skipPrice.ToString();
    }

    /// <summary>
    /// Rounds up: 125 seconds with secondsPerCoin 60 gives 3 coins, and 0 seconds gives 0.
    /// </summary>
    public int CalculateSkipPrice()
    {
        int seconds = craftQueue.queueController.craftQueue[0].timeToCraft;
        int coins = 0;
        while (seconds > 0)
        {
            coins++;
            seconds -= secondsPerCoin;
        }
        return coins; 
    }

    public void DisplayOtherItems()
    {
        for (int i = 0; i < queue.Count; i++)
        {
            queue[i].ItemImage.sprite = atlases.GetItemSpriteById(queue[i].ItemInCraft.itemID);
            queue[i].DisplayItem();
        }
    }

    public void OnQueueChanged()
    {
        // Inactive displays skip the redraw.
        if (!gameObject.activeInHierarchy) return;
        DisplayOtherItems();
        DisplayCurrentItem();

    }

    public void ShowPopUp()
    {
        popUpController.Craft(CalculateSkipPrice());
    }

    public void OnSkipButtonClick()
    {
        // An empty head or one already at zero has nothing to skip.
        if (craftQueue.queueController.craftQueue[0].itemID == InventorySlot.noItemId
            || craftQueue.queueController.craftQueue[0].timeToCraft == 0) return; 

        playerManager.ChangeGoldCoin(-CalculateSkipPrice());
        // StartCraftItem's countdown loop sees zero on its next check and finishes the craft.
        craftQueue.queueController.craftQueue[0].timeToCraft = 0;
    }

    public void BuyQueueSlot(object sender, EventArgs args)
    {
        // Whichever slot was clicked, the first locked one is offered, so slots unlock in order.
        var firstLocked = queue.FirstOrDefault(cr => cr.ItemInCraft.type == ItemInQueueType.Unavailable);
        itemToBuy = firstLocked;
        popUpController.BuyCraftSlot(firstLocked.ItemInCraft.coinCost);
    }

    public void ConfirmBuy()
    {
        if (itemToBuy != null)
        {
            craftQueue.queueController.playerStatsSO.ChangeGoldCoin(-itemToBuy.ItemInCraft.coinCost);
            // An open slot can be filled by AddToCraft and takes part in MoveQueue.
            itemToBuy.ItemInCraft.type = ItemInQueueType.Available;
            itemToBuy.DisplayItem();
        }
    }
}
