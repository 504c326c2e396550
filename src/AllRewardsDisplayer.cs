/*
 * Drives the crate-opening screen: a row of crate tiles for the player's rewards above a scrolling
 * roulette strip of item slots. Awake wires the tiles and slots to this component's handlers.
 * Picking a tile highlights it and enables the open button. Spin fills every slot from the chosen
 * crate and starts Spinner, which scrolls the strip for three seconds and then grants the item in
 * slot rewardIndex. HighlightWinningItem animates that slot and ends in EndSpinning, which resets
 * the strip. selectedReward, spinCoroutine and isSpinning are shared by these steps, and
 * SetButtonsInteraction reads them to decide whether the open button works.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections;
public class AllRewardsDisplayer : MonoBehaviour
{
    public Transform rewardsContainer;
    public SpriteAtlasContainer atlases;
    public PlotQuestsSO plotQuestsSO;
    public Transform rouletteItemsContainer;
    public Button openCrateButton;
    public Button openWithAdButton;
    public Button openNextButton;
    public ItemsStorage itemsStorage;
    public AppodealManager appodealManager;
    public ItemsInCrateDisplayer itemsInCrateDisplayer;
    public GameObject shinigPrefab;

    [SerializeField]
    public ScrollRect scrollRect;
    private ShoppingManager shoppingManager;
    private List<RewardDisplayer> displayers;
    private List<ItemInRewardDisplayer> spinList;

    private RewardDisplayer selectedReward;

    private Coroutine spinCoroutine;

    private PlayerRewards playerRewards;

    private bool isSpinning;

    private int rewardIndex;

    event EventHandler onOpenCrate;

    private void Awake()
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        playerRewards = player.GetComponent<PlayerRewards>();
        // Each time a chest is removed, every tile is rebuilt from the player's current reward
        // list.
        playerRewards.onChestRemvoe += OnRewardsSizeChange;
        onOpenCrate += player.GetComponent<PlotSequenceController>().OnEventCall;
        spinList = rouletteItemsContainer.GetComponentsInChildren<ItemInRewardDisplayer>().ToList();
        for (int i = 0; i < spinList.Count; i++)
        {
            spinList[i].getSprite += GetItemSprite;
        }
            // The tiles are matched to rewards by this list's hierarchy order, so the first tile
            // shows rewards[0].
            displayers = rewardsContainer.GetComponentsInChildren<RewardDisplayer>().ToList();
        for (int i = 0; i < displayers.Count; i++)
        {
            displayers[i].onClick += OnClick;
            displayers[i].getBoxSprite += GetBoxSprite;
            displayers[i].onPointerUpDown += OnCrateDisplay;
        }
        // The winning slot is the third from the right once the slots are sorted by x; with 10
        // slots that is index 7.
        rewardIndex = spinList.Count - 3;
        SetDisplays();
        shoppingManager = GameObject.FindGameObjectWithTag("GameManager").transform.GetComponent<ShoppingManager>();
    }

    public void OnEnable()
    {
        isSpinning = false;
        if(selectedReward!=null)
            selectedReward.Dehighlight();
        selectedReward = null;
        ActivateOneButton();
        SetButtonsInteraction();
    }
    public void SetDisplays()
    {
        List<RewardController> rewards = playerRewards.rewards;
        for (int i = 0; i < displayers.Count; i++)
        {
            // Reset first so that tiles beyond the reward count show as empty rather than keeping
            // a stale crate.
            displayers[i].Reward = null;
            if (i < rewards.Count)
            {
                displayers[i].Reward = rewards[i];
            }
            displayers[i].Display();
        }
    }

    public void OnRewardsSizeChange(object sender, EventArgs args)
    {
        SetDisplays();
    }
    public void OnClick(object sender, EventArgs args)
    {
        // A non-null spinCoroutine means the strip is still scrolling, so selection changes are
        // ignored until the prize is granted; the open button stays off until EndSpinning.
        if (spinCoroutine != null)
            return;
        if (selectedReward != null)
            selectedReward.Dehighlight();
        selectedReward = sender as RewardDisplayer;
        selectedReward.Highlight();
        ActivateOneButton();
        SetButtonsInteraction();
    }
    public void OnCrateDisplay(object sender, EventArgs args)
    {
        // A press shows the crate's possible contents at the tile's position, and the matching
        // release hides them.
        LongClickEventArgs parserdArgs = args as LongClickEventArgs;
        if (parserdArgs.pressed)
        {
            RewardDisplayer displayer = sender as RewardDisplayer;
            itemsInCrateDisplayer.transform.position = displayer.transform.position;
            itemsInCrateDisplayer.ShowDisplayer();
            itemsInCrateDisplayer.DisplayCrateItems(displayer.Reward.reward);

        }
        else
        {
            itemsInCrateDisplayer.HideDisplayer();
        }
    }

    public Sprite GetBoxSprite(int id)
    {
        return atlases.GetBoxSprite(id);
    }

    public Sprite GetItemSprite(int id)
    {
        return atlases.GetItemSpriteById(id);
    }

    /// <summary>
    /// Raises the open-crate quest event, fills each slot from the selected crate and starts the
    /// scroll. It then takes the crate from the player and redraws its tile.
    /// </summary>
    public void Spin()
    {
        if (onOpenCrate != null)
            onOpenCrate(this, new QuestEventArgs(1, QuestType.OpenCrate));
        openCrateButton.interactable = false;
        for (int i = 0; i < spinList.Count; i++)
        {
            spinList[i].Display(selectedReward.Reward.reward.GetReward());
        }
        spinCoroutine = StartCoroutine(Spinner());
        playerRewards.RemoveReward(selectedReward.Reward);
        selectedReward.Display();
        // StartCoroutine runs Spinner up to its first yield, so isSpinning is already true here
        // and the open button stays off.
        SetButtonsInteraction();
    }

    public void OnWatchWithAdButtonClick()
    {
        appodealManager.LootBoxVideo();
    }

    /// <summary>
    /// Callback for a finished loot-box video; from this point it opens the crate exactly as Spin
    /// does.
    /// </summary>
    public void AfterAdWached()
    {
        Spin();
        ActivateOneButton();
        SetButtonsInteraction();
    }

    /// <summary>
    /// Runs the same strip and scroll as Spin, but raises no quest event and does not remove the
    /// selected crate.
    /// </summary>
    public void SpinWithAd()
    {
        openCrateButton.interactable = false;
        for (int i = 0; i < spinList.Count; i++)
        {
            spinList[i].Display(selectedReward.Reward.reward.GetReward());
        }
        spinCoroutine = StartCoroutine(Spinner());
        ActivateOneButton();
        SetButtonsInteraction();
    }

    public void SpinForFree()
    {

    }

    public IEnumerator Spinner()
    {
        isSpinning = true;
        int timeToScroll = 3;
        // The wait below matches the tween's duration, so the slot positions are final when
        // GetReward sorts them.
        scrollRect.content.DOLocalMoveX(-1448, timeToScroll);
        yield return new WaitForSeconds(timeToScroll);
        // This must run before HighlightWinningItem, because it re-sorts spinList and rewardIndex
        // only refers to the winning slot after that sort.
        GetReward();
        // The prize is granted, so a close during the highlight has nothing left to grant.
        spinCoroutine = null;
        HighlightWinningItem();
    }

    public void HighlightWinningItem()
    {

        // Each loop scales up for 0.5 s and back down for 0.5 s, so 2 loops take 2 s. The spin
        // below uses 0.5 × 2 × 2 = 2 s so both effects end together.
        float halfDuration = 0.5f;
        float size = 1.35f;
        int loops = 2;
        // The glow is parented to the winning slot at sibling index 0, so it draws behind the item
        // image. When its tween is killed, the glow is destroyed.
        var shinig = Instantiate(shinigPrefab, spinList[rewardIndex].transform);
        shinig.transform.SetSiblingIndex(0);
        Transform image = spinList[rewardIndex].ItemImage.transform;
        shinig.transform.DORotate(new Vector3(0, 0, 360), halfDuration *loops * 2, RotateMode.LocalAxisAdd).OnKill(()=> { Destroy(shinig.gameObject); }) ;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(image.DOScale(size, halfDuration));
        sequence.Append(image.DOScale(1, halfDuration));
        sequence.SetLoops(loops);
        // EndSpinning runs only after both scale loops finish, so the open button stays locked
        // through the highlight.
        sequence.OnComplete(() => { EndSpinning(); });
    }

    public void EndSpinning()
    {
        Debug.Log("Ending");
        // Each slot's OnEnable removes any glow clone left under it.
        ClearSpininigLine();
        isSpinning = false;
        SetButtonsInteraction();
        spinCoroutine = null;
        // This puts the strip back at its start so the next spin scrolls the same distance.
        scrollRect.content.localPosition = new Vector3(0, 0, 0);
    }

    public void ClearSpininigLine()
    {
        for (int i = 0; i < spinList.Count; i++)
        {
            spinList[i].OnEnable();
        }
    }

    public void GetReward()
    {
        // Sorting by world x after the scroll makes rewardIndex select a slot by where it sits on
        // screen, not by hierarchy order.
        spinList = spinList.OrderBy(slot => slot.transform.position.x).ToList();
        // The slot's item id is looked up in storage to get the item's name and slot type for the
        // purchase call.
        var itemInStorage = itemsStorage.Items.FirstOrDefault(storedItem => storedItem.Id == spinList[rewardIndex].reward.itemID);
        var isStackable = (itemInStorage.InventorySlotType & Inventory.StackableSlotType) != 0;
        shoppingManager.AddReward(itemInStorage.Name, isStackable, spinList[rewardIndex].reward.count);
    }

    public void ActivateOneButton()
    {
        openCrateButton.gameObject.SetActive(true);
        openWithAdButton.gameObject.SetActive(false);
        openNextButton.gameObject.SetActive(false);
    }

    public void ActivateTwoButtons()
    {
        openCrateButton.gameObject.SetActive(false);
        openWithAdButton.gameObject.SetActive(true);
        openNextButton.gameObject.SetActive(true);
    }

    public void SetButtonsInteraction()
    {
        // Opening is allowed only with a selected crate that has a nonzero count and no spin in
        // progress; a tile left empty by the last crate's removal has no crate.
        if (selectedReward == null || selectedReward.Reward == null || selectedReward.Reward.count == 0 || isSpinning)
            openCrateButton.interactable = false;
        else
            openCrateButton.interactable = true;
    }

    public void OnDisable()
    {
        isSpinning = false;
        // A non-null spinCoroutine means the prize has not been granted yet, so it is granted here
        // when the screen is disabled.
        if (spinCoroutine != null)
            GetReward();
        spinCoroutine = null;
    }
}
