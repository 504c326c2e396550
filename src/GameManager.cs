/*
 * Runs the game's startup, session and scene flow as one Unity component. Start picks the server
 * base address and checks the version, and the starting-parameters download then leads to
 * EndDownloadStartingInfo, which shows notifications or raises an old-version or out-of-service
 * event. When the notifications finish, StartLoadingPlayer runs a chain of server requests (player
 * exists, ban, raft state) that ends in ChangeScene; loading a gameplay scene downloads player
 * data and, once EndDownloadPlayer is called, spawns the player. Pause, quit, autosave and the
 * periodic server and online checks all share the playerLoaded and saveOnPause flags, and
 * NetworkError clears them to stop further saving.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

using DG.Tweening;

using Random = UnityEngine.Random;
using UnityEngine.Serialization;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Raised from Update on every frame that Escape is held on Android, so subscribers get
    /// repeated calls during a long press.
    /// </summary>
    public delegate void PressExitButton();
    public static event PressExitButton OnExitButtonPressed;

    [Tooltip("Player prefab")]
    public GameObject playerPrefab;
    public GameObject userInterface;
    public GameObject playerLootPrefab;

    PlayerManager playerManager;
    [HideInInspector]
    public PurchaseManager purchaseManager;

    public ScenesManager scenesManager;

    public PlayerStatsSO playerStatsSO;

    public LocalizationDictionary localizationDictionary;
    
    public RestorableObjects playerRestObjects;

    public PlayerLoot playerLoot;
    public bool checkVersion = true;
    public bool testVersion = true;

    [Tooltip("Event for show GlobalMap")]
    public GameEvent showMapUI;
    [Tooltip("Event for show LoadingScreen")]
    public GameEvent showLoadingScreen;
    [Tooltip("Event for hide LoadingScreen")]
    public GameEvent hideLoadingScreen;
    [Tooltip("Event for show MainUI")]
    public GameEvent showUIScreen;
    [Tooltip("Event for show DisconnectedUI")]
    public GameEvent showNetworkErrorScreen;
    [Tooltip("Event for show OldVersion")]
    public GameEvent showOldVersion;
    [Tooltip("Event for show Ban")]
    public GameEvent showBan;
    [Tooltip("Event for show AutOfService")]
    public GameEvent showAutOfService;
        
    /// <summary>
    /// Turned on by PlayerSpown when checkOnlineStatus is set, and turned off by NetworkError and
    /// by a ban.
    /// </summary>
    bool checkPlayerOnline;

    [HideInInspector]
    public static string webAddress;

    public Text buildVersion;
    public Transform developerButton;
    /// <summary>
    /// Set in IsPlayer to the device's unique identifier and sent as the localID query value on
    /// player requests.
    /// </summary>
    public static string currentID;

    public string playerTag = "Player";
    public string tagRebornPoint = "RebornPoint";
    public string tagMapPoint = "MapPoint";
    public string tagIslandPoint = "IslandPoint";

    /// <summary>
    /// PlayerPrefs keys that ClearPlayerPrefs deletes so cached local player data is dropped before
    /// server data is loaded.
    /// </summary>
    string playerSavekey = "player_save";
    string playerInventorySaveKey = "Inventory";
    string equipmentSaveKey = "Equipment";
    string playerTechKey = "player_tech_save";
    string queueSaveKey = "CraftQueue";
    string readyItemsSaveKey = "ReadyItems";

    string savePlayerChestKey = "PlayerChest";
    string playerTechSave = "player_tech_save";
    string shopItemSave = "shop_storage";
    string playerCloudKey = "cloud_storage";
    string questKey = "QuestsData";
    string playerRewardsKey = "PlayerRewards";

    /// <summary>
    /// Makes PlayerSpown report SessionStart only on the first spawn of a run; later sessions come
    /// from OnApplicationPause.
    /// </summary>
    bool isSendLocRepo;
    /// <summary>
    /// Ensures the starting-parameters download is started at most once, even if CheckVersion
    /// succeeds again.
    /// </summary>
    bool startLoading;

    public GameEvent levelClear;

    /// <summary>
    /// Unity's async load progress stops at 0.9 while scene activation is held back, so reaching
    /// this value means loading is done and only activation remains.
    /// </summary>
    const float loadReadyPercent = .9f;

    void Awake()
    {
        // These sibling components are fetched with GetComponent, so they must sit on the same
        // GameObject as this manager.
        socialLogin = GetComponent<SocialLogin>();
        gameUploader = GetComponent<GameUploader>();
        gameDownloader = GetComponent<GameDownloader>();
        parametersDownloader = GetComponent<GameStartingParametersDownloader>();
        Application.targetFrameRate = 60;
        buildVersion.text = "ver. " + Application.version;
    }

    /// <summary>
    /// Set true only at the end of PlayerSpown; pause, quit and autosave uploads require it.
    /// </summary>
    public bool playerLoaded;

    [SerializeField]
    float deltaTimeNewSession = 300;//5 min

    void OnEnable()
    {
        StartingNotifications.NoMoreStartNotificationsEvent += StartLoadingPlayer;
    }

    /// <summary>
    /// Mirrors OnApplicationQuit: when the object is disabled, it uploads with the "quit" tag and
    /// signs out of Play Games, skipping the upload in the pre-game scenes.
    /// </summary>
    void OnDisable()
    {
        StartingNotifications.NoMoreStartNotificationsEvent -= StartLoadingPlayer;
        if (playerLoaded && saveOnPause)
        {
            if (scenesManager.currentScene != scenesManager.genderSelectScene &&
                scenesManager.currentScene != scenesManager.startLoadingScene &&
                scenesManager.currentScene != scenesManager.promoScene)
            {
                // startLoading true keeps the loading screen hidden, and onQuit false means the
                // upload does not end by quitting the app.
                StartUploadingParameters(true, string.Empty, "quit", false);
            }
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        }
    }

    /// <summary>
    /// Starts the version check, which begins the startup chain, and the endless autosave loop.
    /// Both need webAddress, so it is set first.
    /// </summary>
    void Start()
    {
        purchaseManager = gameObject.GetComponent<PurchaseManager>();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (testVersion)
        {
            webAddress = webTest;
        }
        else
        {
            webAddress = webBase;
        }

        StartCoroutine(CheckVersion());
        StartCoroutine(SavePlayer());
    }

    public bool checkServerStatus = true;
    public bool checkOnlineStatus = true;
    public bool saveOnPause = true;

    float timerCheckPlayer = 0;
    float timerCheckServer = 0;
    /// <summary>
    /// Reset by StartUploadingParameters, so any manual save restarts the 30-second autosave wait.
    /// </summary>
    float timerSavePlayer = 0;

    public bool canAutoSavePlayer;

    /// <summary>
    /// Runs the two polling timers and the Android back-button event. Before a new check starts,
    /// any previous check coroutine is stopped, so at most one of each kind is in flight.
    /// </summary>
    void Update()
    {

        if (checkPlayerOnline)
        {
            // Online checks are skipped in the promo and gender-select scenes and run every 40
            // seconds elsewhere.
            if (scenesManager.currentScene != scenesManager.promoScene && scenesManager.currentScene != scenesManager.genderSelectScene)
            {
                timerCheckPlayer += Time.deltaTime;
                if (timerCheckPlayer > 40)
                {
                    timerCheckPlayer = 0;
                    if (chackPlayerOnlineCoroutine != null)
                    {
                        StopCoroutine(chackPlayerOnlineCoroutine);
                    }
                    chackPlayerOnlineCoroutine = StartCoroutine(ChackPlayerOnline());
                }
            }
        }

        // Server status is polled every 10 seconds in every scene while checkServerStatus is set.
        if (checkServerStatus)
        {
            timerCheckServer += Time.deltaTime;
            if (timerCheckServer > 10)
            {
                timerCheckServer = 0;
                if (checkServerStatusCoroutine != null)
                {
                    StopCoroutine(checkServerStatusCoroutine);
                }
                checkServerStatusCoroutine = StartCoroutine(ChackServerStatus());
            }
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                if (OnExitButtonPressed != null)
                {
                    OnExitButtonPressed();
                }
            }
        }
    }

    //Coroutines for server
    Coroutine chackPlayerOnlineCoroutine;
    Coroutine checkServerStatusCoroutine;

    public void ReloadGame()
    {
        scenesManager.ReloadGame();
    }

    /// <summary>
    /// Only reachability matters here: any network or HTTP error raises NetworkError, and the
    /// response body is ignored.
    /// </summary>
    public IEnumerator ChackServerStatus()
    {
        string url = webAddress + "time";
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        if (request.isNetworkError || request.isHttpError)
        {
            NetworkError();
        }
    }

    /// <summary>
    /// Queries the server for this device ID. A body that parses as true is handled like a failure
    /// and ends the session; false or an unparseable body leaves play running.
    /// </summary>
    public IEnumerator ChackPlayerOnline()
    {
        string url = webAddress + "online?localID=" + currentID;
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        if (request.isNetworkError || request.isHttpError)
        {
            NetworkError();
        }
        else
        {
            bool status;
            if (bool.TryParse(request.downloadHandler.text, out status))
            {
                if (status)
                {
                    NetworkError();
                }
            }
        }
        chackPlayerOnlineCoroutine = null;
    }

    /// <summary>
    /// Turns off pause and quit saving, autosave and online checks by clearing the shared flags.
    /// checkServerStatus stays on, so the error screen can be raised again every 10 seconds while
    /// the server is unreachable.
    /// </summary>
    public void NetworkError()
    {
        saveOnPause = false;
        playerLoaded = false;
        checkPlayerOnline = false;
        showNetworkErrorScreen.Raise();
    }

    void OnApplicationQuit()
    {
        if (playerLoaded && saveOnPause)
        {
            if (scenesManager.currentScene != scenesManager.genderSelectScene &&
                scenesManager.currentScene != scenesManager.startLoadingScene &&
                scenesManager.currentScene != scenesManager.promoScene)
            {
                StartUploadingParameters(true, string.Empty, "quit", false);
            }
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        }
    }

    /// <summary>
    /// Unlike OnApplicationQuit, this passes onQuit true, so EndUploadingParameters calls
    /// Application.Quit once the upload completes. If nothing is uploaded, the app does not quit
    /// from here.
    /// </summary>
    public void AppQuit()
    {
        if (playerLoaded && saveOnPause)
        {
            if (scenesManager.currentScene != scenesManager.genderSelectScene &&
                scenesManager.currentScene != scenesManager.startLoadingScene &&
                scenesManager.currentScene != scenesManager.promoScene)
            {
                StartUploadingParameters(true, string.Empty, "app_quit", true);
            }
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        }
    }

    DateTime pauseTime;
    /// <summary>
    /// On pause it records the time and uploads with the "pause" tag. On resume it compares elapsed
    /// time with deltaTimeNewSession.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true)
        {
            pauseTime = DateTime.Now;
        }

        if (playerLoaded &&
        scenesManager.currentScene != scenesManager.genderSelectScene &&
        scenesManager.currentScene != scenesManager.startLoadingScene &&
        scenesManager.currentScene != scenesManager.promoScene &&
         saveOnPause &&
         pauseStatus)
        {
            StartUploadingParameters(true, string.Empty, "pause", false);
        }

        if (!pauseStatus)
        {
            if (playerLoaded)
            {
                // pauseTime minus now is negative, so Abs is taken: paused at 10:00:00 and resumed
                // at 10:06:00 gives -360 s, abs 360 > 300, so a new session is reported.
                if (Mathf.Abs((float)(pauseTime - DateTime.Now).TotalSeconds) > deltaTimeNewSession)
                {
                    LocReporter.SessionStart();
                }
            }
        }
    }

    /// <summary>
    /// Removes only the per-player keys and resets the restorable-object list; other prefs such as
    /// the language are kept.
    /// </summary>
    void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteKey(playerSavekey);
        PlayerPrefs.DeleteKey(playerInventorySaveKey);
        PlayerPrefs.DeleteKey(equipmentSaveKey);
        PlayerPrefs.DeleteKey(playerTechKey);
        PlayerPrefs.DeleteKey(queueSaveKey);
        PlayerPrefs.DeleteKey(readyItemsSaveKey);
        PlayerPrefs.DeleteKey(savePlayerChestKey);
        PlayerPrefs.DeleteKey(playerTechSave);
        PlayerPrefs.DeleteKey(shopItemSave);
        PlayerPrefs.DeleteKey(playerCloudKey);
        PlayerPrefs.DeleteKey(questKey);
        PlayerPrefs.DeleteKey(playerRewardsKey);
        PlayerPrefs.DeleteKey(TutorialController.tutorialDataKey);
        playerRestObjects.restorableObjects = new List<RestorableObjectData>();
    }

    public string webTest = "https://test.gameserver.example/api/";
    public string webBase = "https://203.0.113.5/api/";

    string playerCurrentLanguage = "curent_game_language";

    /// <summary>
    /// Wipes all PlayerPrefs but carries the saved language across the wipe; it is used only when
    /// the server has no record of this device.
    /// </summary>
    void ClearPrefs()
    {
        string language = PlayerPrefs.GetString(playerCurrentLanguage);
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString(playerCurrentLanguage, language);
    }

    /// <summary>
    /// Starts the server-side loading chain. It clears local player caches first, so the player
    /// state that follows comes from the server.
    /// </summary>
    IEnumerator IsPlayer()
    {
        ClearPlayerPrefs();
        currentID = SystemInfo.deviceUniqueIdentifier;
        LocReporter.LoadingAppStarted();
        string url = webAddress + "player?localID=" + currentID;
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log(request.error);
            Debug.Log(request.responseCode);
            Debug.Log(request.downloadHandler.text);
            // A 404 means the server has no player for this ID, so this is treated as a first
            // launch and goes to the promo scene; any other error is a network failure.
            if (request.responseCode == 404)
            {
                ClearPrefs();
                LocReporter.FirstOpen();
                ChangeScene(scenesManager.promoScene);
            }
            else
            {
                NetworkError();
            }
        }
        else
        {
            LocReporter.LoadingIsThisPlayer();
            StartCoroutine(CheckBan());
        }
    }

    IEnumerator CheckBan()
    {
        string url = webAddress + "ban?localID=" + currentID;
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log(request.error);
            NetworkError();
        }
        else
        {
            // Only the exact body "1" marks a ban; any other text continues to the raft check.
            if (request.downloadHandler.text == "1")
            {
                saveOnPause = false;
                playerLoaded = false;
                showBan.Raise();
                checkPlayerOnline = false;
            }
            else
            {
                StartCoroutine(GetPlayerRaftState());
            }
        }
    }

    /// <summary>
    /// Chooses the first scene: "1" goes to the global map, any other body or a 404 goes to the
    /// home scene, and other errors raise NetworkError.
    /// </summary>
    IEnumerator GetPlayerRaftState()
    {
        string url = webAddress + "raft?localID=" + currentID;
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        if (request.isNetworkError || request.isHttpError)
        {
            if (request.responseCode == 404)
            {
                ChangeScene(scenesManager.homeScene);
            }
            else
            {
                NetworkError();
            }
        }
        else
        {
            LocReporter.LoadingPlayerHaveRaft();
            if (request.downloadHandler.text == "1")
            {
                ChangeScene(scenesManager.globalMapScene);
            }
            else
            {
                ChangeScene(scenesManager.homeScene);
            }
        }
    }

    public void CreateNewPlayer(PlayerStats playerStats)
    {
        showLoadingScreen.Raise();
        StartCoroutine(NewPlayer(playerStats));
    }

    /// <summary>
    /// Posts the new player's stats as JSON and then loads the home scene. UnityWebRequest.Put
    /// builds the request from the raw byte body, and switching the method to POST sends that body
    /// as a POST.
    /// </summary>
    IEnumerator NewPlayer(PlayerStats playerStats)
    {
        string url = webAddress + "player";
        playerStats.localID = currentID;
        SaveLoadPlayer saveLoadPlayer = new SaveLoadPlayer();
        string json = saveLoadPlayer.SendPlayer(playerStats);
        byte[] requestBody = System.Text.Encoding.UTF8.GetBytes(json);
        UnityWebRequest request = UnityWebRequest.Put(url, requestBody);
        request.method = "POST";
        request.SetRequestHeader("Content-Type", "application/json");
        yield return request.SendWebRequest();
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log(request.error);
            Debug.Log(request.responseCode);
            NetworkError();
        }
        else
        {
            Debug.Log(request.downloadHandler.text);
            ChangeScene(scenesManager.homeScene);
        }
    }
    
    /// <summary>
    /// IsPlayer runs until its first yield before the next line, so by the time its chain calls
    /// ChangeScene, currentScene is startLoadingScene and LoadingSceneRealProgress skips unloading
    /// a level.
    /// </summary>
    public void StartLoadingPlayer(object sender, EventArgs e)
    {
            StartCoroutine(IsPlayer());
         scenesManager.currentScene = scenesManager.startLoadingScene;
    }

    /// <summary>
    /// Destroys every object tagged as the player before downloading, so that the
    /// FindGameObjectWithTag call in PlayerSpown finds only the newly spawned one.
    /// </summary>
    void CheckSceneAndSpawnPlayer()
    {
        GameObject[] allPlayers = GameObject.FindGameObjectsWithTag(playerTag);
        if(allPlayers != null)
        {
            foreach (GameObject player in allPlayers)
            {
                Destroy(player);
            }
        }  
            StartDownloadPlayer();
    }

    #region Scene loading and spawn player

    /// <summary>
    /// Saves first: startLoading false shows the loading screen, and the scene change is left to
    /// EndUploadingParameters once the upload ends.
    /// </summary>
    public void LoadingScene(string name)
    {
       StartUploadingParameters(false, name, "loadscene");
    }

    /// <summary>
    /// Does nothing while the player is in auto mode; otherwise it stops the player from dealing
    /// damage before saving and loading the map.
    /// </summary>
    public void LoadingMapScene()
    {
        if (playerManager.gameObject.GetComponent<PlayerStateController>().isAutoMode)
        {
            return;
        }
        playerManager.canGiveDamage = false;
        StartUploadingParameters(false, scenesManager.globalMapScene, "loadmap");
    }

    /// <summary>
    /// Spawns and prepares the player after a download, then marks the session loaded and enables
    /// autosave.
    /// </summary>
    void PlayerSpown()
    {
        if (checkOnlineStatus)
        {
            checkPlayerOnline = true;
        }

        GameObject rebornPoint = GameObject.FindGameObjectWithTag(tagRebornPoint);

        PlayerStats curStats = new SaveLoadPlayer().LoadPlayer();
        // For a dead player, fromMap is set and the reborn point is used when one exists;
        // otherwise SelectSpownPosition picks the spot.
        if (curStats.isDie)
        {
            scenesManager.fromMap = true;
            if (rebornPoint != null)
            {
                loadingPosition = rebornPoint.transform.position;
            }
            else
            {
                SelectSpownPosition();
            }
        }
        else
        {
            SelectSpownPosition();
        }

        Instantiate(playerPrefab, loadingPosition, Quaternion.identity);
        playerManager = GameObject.FindGameObjectWithTag(playerTag).GetComponent<PlayerManager>();
        if (playerManager.currentPlayerStats.isDeveloper == true)
        {
            developerButton.gameObject.SetActive(true);
        }
        if (playerManager.currentPlayerStats.isDie == true)
        {
            // isSpawnInLocation is set by PlayerRebornInSameLoacation; it is used once here, and
            // without it a dead player's target and previous island are reset to home.
            if (playerManager.currentPlayerStats.isSpawnInLocation == true)
            {
                playerManager.currentPlayerStats.isSpawnInLocation = false;
            }
            else
            {
                playerStatsSO.SetTargetIsland(scenesManager.homeScene);
                playerStatsSO.SetPrevIsland(scenesManager.homeScene);
            }

            playerManager.currentPlayerStats.isDie = false;
            // Revives the player at half of each maximum, e.g. a maximum HP of 100 gives 50.
            playerManager.currentPlayerStats.playerCurrentHP = playerManager.currentPlayerStats.playerMaximumHP / 2;
            playerManager.currentPlayerStats.playerCurrentSatiety = playerManager.currentPlayerStats.playerMaximumSatiety / 2;
            playerManager.currentPlayerStats.playerCurrentThirst = playerManager.currentPlayerStats.playerMaximumThirst / 2;
            playerManager.currentPlayerStats.playerCurrentPower = playerManager.currentPlayerStats.playerMaximumPower / 2;
        }

        // Only gameplay and event scenes are recorded as the previous island, not the map or home.
        if (scenesManager.gameScenes.Contains(scenesManager.currentScene) || scenesManager.iventScene.Contains(scenesManager.currentScene))
        {
            playerStatsSO.SetPrevIsland(scenesManager.currentScene);
        }

        // Dropped loot is spawned again only in event scenes or home, and only when it was dropped
        // in the scene now loaded.
        if (playerLoot.HaveItems())
        {
            if (scenesManager.iventScene.Contains(scenesManager.currentScene) ||
                scenesManager.currentScene == scenesManager.homeScene)
            {
                if (playerLoot.sceneName == scenesManager.currentScene)
                {
                    Instantiate(playerLootPrefab, playerLoot.position, Quaternion.identity);
                }
            }
        }

        Instantiate(userInterface);

        playerManager.playerInventory.LoadInventoryData();
        playerManager.playerInventory.LoadEquipmentData();
        hideLoadingScreen.Raise();

        if (scenesManager.currentScene != scenesManager.globalMapScene)
        {
            showUIScreen.Raise();
        }
        if (scenesManager.currentScene == scenesManager.globalMapScene)
        {
            showMapUI.Raise();
        }
        playerManager.ShowStats();

        LocReporter.playerStatsSO = playerStatsSO;
        if (!isSendLocRepo)
        {
            isSendLocRepo = true;
            LocReporter.SessionStart();
        }
        LocReporter.LoadingGameScreenOpened();

        playerLoaded = true;
        // Runs once per app run, on the first spawn. Pause, quit and autosave uploads are
        // suspended while saveOnPause is false.
        if (!googleLogin)
        {
            googleLogin = true;
            saveOnPause = false;
            socialLogin.GoogleTryLogin(false);
        }
        canAutoSavePlayer = true;
    }

    Vector3 loadingPosition = new Vector3(0, 0, 0);

    /// <summary>
    /// Prefers the map point when arriving from the map and otherwise the island point. If neither
    /// is found, loadingPosition keeps its previous value, which starts at the origin.
    /// </summary>
    void SelectSpownPosition()
    {
        GameObject mapPoint = GameObject.FindGameObjectWithTag(tagMapPoint);
        GameObject islandPoint = GameObject.FindGameObjectWithTag(tagIslandPoint);

        if (scenesManager.fromMap && mapPoint != null)
        {
            loadingPosition = mapPoint.transform.position;
        }
        else if (islandPoint != null)
        {
            loadingPosition = islandPoint.transform.position;
        }
    }

    /// <summary>
    /// Sets the target island to home before saving and loading home.
    /// </summary>
    public void PlayerRebornInHomeLocation()
    {
        playerStatsSO.SetTargetIsland(scenesManager.homeScene);
        LoadingScene(scenesManager.homeScene);
    }
    public void PlayerRebornInSameLoacation()
    {
        // Flags a same-location respawn that PlayerSpown reads after this scene reloads.
        playerManager = GameObject.FindGameObjectWithTag(playerTag).GetComponent<PlayerManager>();
        playerManager.currentPlayerStats.isSpawnInLocation = true;
        LoadingScene(scenesManager.currentScene);
    }
    #endregion

    #region Scene loader
    public void ChangeScene(string sceneName)
    {
        LocReporter.LoadingStartLoadingScene();
        StartCoroutine(LoadingSceneRealProgress(sceneName));
    }

    /// <summary>
    /// Unloads the current level unless still in the start-loading scene, then loads the new one
    /// with activation held back and time frozen.
    /// </summary>
    IEnumerator LoadingSceneRealProgress(string sceneName)
    {
        if (scenesManager.currentScene != scenesManager.startLoadingScene)
        {
            levelClear.Raise();
            AsyncOperation levelUploadingAO = scenesManager.UploadingLevel();
            while (!levelUploadingAO.isDone)
                yield return null;
        }

        AsyncOperation sceneAO = scenesManager.LoadingLevel(sceneName);
        sceneAO.allowSceneActivation = false;
        Time.timeScale = 0;

        while (!sceneAO.isDone)
        {
            scenesManager.loadingLevel = sceneAO.progress;
            // Progress stops at 0.9 until activation is allowed, so here the bar is set to full,
            // activation is released and time resumes, e.g. progress 0.45 keeps waiting and 0.9
            // activates.
            if (sceneAO.progress >= loadReadyPercent)
            {
                scenesManager.loadingLevel = 1.00f;
                sceneAO.allowSceneActivation = true;
                Time.timeScale = 1.0f;
            }
            yield return null;
        }
        scenesManager.SetActive(sceneName);
        LocReporter.LoadingEndLoadingScene();
        StartNewScene();
    }

    /// <summary>
    /// Spawns a player only in gameplay scenes, not in the gender-select, start-loading or promo
    /// scenes, and shows the map UI on the global map.
    /// </summary>
    void StartNewScene()
    {      
        if (scenesManager.currentScene != scenesManager.genderSelectScene &&
        scenesManager.currentScene != scenesManager.startLoadingScene &&
        scenesManager.currentScene != scenesManager.promoScene)
        {
            CheckSceneAndSpawnPlayer();
        }
        if (scenesManager.currentScene == scenesManager.globalMapScene)
        {
            showMapUI.Raise();
        }
    }

    #endregion

    /// <summary>
    /// Every save path goes through here. It stops autosave until PlayerSpown turns it back on, and
    /// it resets the autosave timer. startLoading true means a background save with no loading
    /// screen.
    /// </summary>
    public void StartUploadingParameters(bool startLoading=false, string sceneName="", string ident = "", bool onQuit=false)
    {
        canAutoSavePlayer = false;
        timerSavePlayer = 0;
        if (!startLoading)
        {
            showLoadingScreen.Raise();
        }
        gameUploader.UploadAll(startLoading, sceneName, ident, onQuit);
    }

    /// <summary>
    /// onQuit takes precedence and quits the app; otherwise onlyUpload true ends here and false
    /// loads sceneName.
    /// </summary>
    public void EndUploadingParameters(bool onlyUpload = false, string sceneName ="", bool onQuit = false)
    {
        if (onQuit)
        {
            Application.Quit();
        }
        else
        {
            if (!onlyUpload)
            {
                ChangeScene(sceneName);
            }
        }
    }

    /// <summary>
    /// Polls every frame. Once all three flags hold, it waits 30 s of game time and checks the
    /// flags again before uploading, since a scene load or network error during the wait may have
    /// cleared them.
    /// </summary>
    IEnumerator SavePlayer()
    {
        while (true)
        {
            if (canAutoSavePlayer && saveOnPause && playerLoaded)
            {
                while (timerSavePlayer < 30)
                {
                    yield return null;
                    timerSavePlayer += Time.deltaTime;
                }
                timerSavePlayer = 0;
                if (canAutoSavePlayer && saveOnPause && playerLoaded)
                {
                    StartUploadingParameters(true, string.Empty, "autosave", false);
                    Debug.Log("autosave");
                }
            }
            yield return null;
        }
    }

    void StartDownloadPlayer()
    {
        LocReporter.LoadingStartDownloadPlayer();
        gameDownloader.DownloadAll();
    }

    /// <summary>
    /// Completes the download started in StartDownloadPlayer and spawns the player.
    /// </summary>
    public void EndDownloadPlayer()
    {
        LocReporter.LoadingEndDownloadPlayer();
        PlayerSpown();
    }

    public StartingNotifications startingNotifications;
    public GameEvent gameEventShowGoogle;
    public com.adjust.sdk.Adjust adjustPlugin;

    SocialLogin socialLogin;
    GameUploader gameUploader;
    GameDownloader gameDownloader;
    GameStartingParametersDownloader parametersDownloader;

    /// <summary>
    /// Fetches the server status into checkedVersion, then starts the starting-parameters download;
    /// on failure, startup stops at the network error screen.
    /// </summary>
    IEnumerator CheckVersion()
    {
        string url = webAddress + "version";
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            NetworkError();
        }
        else
        {
            checkedVersion = JsonUtility.FromJson<ServerStatus>(www.downloadHandler.text);
            StartDownloadStartingInfo();
        }
    }

    public ServerStatus checkedVersion;

    #region Start parameters
    void StartDownloadStartingInfo()
    {
        if (!startLoading)
        {
            startLoading = true;
            parametersDownloader.StartingDownload();
        }
    }

    bool googleLogin;
    /// <summary>
    /// Loads the language and initializes purchasing in every case. It then gates startup: if the
    /// server is unavailable it shows out-of-service; otherwise the version strings must match
    /// exactly, unless checkVersion is off.
    /// </summary>
    public void EndDownloadStartingInfo()
    {
        localizationDictionary.LoadLanguage();
        purchaseManager.InitializePurchasing();
        if (checkedVersion.serverAvailable)
        {
            if (checkedVersion.serverVersion == Application.version)
            {
                startingNotifications.ShowNotifications();
                adjustPlugin.LoadPlugin();
            }
            else
            {
                if (!checkVersion)
                {
                    startingNotifications.ShowNotifications();
                    adjustPlugin.LoadPlugin();
                }
                else
                {
                    showOldVersion.Raise();
                }
            }
        }
        else
        {
            showAutOfService.Raise();
        }
    }
    #endregion
}
