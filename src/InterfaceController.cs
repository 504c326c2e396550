/*
 * Drives the game's full-screen menus: views that pair the bag with a second item panel, plus
 * quest, diary, craft, technology, shop, settings, global map, loading, building and death
 * screens. Each Show method follows one pattern. The first call from gameplay runs
 * InventoryZoomIn, and later calls run SlideScreen on the panels being brought in. ClosePanel then
 * hides everything, and the method re-enables backDeffInterface and its own panels, records item
 * cell types in menuState, highlights a top button and updates sound and currency display.
 * deffaultOpened, currentWindow, prevWindow, slideCoroutine and panelsToSlide are the shared state
 * tying these steps together, and CloseButton runs InventoryZoomOut to return to the map or the
 * main interface.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The declaration order of these values matters because SlideScreen compares their integer values
/// to choose the slide direction. Reordering or inserting members changes which side panels enter
/// from. Deffault is 0, so no move into it can count as moving to a higher value.
/// </summary>
public enum OpenedWindow
{
    Deffault, InventoryPanel, QuestPanel, CraftPanel, TechPanel, ShopPanel, SettingsPanel
}

public class InterfaceController : MonoBehaviour
{
    /// <summary>
    /// Scriptable object through which other code reaches this controller; Awake stores this
    /// instance in it.
    /// </summary>
    public InterfaceControllerSO ICSO;

    /// <summary>
    /// Receives the item cell types of the left and right panels whenever a bag-based view opens.
    /// </summary>
    public DeffaultMenuState menuState;

    public ScenesManager scenesManager;

    public Transform mainGameInterface;
    public Transform backDeffInterface;


    public Transform equipment;
    public Transform inventory;

    public Transform box;
    public Transform restorableObject;
    public Transform repairObject;

    public Transform craftPannel;
    public Transform technologiesPanel;
    public Transform settingsPanel;

    public Transform globalMapInterface;
    public Transform globalMapOverInterface;
    public Transform mapButton;
    public Transform globalMapPathes;

    public Transform loadingNewScene;

    public Transform closeButton;

    public Transform playerChestTransform;
    public Transform shipChestTransform;


    public Transform shopPanel;

    public Transform questsPannel;

    public Transform playerLootPannel;

    public Transform workbenchPannel;

    public Transform buildingsPannel;

    public SelectedButtonController topButtons;


    public Transform deathScreen;
    public Transform dieTextString;
    public Text dieText;
    public PlayerStatsSO playerStatsSO;
    public LocalizationDictionary localizationDictionary;
    /// <summary>
    /// Appended to the killer key from playerStatsSO to form the localization key shown on the
    /// death screen.
    /// </summary>
    private string dieSuffix = "_dead_you_dead";

    /// <summary>
    /// Length of the zoom in seconds of fixed time, because the coroutines add Time.fixedDeltaTime
    /// once per WaitForFixedUpdate.
    /// </summary>
    public float zoomTimer = 0.1f;
    /// <summary>
    /// Length of a panel slide in the same fixed-step seconds; with 0.3 here and a fixed step of
    /// 0.02 the slide loop runs about 16 times.
    /// </summary>
    public float slideTimer = 0.3f;

    private InterfaceCameraController cameraController;
    private InterfaceSoundManager soundManager;
    /// <summary>
    /// True while the menu is open; it decides between zooming the whole menu in and sliding
    /// individual panels.
    /// </summary>
    private bool deffaultOpened;


    private Vector3 normalScale = new Vector3(1f, 1f, 1f);
    /// <summary>
    /// Scale the menu starts from when zooming in and shrinks to when zooming out.
    /// </summary>
    public Vector3 smallScale = new Vector3(0.75f, 0.75f, 0.75f);

    /// <summary>
    /// Handle of the running SlideScreen, or null when none is running. Show methods treat a
    /// non-null handle as busy and drop the request.
    /// </summary>
    private Coroutine slideCoroutine;

    /// <summary>
    /// SlideScreen compares currentWindow with prevWindow to pick the direction of the next slide.
    /// </summary>
    private OpenedWindow currentWindow = OpenedWindow.Deffault;
    private OpenedWindow prevWindow = OpenedWindow.Deffault;

    /// <summary>
    /// Although they are public, anchoredQuest and anchoredShop are overwritten in Awake, like the
    /// private anchors below, with the RectTransform of the matching panel.
    /// </summary>
    public RectTransform anchoredQuest;
    public RectTransform anchoredShop;
    private RectTransform anchoredTech;
    private RectTransform anchoredCraft;
    private RectTransform anchoredInventory;
    private RectTransform anchoredEquipment;
    private RectTransform anchoredChest;
    private RectTransform anchoredRestorable;
    private RectTransform anchoredRepair;
    private RectTransform anchoredBox;
    private RectTransform anchoredPlayerLoot;

    /// <summary>
    /// Panels the next SlideScreen moves; a Show method fills it just before starting the
    /// coroutine.
    /// </summary>
    private List<RectTransform> panelsToSlide = new List<RectTransform>();

    public CurrenciesController currenciesController;

    /// <summary>
    /// Registers this controller with ICSO and caches the sound and camera components on this
    /// object. It also caches the RectTransforms of the slidable panels, so each referenced panel
    /// must be assigned before the scene starts.
    /// </summary>
    private void Awake()
    {
        ICSO.interfaceController = this;
        soundManager = gameObject.GetComponent<InterfaceSoundManager>();
        cameraController = GetComponent<InterfaceCameraController>();

        anchoredQuest = questsPannel.gameObject.GetComponent<RectTransform>();
        anchoredShop = shopPanel.gameObject.GetComponent<RectTransform>();
        anchoredTech = technologiesPanel.gameObject.GetComponent<RectTransform>();
        anchoredCraft = craftPannel.gameObject.GetComponent<RectTransform>();
        anchoredInventory = inventory.gameObject.GetComponent<RectTransform>();
        anchoredEquipment = equipment.gameObject.GetComponent<RectTransform>();
        anchoredChest = playerChestTransform.gameObject.GetComponent<RectTransform>();
        anchoredRestorable = restorableObject.gameObject.GetComponent<RectTransform>();
        anchoredRepair = repairObject.gameObject.GetComponent<RectTransform>();
        anchoredBox = box.gameObject.GetComponent<RectTransform>();
        anchoredPlayerLoot = playerLootPannel.gameObject.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Hides the menu background, the global map, the building panel and the main gameplay
    /// interface; ShowMainUI differs only in switching the main interface on.
    /// </summary>
    public void HideUI()
    {
        backDeffInterface.gameObject.SetActive(false);
        globalMapInterface.gameObject.SetActive(false);
        buildingsPannel.gameObject.SetActive(false);
        mainGameInterface.gameObject.SetActive(false);

    }

    public void ShowMainUI()
    {
        backDeffInterface.gameObject.SetActive(false);
        globalMapInterface.gameObject.SetActive(false);
        buildingsPannel.gameObject.SetActive(false);
        mainGameInterface.gameObject.SetActive(true);
    }

    public void ShowInventory()
    {
        // The first panel opened from gameplay zooms the whole menu in. After that, switching
        // between panels slides them instead. deffaultOpened is reset in InventoryZoomOut and
        // ShowDieScreen.
        if (deffaultOpened == false)
        {
            StartCoroutine(InventoryZoomIn());
            deffaultOpened = true;
        }
        else
        {
            // Ignores the request while a slide is running or the inventory is already showing.
            // Starting a second slide would add more anchors to the shared panelsToSlide list
            // while the running coroutine is iterating over it.
            if (slideCoroutine != null || currentWindow == OpenedWindow.InventoryPanel) return;
            // Equipment and inventory slide together because this view shows both side by side.
            panelsToSlide.Add(anchoredEquipment);
            panelsToSlide.Add(anchoredInventory);
            prevWindow = currentWindow;
            currentWindow = OpenedWindow.InventoryPanel;
            slideCoroutine = StartCoroutine(SlideScreen(panelsToSlide));
        }

        // ClosePanel also turns off backDeffInterface, so it must run before the target panels are
        // enabled, and the background is switched back on afterwards. Clearing the shop's
        // coin-page flag stops ShowShopGoldPannel from ignoring its next call.
        ClosePanel();
        shopPanel.gameObject.GetComponent<ShopDisplay>().isCoinPage = false;

        // The inventory view is the only one here that switches the camera to its no-player mode.
        cameraController.ShowNoPlayerMode();
        globalMapOverInterface.gameObject.SetActive(false);
        mapButton.gameObject.SetActive(false);
        globalMapPathes.gameObject.SetActive(false);

        backDeffInterface.gameObject.SetActive(true);

        equipment.gameObject.SetActive(true);

        menuState.rightPanel = ItemCellType.Equipmant;

        inventory.gameObject.SetActive(true);

        menuState.leftPanel = ItemCellType.Bag;

        // Top button indices used in this class: 0 settings, 1 shop, 2 quests, diary and
        // technologies, 3 craft, 4 every bag-based view.
        topButtons.SelectByIndex(4);

        soundManager.OpenInventory();

        currenciesController.ShowInventory();
    }

    public void ShowPlayerLoot()
    {
        // Bag-plus-second-panel views have no same-window check and record the window as Deffault.
        // Since Deffault has the lowest value, SlideScreen always uses multiplier -1 for them; for
        // example, from QuestPanel (2) to Deffault (0) the panels start at x = -3600.
        if (deffaultOpened == false)
        {
            StartCoroutine(InventoryZoomIn());
            deffaultOpened = true;
        }
        else
        {
            // A call made while a slide is running returns before any panel changes, so nothing at
            // all happens for that click.
            if (slideCoroutine != null) return;
            panelsToSlide.Add(anchoredInventory);
            panelsToSlide.Add(anchoredPlayerLoot);
            prevWindow = currentWindow;
            currentWindow = OpenedWindow.Deffault;
            slideCoroutine = StartCoroutine(SlideScreen(panelsToSlide));
        }

        ClosePanel();
        shopPanel.gameObject.GetComponent<ShopDisplay>().isCoinPage = false;

        globalMapOverInterface.gameObject.SetActive(false);
        mapButton.gameObject.SetActive(false);
        globalMapPathes.gameObject.SetActive(false);

        backDeffInterface.gameObject.SetActive(true);

        inventory.gameObject.SetActive(true);

        menuState.leftPanel = ItemCellType.Bag;

        playerLootPannel.gameObject.SetActive(true);

        menuState.rightPanel = ItemCellType.PlayerLoot;

        topButtons.SelectByIndex(4);

        soundManager.OpenBox();

        currenciesController.ShowInventory();
    }

    public void ShowQuestPannel()
    {
        if (deffaultOpened == false)
        {
            StartCoroutine(InventoryZoomIn());
            deffaultOpened = true;
        }
        else
        {
            if (slideCoroutine != null || currentWindow == OpenedWindow.QuestPanel) return;
            panelsToSlide.Add(anchoredQuest);
            prevWindow = currentWindow;
            currentWindow = OpenedWindow.QuestPanel;
            slideCoroutine = StartCoroutine(SlideScreen(panelsToSlide));
        }

        ClosePanel();
        shopPanel.gameObject.GetComponent<ShopDisplay>().isCoinPage = false;

        globalMapOverInterface.gameObject.SetActive(false);
        mapButton.gameObject.SetActive(false);
        globalMapPathes.gameObject.SetActive(false);

        backDeffInterface.gameObject.SetActive(true);

        questsPannel.gameObject.SetActive(true);

        topButtons.SelectByIndex(2);

        soundManager.OpenInventory();

        currenciesController.ShowQuest();
    }
    public void ShowDiaryPannel()
    {
        if (deffaultOpened == false)
        {
            StartCoroutine(InventoryZoomIn());
            deffaultOpened = true;
        }
        else
        {
            // The diary shares QuestPanel state with the quest view. There is no same-window check
            // here, so moving from the quests to the diary slides the quest panel again.
            if (slideCoroutine != null) return;
            panelsToSlide.Add(anchoredQuest);
            prevWindow = currentWindow;
            currentWindow = OpenedWindow.QuestPanel;
            slideCoroutine = StartCoroutine(SlideScreen(panelsToSlide));
        }

        ClosePanel();
        shopPanel.gameObject.GetComponent<ShopDisplay>().isCoinPage = false;

        globalMapOverInterface.gameObject.SetActive(false);
        mapButton.gameObject.SetActive(false);
        globalMapPathes.gameObject.SetActive(false);

        backDeffInterface.gameObject.SetActive(true);

        questsPannel.gameObject.SetActive(true);

        // Switches the freshly activated quest panel to its diary view through its DiaryDisplayer.
        questsPannel.gameObject.GetComponent<DiaryDisplayer>().ShowDiary();

        topButtons.SelectByIndex(2);

        soundManager.OpenInventory();

        currenciesController.ShowQuest();
    }

    public void ShowBox()
    {
        if (deffaultOpened == false)
        {
            StartCoroutine(InventoryZoomIn());
            deffaultOpened = true;
        }
        else
        {
            if (slideCoroutine != null) return;
            panelsToSlide.Add(anchoredInventory);
            panelsToSlide.Add(anchoredBox);
            prevWindow = currentWindow;
            currentWindow = OpenedWindow.Deffault;
            slideCoroutine = StartCoroutine(SlideScreen(panelsToSlide));
        }

        ClosePanel();
        shopPanel.gameObject.GetComponent<ShopDisplay>().isCoinPage = false;

        globalMapOverInterface.gameObject.SetActive(false);
        mapButton.gameObject.SetActive(false);
        globalMapPathes.gameObject.SetActive(false);

        backDeffInterface.gameObject.SetActive(true);

        inventory.gameObject.SetActive(true);

        menuState.leftPanel = ItemCellType.Bag;

        box.gameObject.SetActive(true);

        menuState.rightPanel = ItemCellType.Loot;

        topButtons.SelectByIndex(4);

        soundManager.OpenBox();

        currenciesController.ShowInventory();
    }

    public void ShowWorkbench()
    {
        if (deffaultOpened == false)
        {
            StartCoroutine(InventoryZoomIn());
            deffaultOpened = true;
        }
        else
        {
            if (slideCoroutine != null) return;
            panelsToSlide.Add(anchoredInventory);
            // The workbench and ship chest anchors are looked up at call time rather than cached
            // in Awake.
            panelsToSlide.Add(workbenchPannel.GetComponent<RectTransform>());
            prevWindow = currentWindow;
            currentWindow = OpenedWindow.Deffault;
            slideCoroutine = StartCoroutine(SlideScreen(panelsToSlide));
        }

        ClosePanel();
        shopPanel.gameObject.GetComponent<ShopDisplay>().isCoinPage = false;

        globalMapOverInterface.gameObject.SetActive(false);
        mapButton.gameObject.SetActive(false);
        globalMapPathes.gameObject.SetActive(false);

        backDeffInterface.gameObject.SetActive(true);

        inventory.gameObject.SetActive(true);

        menuState.leftPanel = ItemCellType.Bag;


        workbenchPannel.gameObject.SetActive(true);

        menuState.rightPanel = ItemCellType.Workbench;

        topButtons.SelectByIndex(4);

        soundManager.OpenBox();

        currenciesController.ShowInventory();
    }

    /// <summary>
    /// Shows the death screen inside the menu background without any zoom. It hides the main
    /// interface and also the close and top buttons, so neither button is available while the death
    /// screen is up.
    /// </summary>
    public void ShowDieScreen()
    {
        ClosePanel();
        // The menu is closed here, so the next Show call zooms in and restores the close and top
        // buttons.
        deffaultOpened = false;
        globalMapOverInterface.gameObject.SetActive(false);
        mapButton.gameObject.SetActive(false);
        globalMapPathes.gameObject.SetActive(false);

        mainGameInterface.gameObject.SetActive(false);

        backDeffInterface.gameObject.SetActive(true);

        // Forces an immediate layout rebuild of the text container before the new death text is
        // assigned.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)dieTextString);
        // Looks up the death phrase, the killer key from playerStatsSO plus dieSuffix. "not
        // localized" is the fallback passed to that lookup.
        dieText.text = localizationDictionary.GetLocalizedValueName(playerStatsSO.playerManager.killer + dieSuffix, "not localized");
        deathScreen.gameObject.SetActive(true);

        closeButton.gameObject.SetActive(false);
        topButtons.gameObject.SetActive(false);

        soundManager.DieScreen();
    }

    /// <summary>
    /// Returns to the main interface and hides the background and death screen. deathScreen is not
    /// touched by ClosePanel, so this is the only method here that hides it.
    /// </summary>
    public void HideDieScreen()
    {
        globalMapOverInterface.gameObject.SetActive(false);
        mapButton.gameObject.SetActive(false);
        globalMapPathes.gameObject.SetActive(false);

        mainGameInterface.gameObject.SetActive(true);

        backDeffInterface.gameObject.SetActive(false);
        deathScreen.gameObject.SetActive(false);
    }

    public void ShowRestorableObject()
    {
        if (deffaultOpened == false)
        {
            StartCoroutine(InventoryZoomIn());
            deffaultOpened = true;
        }
        else
        {
            if (slideCoroutine != null) return;
            panelsToSlide.Add(anchoredInventory);
            panelsToSlide.Add(anchoredRestorable);
            prevWindow = currentWindow;
            currentWindow = OpenedWindow.Deffault;
            slideCoroutine = StartCoroutine(SlideScreen(panelsToSlide));
        }

        ClosePanel();
        shopPanel.gameObject.GetComponent<ShopDisplay>().isCoinPage = false;

        globalMapOverInterface.gameObject.SetActive(false);
        mapButton.gameObject.SetActive(false);
        globalMapPathes.gameObject.SetActive(false);

        backDeffInterface.gameObject.SetActive(true);

        inventory.gameObject.SetActive(true);

        menuState.leftPanel = ItemCellType.Bag;

        restorableObject.gameObject.SetActive(true);

        menuState.rightPanel = ItemCellType.Ship;

        topButtons.SelectByIndex(4);

        currenciesController.ShowInventory();
    }

    public void ShowRepairObject()
    {
        if (deffaultOpened == false)
        {
            StartCoroutine(InventoryZoomIn());
            deffaultOpened = true;
        }
        else
        {
            if (slideCoroutine != null) return;
            panelsToSlide.Add(anchoredInventory);
            panelsToSlide.Add(anchoredRepair);
            prevWindow = currentWindow;
            currentWindow = OpenedWindow.Deffault;
            slideCoroutine = StartCoroutine(SlideScreen(panelsToSlide));
        }

        ClosePanel();
        shopPanel.gameObject.GetComponent<ShopDisplay>().isCoinPage = false;

        globalMapOverInterface.gameObject.SetActive(false);
        mapButton.gameObject.SetActive(false);
        globalMapPathes.gameObject.SetActive(false);

        backDeffInterface.gameObject.SetActive(true);

        inventory.gameObject.SetActive(true);

        menuState.leftPanel = ItemCellType.Bag;

        repairObject.gameObject.SetActive(true);

        menuState.rightPanel = ItemCellType.Repair;

        topButtons.SelectByIndex(4);

        currenciesController.ShowInventory();
    }

    public void ShowCraftPannel()
    {
        if (deffaultOpened == false)
        {
            StartCoroutine(InventoryZoomIn());
            deffaultOpened = true;
        }
        else
        {
            // Craft, technology, settings and shop each refuse to slide in again when they are
            // already the current window.
            if (slideCoroutine != null || currentWindow == OpenedWindow.CraftPanel) return;
            panelsToSlide.Add(anchoredCraft);
            prevWindow = currentWindow;
            currentWindow = OpenedWindow.CraftPanel;
            slideCoroutine = StartCoroutine(SlideScreen(panelsToSlide));
        }

        ClosePanel();
        shopPanel.gameObject.GetComponent<ShopDisplay>().isCoinPage = false;

        globalMapOverInterface.gameObject.SetActive(false);
        mapButton.gameObject.SetActive(false);
        globalMapPathes.gameObject.SetActive(false);

        backDeffInterface.gameObject.SetActive(true);

        craftPannel.gameObject.SetActive(true);
        topButtons.SelectByIndex(3);

        soundManager.OpenCraft();

        currenciesController.ShowCraft();
    }

    public void ShowTechPannel()
    {
        if (deffaultOpened == false)
        {
            StartCoroutine(InventoryZoomIn());
            deffaultOpened = true;
        }
        else
        {
            if (slideCoroutine != null || currentWindow == OpenedWindow.TechPanel) return;
            panelsToSlide.Add(anchoredTech);
            prevWindow = currentWindow;
            currentWindow = OpenedWindow.TechPanel;
            slideCoroutine = StartCoroutine(SlideScreen(panelsToSlide));
        }

        ClosePanel();
        shopPanel.gameObject.GetComponent<ShopDisplay>().isCoinPage = false;

        globalMapOverInterface.gameObject.SetActive(false);
        mapButton.gameObject.SetActive(false);
        globalMapPathes.gameObject.SetActive(false);

        backDeffInterface.gameObject.SetActive(true);

        technologiesPanel.gameObject.SetActive(true);
        topButtons.SelectByIndex(2);

        soundManager.OpenTech();
    }

    public void ShowSettingsPannel()
    {
        if (deffaultOpened == false)
        {
            StartCoroutine(InventoryZoomIn());
            deffaultOpened = true;
        }
        else
        {
            if (slideCoroutine != null || currentWindow == OpenedWindow.SettingsPanel) return;
            panelsToSlide.Add(settingsPanel.GetComponent<RectTransform>());
            prevWindow = currentWindow;
            currentWindow = OpenedWindow.SettingsPanel;
            slideCoroutine = StartCoroutine(SlideScreen(panelsToSlide));
        }

        ClosePanel();
        shopPanel.gameObject.GetComponent<ShopDisplay>().isCoinPage = false;

        globalMapOverInterface.gameObject.SetActive(false);
        mapButton.gameObject.SetActive(false);
        globalMapPathes.gameObject.SetActive(false);

        backDeffInterface.gameObject.SetActive(true);

        settingsPanel.gameObject.SetActive(true);
        topButtons.SelectByIndex(0);

        soundManager.OpenTech();

        // Settings is the only view that hides every currency display.
        currenciesController.HideAll();

    }

    public void ShowShopPannel()
    {
        if (deffaultOpened == false)
        {
            StartCoroutine(InventoryZoomIn());
            deffaultOpened = true;
        }
        else
        {
            if (slideCoroutine != null || currentWindow == OpenedWindow.ShopPanel) return;
            panelsToSlide.Add(anchoredShop);
            prevWindow = currentWindow;
            currentWindow = OpenedWindow.ShopPanel;
            slideCoroutine = StartCoroutine(SlideScreen(panelsToSlide));
        }

        ClosePanel();
        shopPanel.gameObject.GetComponent<ShopDisplay>().isCoinPage = false;

        globalMapOverInterface.gameObject.SetActive(false);
        mapButton.gameObject.SetActive(false);
        globalMapPathes.gameObject.SetActive(false);

        backDeffInterface.gameObject.SetActive(true);

        shopPanel.gameObject.SetActive(true);
        topButtons.SelectByIndex(1);

        soundManager.OpenTech();

        currenciesController.ShowShop();
    }

    /// <summary>
    /// Does nothing at all while the shop already shows its coin page. Otherwise it acts like
    /// ShowShopPannel without the same-window check, then asks ShopDisplay to show coins; it does
    /// not clear isCoinPage itself. With the shop already open, prev and current are both ShopPanel
    /// (5), so the multiplier is -1 and the shop slides in again from the left.
    /// </summary>
    public void ShowShopGoldPannel()
    {
        if (shopPanel.gameObject.GetComponent<ShopDisplay>().isCoinPage == false)
        {
            if (deffaultOpened == false)
            {
                StartCoroutine(InventoryZoomIn());
                deffaultOpened = true;
            }
            else
            {
                if (slideCoroutine != null) return;
                panelsToSlide.Add(anchoredShop);
                prevWindow = currentWindow;
                currentWindow = OpenedWindow.ShopPanel;
                slideCoroutine = StartCoroutine(SlideScreen(panelsToSlide));
            }
            ClosePanel();

            globalMapOverInterface.gameObject.SetActive(false);
            mapButton.gameObject.SetActive(false);
            globalMapPathes.gameObject.SetActive(false);

            backDeffInterface.gameObject.SetActive(true);

            shopPanel.gameObject.SetActive(true);
            shopPanel.gameObject.GetComponent<ShopDisplay>().ShowCoin();
            topButtons.SelectByIndex(1);

            soundManager.OpenTech();

            currenciesController.ShowShop();
        }
    }

    /// <summary>
    /// Turns off every panel this class can open, together with backDeffInterface. It leaves the
    /// death screen, the main interface, the global map layers and the close and top buttons alone,
    /// so callers set those themselves.
    /// </summary>
    private void ClosePanel()
    {
        questsPannel.gameObject.SetActive(false);

        backDeffInterface.gameObject.SetActive(false);

        equipment.gameObject.SetActive(false);
        inventory.gameObject.SetActive(false);
        box.gameObject.SetActive(false);
        restorableObject.gameObject.SetActive(false);
        repairObject.gameObject.SetActive(false);
        craftPannel.gameObject.SetActive(false);
        technologiesPanel.gameObject.SetActive(false);
        shopPanel.gameObject.SetActive(false);
        loadingNewScene.gameObject.SetActive(false);
        playerChestTransform.gameObject.SetActive(false);
        shipChestTransform.gameObject.SetActive(false);
        playerLootPannel.gameObject.SetActive(false);
        workbenchPannel.gameObject.SetActive(false);
        settingsPanel.gameObject.SetActive(false);
        buildingsPannel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Switches the camera to map mode, replaces the menu background with the map layers and
    /// initializes the first GlobalMap found under this object. InventoryZoomOut calls this when
    /// the current scene is the global map scene.
    /// </summary>
    public void ShowGlobalMap()
    {
        cameraController.ShowMapMode();

        backDeffInterface.gameObject.SetActive(false);
        globalMapInterface.gameObject.SetActive(true);
        globalMapOverInterface.gameObject.SetActive(true);
        globalMapPathes.gameObject.SetActive(true);
        mapButton.gameObject.SetActive(true);

        GetComponentInChildren<GlobalMap>().Initialize();
    }

    /// <summary>
    /// Hides the close and top buttons along with the main interface; the next ClosePanel switches
    /// the loading panel off again.
    /// </summary>
    public void ShowLoadingScreen()
    {
        mainGameInterface.gameObject.SetActive(false);
        backDeffInterface.gameObject.SetActive(true);
        globalMapInterface.gameObject.SetActive(false);
        loadingNewScene.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(false);
        topButtons.gameObject.SetActive(false);
    }

    public void ShowPlayerChest()
    {
        if (deffaultOpened == false)
        {
            StartCoroutine(InventoryZoomIn());
            deffaultOpened = true;
        }
        else
        {
            if (slideCoroutine != null) return;
            panelsToSlide.Add(anchoredInventory);
            panelsToSlide.Add(anchoredChest);
            prevWindow = currentWindow;
            currentWindow = OpenedWindow.Deffault;
            slideCoroutine = StartCoroutine(SlideScreen(panelsToSlide));
        }

        ClosePanel();
        shopPanel.gameObject.GetComponent<ShopDisplay>().isCoinPage = false;

        globalMapOverInterface.gameObject.SetActive(false);
        mapButton.gameObject.SetActive(false);
        globalMapPathes.gameObject.SetActive(false);

        backDeffInterface.gameObject.SetActive(true);

        inventory.gameObject.SetActive(true);

        menuState.leftPanel = ItemCellType.Bag;

        topButtons.SelectByIndex(4);

        playerChestTransform.gameObject.SetActive(true);
        menuState.rightPanel = ItemCellType.Chest;

        soundManager.OpenBox();

        currenciesController.ShowInventory();
    }

    public void ShowShipChest()
    {
        if (deffaultOpened == false)
        {
            StartCoroutine(InventoryZoomIn());
            deffaultOpened = true;
        }
        else
        {
            if (slideCoroutine != null) return;
            panelsToSlide.Add(anchoredInventory);
            panelsToSlide.Add(shipChestTransform.GetComponent<RectTransform>());
            prevWindow = currentWindow;
            currentWindow = OpenedWindow.Deffault;
            slideCoroutine = StartCoroutine(SlideScreen(panelsToSlide));
        }

        ClosePanel();
        shopPanel.gameObject.GetComponent<ShopDisplay>().isCoinPage = false;

        globalMapOverInterface.gameObject.SetActive(false);
        mapButton.gameObject.SetActive(false);
        globalMapPathes.gameObject.SetActive(false);

        backDeffInterface.gameObject.SetActive(true);

        inventory.gameObject.SetActive(true);

        menuState.leftPanel = ItemCellType.Bag;

        topButtons.SelectByIndex(4);

        shipChestTransform.gameObject.SetActive(true);
        menuState.rightPanel = ItemCellType.ShipChest;

        soundManager.OpenBox();

        currenciesController.ShowInventory();
    }


    /// <summary>
    /// Zooms out whatever the value of deffaultOpened. The coin-page flag is cleared first so the
    /// shop's gold entry responds next time.
    /// </summary>
    public void CloseButton()
    {
        shopPanel.gameObject.GetComponent<ShopDisplay>().isCoinPage = false;
        StartCoroutine(InventoryZoomOut());
    }

    /// <summary>
    /// Building mode hides the menu panels and the main interface; ShowMainUI, HideUI or the next
    /// ClosePanel turn the building panel off again.
    /// </summary>
    public void ShowBuilding()
    {
        ClosePanel();
        mainGameInterface.gameObject.SetActive(false);
        buildingsPannel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shrinks backDeffInterface from normal scale to smallScale over zoomTimer. It then picks
    /// closing sounds, hides the panels and returns to the map or the main interface.
    /// </summary>
    IEnumerator InventoryZoomOut()
    {
        float timer = 0f;

        while (timer < zoomTimer)
        {
            backDeffInterface.localScale = Vector3.Lerp(normalScale, smallScale, timer / zoomTimer);
            timer += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        // The sound checks must come before ClosePanel, because afterwards every panel is inactive
        // and neither sound would play.
        if (inventory.gameObject.activeInHierarchy || box.gameObject.activeInHierarchy)
        {
            soundManager.CloseBox();
        }

        if (technologiesPanel.gameObject.activeInHierarchy || craftPannel.gameObject.activeInHierarchy || shopPanel.gameObject.activeInHierarchy)
        {
            soundManager.ClosePage();
        }

        ClosePanel();

        // In the global map scene the map is reopened; in any other scene the camera returns to
        // its default mode and the main interface is shown.
        if (scenesManager.currentScene == scenesManager.globalMapScene)
        {
            ShowGlobalMap();
        }
        else
        {
            cameraController.DefaultShowMode();
            ShowMainUI();
        }

        // The scale is reset to normal only after the panels are hidden. Screens that show the
        // background without zooming, such as the death and loading screens, therefore appear at
        // full size.
        deffaultOpened = false;
        backDeffInterface.localScale = normalScale;
    }

    /// <summary>
    /// StartCoroutine runs this method up to its first yield at once. The window reset, the buttons
    /// and the first scale (smallScale, at t = 0) are therefore applied before the calling Show
    /// method continues.
    /// </summary>
    IEnumerator InventoryZoomIn()
    {
        float timer = 0f;

        // Resets the window history so the first slide after opening compares against Deffault;
        // for example, opening quests next gives 0 < 2 and a slide from the right.
        prevWindow = OpenedWindow.Deffault;
        currentWindow = OpenedWindow.Deffault;

        // Re-enables the buttons that the death and loading screens hide.
        closeButton.gameObject.SetActive(true);
        topButtons.gameObject.SetActive(true);

        // The last pass through this loop uses t below 1, so the scale ends just short of normal;
        // the check after the loop snaps it to exactly 1.
        while (timer < zoomTimer)
        {
            backDeffInterface.localScale = Vector3.Lerp(smallScale, normalScale, timer / zoomTimer);
            timer += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        cameraController.DefaultShowMode();

        if (backDeffInterface.localScale.x < 1f)
        {
            backDeffInterface.localScale = normalScale;
        }
    }

    /// <summary>
    /// Moves every anchor in _anchors together from 3600 units off to one side to x = 0 over
    /// slideTimer. multiplier is +1 when the new window's value is greater than the previous one,
    /// so the panels come in from the right. It is -1 otherwise, even when both values are equal;
    /// for example, CraftPanel (3) to QuestPanel (2) starts the panels at x = -3600.
    /// </summary>
    IEnumerator SlideScreen(List<RectTransform> _anchors)
    {
        float timer = 0f;
        float multiplier = 1f;
        if ((int)prevWindow < (int)currentWindow) multiplier = 1f;
        else multiplier = -1f;

        Vector2 position = Vector2.zero;

        while (timer <= slideTimer)
        {
            for (int i = 0; i < _anchors.Count; i++)
            {
                // Halfway through, at timer 0.15 of 0.3 with multiplier 1, x is 1800. position.y
                // stays 0, so each panel's anchored y is also set to 0.
                position.x = Mathf.Lerp(multiplier * 3600f, 0f, timer / slideTimer);
                _anchors[i].anchoredPosition = position;
            }
            timer += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        // The last pass may stop before t reaches 1, so any panel left short of zero is snapped
        // there.
        for (int i = 0; i < _anchors.Count; i++)
        {
            if (_anchors[i].anchoredPosition.x != 0f) _anchors[i].anchoredPosition = Vector2.zero;
        }

        // panelsToSlide is a shared field that the Show methods fill just before starting this
        // coroutine, so it has to be emptied here. If it were not, the next slide would also move
        // every panel from earlier slides.
        panelsToSlide.Clear();

        // Clearing the handle is what lets the Show methods start the next slide.
        slideCoroutine = null;
    }
}
