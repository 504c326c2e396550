/*
 * Runs a crate-opening reel. OnOpen picks the chest, and enabling the panel fills a row of reward
 * slots around one winning slot. A spin, paid by a key or started after an ad, grants the winning
 * reward at once and raises the crate-opened quest event. A coroutine then scrolls the row for
 * three seconds and highlights the winner. When the highlight ends, EndSpinning restores the row
 * and closes the parent panel. Disabling the panel mid-spin ends it the same way. An isSpinning
 * flag keeps the buttons disabled and stops Hide while a spin runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RouletteDisplayer : MonoBehaviour
{
    public RewardsStorage rewardsStorage;
    public ItemsStorage itemsStorage;
    public SpriteAtlasContainer atlases;
    public PlayerStatsSO playerStats;
    public event EventHandler onOpenCrate;

    public Transform rewardsContainer;
    public Button watchButton;
    public Button keyButton;
    public Text keysCount;
    public ScrollRect scrollRect;
    public GameObject shinigPrefab;
    public Coroutine spinCoroutine;
    public AppodealManager appodealManager;

    private ShoppingManager shoppingManager;
    private List<ItemInRewardDisplayer> rewardDisplayers;
    private RewardContainter selectedReward;

    private int  rewardIndex;
    private bool isSpinning;
        
    private Vector3 startLinePos = default(Vector3);

    private void Awake()
    {
        // The row's resting position is cached so EndSpinning can put it back after each scroll.
        startLinePos = scrollRect.content.localPosition;
        shoppingManager = GameObject.FindGameObjectWithTag("GameManager").transform.GetComponent<ShoppingManager>();
        onOpenCrate += playerStats.playerManager.GetComponent<PlotSequenceController>().OnEventCall;
        rewardDisplayers = rewardsContainer.GetComponentsInChildren<ItemInRewardDisplayer>().ToList();
        // The winning slot is the fourth from the end, so 20 slots give index 16.
        rewardIndex = rewardDisplayers.Count - 4;
        for (int i = 0; i < rewardDisplayers.Count; i++)
        {
            rewardDisplayers[i].getSprite += GetItemSprite;
        }
    }

    public void GetReward()
    {
        // The item is matched by the winning slot's itemID. It counts as stackable when its slot
        // type shares any bit with Inventory.StackableSlotType.
        BaseItemInfo itemInfo = itemsStorage.Items.FirstOrDefault(itemInStorage => itemInStorage.Id == rewardDisplayers[rewardIndex].reward.itemID);
        bool stackable = (itemInfo.InventorySlotType & Inventory.StackableSlotType) != 0;
        shoppingManager.AddReward(itemInfo.Name, stackable, rewardDisplayers[rewardIndex].reward.count);
    }

    public void WatchAdAndSpin()
    {
        appodealManager.LootBoxVideo();
    }

    private void OnEnable()
    {
        SetButtonsInteraction();
        keysCount.text = playerStats.playerManager.currentPlayerStats.keyCoin.ToString();
        FillRewards();
    }

    public void UseKeyAndSpin()
    {
        // The key is spent before Spin, so the button check in Spin already sees the lowered
        // count.
        playerStats.playerManager.ChangeKeyCoin(-1);
        Inventory.SendItemEvent(new EventItemInfo
        {
            type = ItemEventType.decome.ToString(),
            itemType = ItemType.collectible.ToString(),
            itemName = "key",
            detail1 = ItemDetail1.chest.ToString(),
            objectName = selectedReward.name,
            count = 1
        });
        keysCount.text = playerStats.playerManager.currentPlayerStats.keyCoin.ToString();
        Spin();
    }

    public void Spin()
    {
        // The flag is set before SetButtonsInteraction so both buttons go off for the whole spin,
        // and Hide refuses to close the panel meanwhile.
        isSpinning = true;
        OnOpenCrate();
        spinCoroutine = StartCoroutine(Spinner());
        SetButtonsInteraction();
        LocReporter.Chests(selectedReward.name, ChestStatus.open.ToString(), ChestSource.quest.ToString(), "Shop");
        // The reward is granted as the spin starts, not when the animation ends, so turning the
        // panel off mid-spin still keeps it.
        GetReward();
    }

    /// <summary>
    /// FillRewards reads selectedReward, so OnOpen must have picked a chest before the panel is
    /// enabled.
    /// </summary>
    public void FillRewards()
    {
        // Only the winning slot gets the chest's real reward. The slots on both sides get random
        // entries from rewardList, filled outward from the winner.
        rewardDisplayers[rewardIndex].Display(selectedReward.GetReward());
        for (int i = rewardIndex - 1; i >= 0; i--)
        {
            rewardDisplayers[i].Display(selectedReward.rewardList[UnityEngine.Random.Range(0, selectedReward.rewardList.Count)]);
            // A repeat of the neighbour nearer the winner undoes the loop's i-- with i++, so the
            // same slot is drawn again. For example, if slot 15 draws slot 16's item, slot 15 is
            // redrawn.
            if (rewardDisplayers[i].reward.itemID == rewardDisplayers[i + 1].reward.itemID)
                i++;
        }

        for (int i = rewardIndex + 1; i < rewardDisplayers.Count; i++)
        {
            rewardDisplayers[i].Display(selectedReward.rewardList[UnityEngine.Random.Range(0, selectedReward.rewardList.Count)]);
            // The rightward mirror of the check above: i-- cancels i++ so a slot matching its left
            // neighbour is redrawn.
            if (rewardDisplayers[i].reward.itemID == rewardDisplayers[i - 1].reward.itemID)
                i--;
        }
    }

    private void OnOpenCrate()
    {
        if (onOpenCrate != null)
            onOpenCrate(this, new QuestEventArgs(1, QuestType.OpenCrate));
    }

    public Sprite GetItemSprite(int id)
    {
        return atlases.GetItemSpriteById(id);
    }

    public IEnumerator Spinner()
    {
        int timeToScroll = 3;
        // The wait below matches the tween's three seconds, so the highlight starts as the scroll
        // stops.
        scrollRect.content.DOLocalMoveX(-1438f, timeToScroll);
        yield return new WaitForSeconds(timeToScroll);
        HighlightWinningItem();
    }

    public void HighlightWinningItem()
    {
        float  animTime  = 0.5f;
        float  animScale = 1.35f;
        int    Loops     = 2;

        GameObject shinig = Instantiate(shinigPrefab , rewardDisplayers[rewardIndex].transform);
        // Being the first child, the shine is drawn behind the winning item's image.
        shinig.transform.SetSiblingIndex(0);

        Transform trans = rewardDisplayers[rewardIndex].ItemImage.transform;
        (shinig.transform as RectTransform).DORotate(new Vector3(0,   0, 360), animTime * Loops * 2, RotateMode.LocalAxisAdd).OnKill(() => { Destroy(shinig.gameObject); });

        DG.Tweening.Sequence sequence = DOTween.Sequence();
        sequence.Append(trans.DOScale(animScale, animTime));
        sequence.Append(trans.DOScale(1, animTime));
        sequence.SetLoops(Loops);
        // Targeting the reel's content lets OnDisable kill the highlight with the scroll.
        sequence.SetTarget(scrollRect.content);
        sequence.OnComplete(() => { EndSpinning(); });
    }

    public void EndSpinning()
    {
        ClearSpininigLine();
        // isSpinning is cleared before Hide runs, otherwise Hide would return without closing the
        // panel.
        isSpinning = false;
        SetButtonsInteraction();
        spinCoroutine = null;
        scrollRect.content.localPosition = startLinePos;
        Hide();
    }

    public void ClearSpininigLine()
    {
        for (int i = 0; i < rewardDisplayers.Count; i++)
        {
            rewardDisplayers[i].OnEnable();
        }
    }

    public void SetButtonsInteraction()
    {
        // The key button needs at least one key, and neither button works during a spin.
        keyButton.interactable   = !isSpinning && playerStats.playerManager.currentPlayerStats.keyCoin > 0;
        watchButton.interactable =  !isSpinning;
    }

    public void OnOpen(string chestName)
    {
        selectedReward = rewardsStorage.rewards.FirstOrDefault(rew => rew.name == chestName);
    }

    public void Hide()
    {
        if (isSpinning)
            return;
        gameObject.transform.parent.gameObject.SetActive(false);
    }

    public void OnDisable()
    {
        // If the screen is turned off mid-spin, the scroll tween or the highlight is killed and the
        // reel reset so reopening does not show a half-scrolled line.
        if (isSpinning)
        {
            scrollRect.content.DOKill(false);
            EndSpinning();
        }
    }
}
