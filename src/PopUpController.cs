/*
 * Shows one shared modal dialog whose title, description, button labels and optional gold cost are
 * set by a family of show methods, each called directly or from a static event hooked up in Start.
 * Every show method turns the dialog on, writes its localized texts and records a PopUpState.
 * ConfirmButton and CanselButton then read that state to pick the action for the choice the player
 * made, and always finish with Close. Close hides the dialog, the two buttons and the coin
 * widgets. Because of this, any show method that does not switch those widgets on itself leaves
 * them hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopUpController : MonoBehaviour {
    [Header("Pop Up")]
    public Transform popUp;

    [Header("Cansel Button")]
    public Transform canselButton;

    public Text cansecButtonText;

    public Transform addsIcon;
    public Image cancelBackGround;

    [Header("Confirm Button")]
    public Transform confirmButton;

    public Text confirmButtonText;

    [Header("Coins")]
    public Transform coinCount;

    public Text coinCountText;
    public Transform coinImage;

    [Header("Description")]
    public Text popUpSubject;

    public Text popUpDescription;

    [Header("Back Ground")]
    public Sprite normalSprite;

    public Sprite videoSprite;

    [Header("Classes")]
    public CraftQueueDisplayer craft;

    public PlayerChestDisplayer playerChest;

    public WorkbenchDisplayer workbenchDisplayer;
    public QuestsControllerDisplayer questsControllerDisplayer;
    public InterfaceControllerSO InterfaceControllerSO;
    public BuildingsDisplayer buildingsDisplayer;
    public LocalizationDictionary localizationDictionary;
    public PlayerStatsSO playerStatsSO;

    /// <summary>
    /// Gold price of refilling power from zero to maximum; AddEnergy charges the missing share of
    /// it, rounded up.
    /// </summary>
    public int goldCoinPriceEnergy = 25;
    /// <summary>
    /// These subject strings are localization keys, not display text: each is passed to both
    /// GetLocalizedValueName (title) and GetLocalizedValueDescription (body).
    /// </summary>
    public string deleteConfirmSubject;

    public string spendGoldConfirmSubject;

    public string noSpaceSubject;

    public string energyGetSubject;

    public string techCoinGetSubject;

    public string goldGetSubject;

    public string exitButtonSubject;
    public string lowLevel;

    public string changeQuestForCoinsSubject;

    public string changeQuestsForFreeSubject;

    public string addGoogleSubject;

    public string removeGoogleSubject;

    public string deleteBuilding;

    public string upgradeWorkbench;

    /// <summary>
    /// Set by AddEnergy and read again by ConfirmButton's EnergyGet branch, so the gold charged is
    /// the amount shown when the dialog opened, not a fresh calculation.
    /// </summary>
    int energyCost = 0;

    /// <summary>
    /// Button label keys, resolved through GetLocalizedValueName whenever a dialog fills in its
    /// buttons.
    /// </summary>
    public string confirmText;

    public string cancelText;

    public string shopText;

    public string okText;

    public string showVideoText;

    /// <summary>
    /// Written by every show method and read by ConfirmButton and CanselButton. Close does not
    /// reset it, so it always holds the most recently opened dialog.
    /// </summary>
    private PopUpState popUpState;

    public TechnologiesDisplay technologiesDisplay;

    public SelectedItemController selectedItemController;

    private SocialLogin socialLogin;
    private GameManager gameManager;
    /// <summary>
    /// The GameManager and SocialLogin components are both looked up on the object with this tag,
    /// so both must sit on that one object.
    /// </summary>
    private string gameManagerTag = "GameManager";

    /// <summary>
    /// Hides the dialog at start-up and resolves the two scene components used by the ExitButton
    /// and Google branches of ConfirmButton.
    /// </summary>
    private void Start() {
        popUp.gameObject.SetActive(false);
        socialLogin = GameObject.FindGameObjectWithTag(gameManagerTag).GetComponent<SocialLogin>();
        gameManager = GameObject.FindGameObjectWithTag(gameManagerTag).GetComponent<GameManager>();

        // These static events can open the dialog without a direct call: no inventory space, the
        // exit button, a failed gold purchase, and the Google add and remove requests from
        // settings.
        Inventory.OnNoSpace += Inventory_OnNoSpace;
        GameManager.OnExitButtonPressed += GameManager_OnExitButton;
        PurchaseManager.OnFailByGoldEvent += AddGold;

        SettingsController.AddGoogleEvent += SettingsController_AddGoogleEvent;
        SettingsController.RemoveGoogleEvent += SettingsController_RemoveGoogleEvent;
    }

    private void SettingsController_RemoveGoogleEvent(object sender, EventArgs e) {
        RemoveGoogleID();
    }

    private void SettingsController_AddGoogleEvent(object sender, EventArgs e) {
        AddGoogleID();
    }

    /// <summary>
    /// Removes exactly the handlers added in Start, so the static events stop referencing this
    /// object once it is destroyed.
    /// </summary>
    private void OnDestroy() {
        Inventory.OnNoSpace -= Inventory_OnNoSpace;
        GameManager.OnExitButtonPressed -= GameManager_OnExitButton;
        PurchaseManager.OnFailByGoldEvent -= AddGold;

        SettingsController.AddGoogleEvent -= SettingsController_AddGoogleEvent;
        SettingsController.RemoveGoogleEvent -= SettingsController_RemoveGoogleEvent;
    }

    /// <summary>
    /// Opens the dialog when a purchase fails for lack of gold. The shopItem argument is not used.
    /// Confirm is labelled with shopText and leads to the gold shop; cancel is labelled with
    /// okText.
    /// </summary>
    private void AddGold(IShopItem shopItem) {
        popUp.gameObject.SetActive(true);
        popUpState = PopUpState.GoldGet;
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(goldGetSubject);
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(goldGetSubject);
        confirmButton.gameObject.SetActive(true);
        confirmButtonText.text = localizationDictionary.GetLocalizedValueName(shopText);
        coinCount.gameObject.SetActive(false);
        canselButton.gameObject.SetActive(true);
        cancelBackGround.sprite = normalSprite;
        cansecButtonText.text = localizationDictionary.GetLocalizedValueName(okText);
        // Forces the confirm button's layout to recalculate now, so its new label fits the button.
        // The cast requires confirmButton to be a RectTransform.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)confirmButton);
    }

    /// <summary>
    /// A message-only dialog: it switches on confirm but not cancel or the coin widgets. Confirming
    /// only closes it, because NoSpace has an empty case.
    /// </summary>
    public void Inventory_OnNoSpace() {
        popUp.gameObject.SetActive(true);

        popUpState = PopUpState.NoSpace;
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(noSpaceSubject);
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(noSpaceSubject);
        confirmButton.gameObject.SetActive(true);
        confirmButtonText.text = localizationDictionary.GetLocalizedValueName(confirmText);
    }

    /// <summary>
    /// Confirming this dialog quits through gameManager.AppQuit. No cancel button is switched on
    /// here.
    /// </summary>
    private void GameManager_OnExitButton() {
        popUp.gameObject.SetActive(true);

        popUpState = PopUpState.ExitButton;
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(exitButtonSubject);
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(exitButtonSubject);
        confirmButton.gameObject.SetActive(true);
        confirmButtonText.text = localizationDictionary.GetLocalizedValueName(confirmText);
    }

    /// <summary>
    /// Offers a full power refill for gold, with the cancel button turned into a video option.
    /// Everything past the texts runs only while current power is below maximum.
    /// </summary>
    public void AddEnergy() {
        popUp.gameObject.SetActive(true);

        popUpState = PopUpState.EnergyGet;
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(energyGetSubject);
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(energyGetSubject);
        if (playerStatsSO.playerManager.currentPlayerStats.playerCurrentPower < playerStatsSO.playerManager.currentPlayerStats.playerMaximumPower) {
            // Cost is the missing fraction of maximum times goldCoinPriceEnergy, rounded up. For
            // example, with max 100, current 40 and price 25: 60*25/100 = 15. With current 99:
            // 25/100 = 0.25, which rounds up to 1.
            energyCost = Mathf.CeilToInt((float)((playerStatsSO.playerManager.currentPlayerStats.playerMaximumPower - playerStatsSO.playerManager.currentPlayerStats.playerCurrentPower) * goldCoinPriceEnergy) / (float)playerStatsSO.playerManager.currentPlayerStats.playerMaximumPower);
            // Here the player may spend exactly the gold they hold, as in the spend dialogs.
            if (energyCost <= playerStatsSO.playerManager.currentPlayerStats.goldCoin) {
                confirmButton.gameObject.SetActive(true);
                confirmButtonText.text = localizationDictionary.GetLocalizedValueName(confirmText);
                coinCount.gameObject.SetActive(true);
                coinCountText.text = energyCost.ToString();
                coinImage.gameObject.SetActive(true);
                LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)confirmButton);
            }
            // The cancel button is still offered when gold is short. Its video sprite and
            // showVideoText label send CanselButton's EnergyGet branch to the video call.
            canselButton.gameObject.SetActive(true);
            cancelBackGround.sprite = videoSprite;
            cansecButtonText.text = localizationDictionary.GetLocalizedValueName(showVideoText);
        }
    }

    /// <summary>
    /// Offers the gold shop; confirming calls ShowShopGoldPannel on an InterfaceController
    /// component on this same object.
    /// </summary>
    public void AddTechCoin() {
        popUp.gameObject.SetActive(true);

        popUpState = PopUpState.TechCoinGet;
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(techCoinGetSubject);
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(techCoinGetSubject);
        confirmButton.gameObject.SetActive(true);
        confirmButtonText.text = localizationDictionary.GetLocalizedValueName(shopText);
        coinCount.gameObject.SetActive(false);
        canselButton.gameObject.SetActive(true);
        cancelBackGround.sprite = normalSprite;
        cansecButtonText.text = localizationDictionary.GetLocalizedValueName(okText);
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)confirmButton);
    }

    /// <summary>
    /// One of five gold-spend confirmations that share this layout and differ only in PopUpState
    /// and subject key. The _gold argument is only displayed; the charge happens elsewhere, after
    /// ConfirmButton calls ImmediatlyBuildConfirmed.
    /// </summary>
    public void Build(int _gold) {
        popUp.gameObject.SetActive(true);

        popUpState = PopUpState.SpendBuildingConfirm;
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(spendGoldConfirmSubject);
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(spendGoldConfirmSubject);
        // Buttons and cost appear only if the player holds at least _gold. For example, 30 gold
        // passes for a cost of 30 but not for 31; when gold is short, only the texts are shown.
        if (playerStatsSO.playerManager.currentPlayerStats.goldCoin >= _gold) {
            confirmButton.gameObject.SetActive(true);
            confirmButtonText.text = localizationDictionary.GetLocalizedValueName(confirmText);
            coinCount.gameObject.SetActive(true);
            coinCountText.text = _gold.ToString();
            coinImage.gameObject.SetActive(true);
            cancelBackGround.sprite = normalSprite;
            canselButton.gameObject.SetActive(true);
            cansecButtonText.text = localizationDictionary.GetLocalizedValueName(cancelText);
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)confirmButton);
        }
    }

    /// <summary>
    /// Confirming calls OnSkipButtonClick on either the craft queue or the workbench displayer;
    /// ConfirmButton chooses which.
    /// </summary>
    public void Craft(int _gold) {
        popUp.gameObject.SetActive(true);

        popUpState = PopUpState.SpendCraftConfirm;
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(spendGoldConfirmSubject);
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(spendGoldConfirmSubject);
        if (playerStatsSO.playerManager.currentPlayerStats.goldCoin >= _gold) {
            confirmButton.gameObject.SetActive(true);
            confirmButtonText.text = localizationDictionary.GetLocalizedValueName(confirmText);
            coinCount.gameObject.SetActive(true);
            coinCountText.text = _gold.ToString();
            coinImage.gameObject.SetActive(true);
            canselButton.gameObject.SetActive(true);
            cancelBackGround.sprite = normalSprite;
            cansecButtonText.text = localizationDictionary.GetLocalizedValueName(cancelText);
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)confirmButton);
        }
    }

    /// <summary>
    /// Confirming calls craft.ConfirmBuy.
    /// </summary>
    public void BuyCraftSlot(int _gold) {
        popUp.gameObject.SetActive(true);

        popUpState = PopUpState.BuyCraftSlot;
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(spendGoldConfirmSubject);
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(spendGoldConfirmSubject);
        if (playerStatsSO.playerManager.currentPlayerStats.goldCoin >= _gold) {
            confirmButton.gameObject.SetActive(true);
            confirmButtonText.text = localizationDictionary.GetLocalizedValueName(confirmText);
            coinCount.gameObject.SetActive(true);
            coinCountText.text = _gold.ToString();
            coinImage.gameObject.SetActive(true);
            canselButton.gameObject.SetActive(true);
            cancelBackGround.sprite = normalSprite;
            cansecButtonText.text = localizationDictionary.GetLocalizedValueName(cancelText);
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)confirmButton);
        }
    }

    /// <summary>
    /// Confirming calls playerChest.BuySlots.
    /// </summary>
    public void BuyChestSlots(int _gold) {
        popUp.gameObject.SetActive(true);

        popUpState = PopUpState.BuyChestSlots;
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(spendGoldConfirmSubject);
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(spendGoldConfirmSubject);
        if (playerStatsSO.playerManager.currentPlayerStats.goldCoin >= _gold) {
            confirmButton.gameObject.SetActive(true);
            confirmButtonText.text = localizationDictionary.GetLocalizedValueName(confirmText);
            coinCount.gameObject.SetActive(true);
            coinCountText.text = _gold.ToString();
            coinImage.gameObject.SetActive(true);
            canselButton.gameObject.SetActive(true);
            cancelBackGround.sprite = normalSprite;
            cansecButtonText.text = localizationDictionary.GetLocalizedValueName(cancelText);
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)confirmButton);
        }
    }

    /// <summary>
    /// The _gold shown here is only displayed. When confirmed, the amount deducted is
    /// questsControllerDisplayer.changeQuestPrice, read at that moment.
    /// </summary>
    public void ChangeQuestsForCoins(int _gold) {
        popUp.gameObject.SetActive(true);

        popUpState = PopUpState.ChangeQuestForCoins;
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(changeQuestForCoinsSubject);
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(changeQuestForCoinsSubject);
        if (playerStatsSO.playerManager.currentPlayerStats.goldCoin >= _gold) {
            confirmButton.gameObject.SetActive(true);
            confirmButtonText.text = localizationDictionary.GetLocalizedValueName(confirmText);
            coinCount.gameObject.SetActive(true);
            coinCountText.text = _gold.ToString();
            coinImage.gameObject.SetActive(true);
            canselButton.gameObject.SetActive(true);
            cancelBackGround.sprite = normalSprite;
            cansecButtonText.text = localizationDictionary.GetLocalizedValueName(cancelText);
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)confirmButton);
        }
    }

    /// <summary>
    /// The free variant of the quest swap: there is no gold check, and the coin widgets are hidden.
    /// </summary>
    public void ChangeQuestsForFree() {
        popUp.gameObject.SetActive(true);

        popUpState = PopUpState.ChangeQuestForFree;
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(changeQuestsForFreeSubject);
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(changeQuestsForFreeSubject);
        confirmButton.gameObject.SetActive(true);
        confirmButtonText.text = localizationDictionary.GetLocalizedValueName(confirmText);
        coinCount.gameObject.SetActive(false);
        // This text is written while its widget is hidden, so the player does not see it.
        coinCountText.text = "-1";
        coinImage.gameObject.SetActive(false);
        canselButton.gameObject.SetActive(true);
        cancelBackGround.sprite = normalSprite;
        cansecButtonText.text = localizationDictionary.GetLocalizedValueName(cancelText);
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)confirmButton);
    }

    /// <summary>
    /// Confirming calls selectedItemController.DeleteSelectedItemConfirmed. Neither this nor the
    /// next three dialogs shows a cost, and none forces a layout rebuild.
    /// </summary>
    public void DeleteItem() {
        popUp.gameObject.SetActive(true);

        popUpState = PopUpState.DeleteConfirm;
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(deleteConfirmSubject);
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(deleteConfirmSubject);
        confirmButton.gameObject.SetActive(true);
        confirmButtonText.text = localizationDictionary.GetLocalizedValueName(confirmText);
        canselButton.gameObject.SetActive(true);
        cancelBackGround.sprite = normalSprite;
        cansecButtonText.text = localizationDictionary.GetLocalizedValueName(cancelText);
    }

    /// <summary>
    /// Confirming calls buildingsDisplayer.Delete.
    /// </summary>
    public void DeleteBulding() {
        popUp.gameObject.SetActive(true);

        popUpState = PopUpState.DeleteBuild;
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(deleteBuilding);
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(deleteBuilding);
        confirmButton.gameObject.SetActive(true);
        confirmButtonText.text = localizationDictionary.GetLocalizedValueName(confirmText);
        canselButton.gameObject.SetActive(true);
        cancelBackGround.sprite = normalSprite;
        cansecButtonText.text = localizationDictionary.GetLocalizedValueName(cancelText);
    }

    /// <summary>
    /// Opened directly or through SettingsController.AddGoogleEvent; confirming calls
    /// socialLogin.TryConnectToGoogle.
    /// </summary>
    public void AddGoogleID() {
        popUp.gameObject.SetActive(true);

        popUpState = PopUpState.AddGoogleID;
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(addGoogleSubject);
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(addGoogleSubject);
        confirmButton.gameObject.SetActive(true);
        confirmButtonText.text = localizationDictionary.GetLocalizedValueName(confirmText);
        canselButton.gameObject.SetActive(true);
        cancelBackGround.sprite = normalSprite;
        cansecButtonText.text = localizationDictionary.GetLocalizedValueName(cancelText);
    }

    /// <summary>
    /// Opened directly or through SettingsController.RemoveGoogleEvent; confirming calls
    /// socialLogin.DissconnectFromGoogle.
    /// </summary>
    public void RemoveGoogleID() {
        popUp.gameObject.SetActive(true);

        popUpState = PopUpState.RemoveGoogleID;
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(removeGoogleSubject);
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(removeGoogleSubject);
        confirmButton.gameObject.SetActive(true);
        confirmButtonText.text = localizationDictionary.GetLocalizedValueName(confirmText);
        canselButton.gameObject.SetActive(true);
        cancelBackGround.sprite = normalSprite;
        cansecButtonText.text = localizationDictionary.GetLocalizedValueName(cancelText);
    }

    /// <summary>
    /// LowLevel has no case in ConfirmButton or CanselButton, so confirming this dialog only closes
    /// it.
    /// </summary>
    public void LowLevel(int level) {
        popUp.gameObject.SetActive(true);

        popUpState = PopUpState.LowLevel;
        // The required level is appended after a space; for level 5 the title becomes the
        // localized name followed by " 5".
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(lowLevel) + " " + level.ToString();
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(lowLevel);
        confirmButton.gameObject.SetActive(true);
        confirmButtonText.text = localizationDictionary.GetLocalizedValueName(confirmText);
    }

    /// <summary>
    /// Records the LowLevel state, so confirming takes no action beyond Close.
    /// </summary>
    public void UpgradeWorkbench() {
        popUp.gameObject.SetActive(true);

        popUpState = PopUpState.LowLevel;
        popUpSubject.text = localizationDictionary.GetLocalizedValueName(upgradeWorkbench);
        popUpDescription.text = localizationDictionary.GetLocalizedValueDescription(upgradeWorkbench);
        confirmButton.gameObject.SetActive(true);
        confirmButtonText.text = localizationDictionary.GetLocalizedValueName(confirmText);
    }

    /// <summary>
    /// Runs the action for the recorded dialog and then always closes it. States with no case, or
    /// an empty case, just close.
    /// </summary>
    public void ConfirmButton() {
        switch (popUpState) {
            case PopUpState.DeleteConfirm:
                selectedItemController.DeleteSelectedItemConfirmed();
                break;

            case PopUpState.SpendBuildingConfirm:
                technologiesDisplay.ImmediatlyBuildConfirmed();
                break;

            case PopUpState.SpendCraftConfirm:
                // The craft queue and the workbench both ask through Craft; the open one asked.
                if (craft != null && craft.isActiveAndEnabled)
                    craft.OnSkipButtonClick();
                else
                    workbenchDisplayer.OnSkipButtonClick();
                break;

            case PopUpState.NoSpace:
                break;

            case PopUpState.EnergyGet:
                // Passes the negative of the missing power; for example, max 100 and current 40
                // give -60. Gold is then reduced by the energyCost computed when the dialog
                // opened.
                playerStatsSO.playerManager.ChangePlayerPower(-1 * (playerStatsSO.playerManager.currentPlayerStats.playerMaximumPower - playerStatsSO.playerManager.currentPlayerStats.playerCurrentPower));
                playerStatsSO.ChangeGoldCoin(-1 * energyCost);
                // Reports the gold spent on energy, using the same energyCost value that was just
                // deducted.
                LocReporter.Gold("decome", "energy", string.Empty, string.Empty, energyCost);
                break;

            case PopUpState.TechCoinGet:
                // Gets the InterfaceController from this GameObject, whereas the GoldGet case
                // reaches it through InterfaceControllerSO.
                GetComponent<InterfaceController>().ShowShopGoldPannel();
                break;

            case PopUpState.BuyCraftSlot:
                craft.ConfirmBuy();
                break;

            case PopUpState.BuyChestSlots:
                playerChest.BuySlots();
                break;

            case PopUpState.ExitButton:
                gameManager.AppQuit();
                break;

            case PopUpState.ChangeQuestForFree:
                questsControllerDisplayer.ChangeCurrentQuest();
                break;

            case PopUpState.GoldGet:
                InterfaceControllerSO.interfaceController.ShowShopGoldPannel();
                break;

            case PopUpState.ChangeQuestForCoins:
                questsControllerDisplayer.ChangeCurrentQuest();
                // The quest is swapped first, and the gold is then deducted through playerManager
                // rather than playerStatsSO.
                playerStatsSO.playerManager.ChangeGoldCoin(-questsControllerDisplayer.changeQuestPrice);
                break;

            case PopUpState.AddGoogleID:
                socialLogin.TryConnectToGoogle();
                break;

            case PopUpState.RemoveGoogleID:
                socialLogin.DissconnectFromGoogle();
                break;

            case PopUpState.DeleteBuild:
                buildingsDisplayer.Delete();
                break;

            case PopUpState.UpgradeWorkbench:
                break;
        }
        // Runs after every branch, so no confirm action can leave the dialog open.
        Close();
    }

    /// <summary>
    /// Only EnergyGet does something on cancel: it starts the energy video through the
    /// AppodealManager component on this GameObject. Every other state just closes.
    /// </summary>
    public void CanselButton() {
        switch (popUpState) {
            case PopUpState.DeleteConfirm:
                break;

            case PopUpState.SpendBuildingConfirm:
                break;

            case PopUpState.SpendCraftConfirm:
                break;

            case PopUpState.NoSpace:
                break;

            case PopUpState.EnergyGet:
                GetComponent<AppodealManager>().EnergyVideo();
                break;

            case PopUpState.TechCoinGet:
                break;
        }
        Close();
    }

    /// <summary>
    /// Hides the dialog and resets the buttons and coin widgets to hidden, giving each show method
    /// a clean start. Texts, sprites and popUpState are left as they were.
    /// </summary>
    public void Close() {
        popUp.gameObject.SetActive(false);
        confirmButton.gameObject.SetActive(false);
        coinImage.gameObject.SetActive(false);
        canselButton.gameObject.SetActive(false);
        coinCount.gameObject.SetActive(false);
    }
}
