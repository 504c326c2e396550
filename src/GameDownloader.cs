/*
 * Restores a player's saved state from a web backend at load time. DownloadAll starts
 * DownloadParameters, which launches one coroutine per kind of data; most send a GET to
 * GameManager.webAddress plus an endpoint and GameManager.currentID. Each result goes either into
 * PlayerPrefs under a fixed key or into a storage object assigned in the Inspector. Every started
 * coroutine clears its own Coroutine field as its last step, and DownloadParameters polls those
 * fields each frame until all are null, then sets the static downloaded flag and calls
 * GameManager.EndDownloadPlayer. Failures go to GameManager.NetworkError, but on some endpoints an
 * HTTP 404 means no saved data yet and a default is used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;

public class GameDownloader : MonoBehaviour {
    /// <summary>
    /// Static, so it can be read without an instance; it is false while DownloadParameters runs and
    /// becomes true once every tracked handle is null.
    /// </summary>
    public static bool downloaded;

    /// <summary>
    /// Inspector-assigned targets; the download coroutines either write fetched JSON into them or
    /// call their Init/Create methods.
    /// </summary>
    public PlayerLearnedRecipes playerLearnedRecipes;
    public PlayerLoot playerLoot;
    public RestorableObjects playerRestObjects;
    public PlayerTechnologiesList playerTechnologies;
    public PlayerDiary playerDiary;
    public PlayerShipStuffStorage shipStuffStorageSO;
    public RepairStorage repairStorageSO;
    public PlayerPrefsStorage prefsStorageSO;
    public PlayerChestsStorage playerChestsStorageSO;
    public ScenesChestsStorage scenesChestsStorageSO;

    /// <summary>
    /// One handle per download. A handle is non-null while its coroutine runs, and the coroutine
    /// sets it to null as its last step; that null is the only completion signal DownloadParameters
    /// checks.
    /// </summary>
    private Coroutine
        downloadPlayerCoroutine,
        downloadPlayer,
        downloadQuests,
        downloadEquipment,
        downloadInventory,
        downloadPlayerTech,
        downloadWorkbenches,
        downloadReadyItems,
        downloadPlayerChest,
        downloadPlayerCloud,
        downloadPlayerRewards,
        downloadPlayerRestObjects,
        downloadDeadPlayerLoot,
        downloadLearnedRecipes,
        downloadPlayerDiary,
        downloadShipDecks,
        downloadPlayerRepairStorage,
        downloadPlayerPrefs,
        downloadPlayerPlotSeq,
        downloadTutorialData,
        downloadShipChests,
        downloadSceneChests;

    /// <summary>
    /// PlayerPrefs keys under which the raw downloaded JSON is stored.
    /// </summary>
    private string questKey = "QuestsData";
    private string playerPlotSeq = "PlotSeq";

    private string playerRewardsKey = "PlayerRewards";
    private string playerInventorySaveKey = "Inventory";
    private string equipmentSaveKey = "Equipment";
    private string readyItemsSaveKey = "ReadyItems";
    private string savePlayerChestKey = "PlayerChest";
    private string playerCloudKey = "cloud_storage";

    private GameManager gameManager;
    private WorkbenchTimer workbenchTimer;

    /// <summary>
    /// Both components must be on the same GameObject, since DownloadParameters and most downloads
    /// call into gameManager.
    /// </summary>
    private void Awake() {
        workbenchTimer = GetComponent<WorkbenchTimer>();
        gameManager = GetComponent<GameManager>();
    }

    /// <summary>
    /// Stops a run already in progress before starting a new one, so only one DownloadParameters
    /// loop is waiting at a time.
    /// </summary>
    public void DownloadAll() {
        if (downloadPlayerCoroutine != null) {
            StopCoroutine(downloadPlayerCoroutine);
            downloadPlayerCoroutine = null;
        }

        downloadPlayerCoroutine = StartCoroutine(DownloadParameters());
    }

    IEnumerator DownloadParameters() {
        // Both flags are lowered first, so anything polling them sees the load as in progress
        // until EndDownloadPlayer is called.
        gameManager.playerLoaded = false;
        downloaded = false;

        // StartCoroutine runs each download up to its first yield and only then returns the handle
        // that is assigned here. Every download yields on its request first, so its handle is set
        // before its final line clears it. A download that finished without yielding would leave
        // its handle non-null and stall the wait loop below.
        downloadPlayer =  StartCoroutine(LoadPlayer());
        downloadEquipment = StartCoroutine(DownloadEquipment());
        downloadInventory = StartCoroutine(DownloadInventory());
        downloadPlayerTech = StartCoroutine(LoadPlayerTech());
        downloadPlayerRewards = StartCoroutine(DownloadPlayerRewards());
        downloadPlayerRestObjects = StartCoroutine(DownloadPlayerRestObjects());
        downloadDeadPlayerLoot = StartCoroutine(DownloadDeadPlayerLoot());
        downloadLearnedRecipes = StartCoroutine(DownloadLearnedRecipes());
        downloadPlayerPlotSeq = StartCoroutine(DownloadPlayerPlotSeq());
        downloadPlayerChest = StartCoroutine(DownloadPlayerChest());
        downloadPlayerCloud = StartCoroutine(DownloadPlayerCloud());
        downloadPlayerDiary = StartCoroutine(DownloadPlayerDiary());
        downloadShipDecks = StartCoroutine(DownloadShipDecks());
        downloadPlayerRepairStorage = StartCoroutine(DownloadPlayerRepairStorage());
        downloadPlayerPrefs = StartCoroutine(DownloadPlayerPrefs());
        downloadShipChests = StartCoroutine(DownloadShipChests());
        downloadSceneChests = StartCoroutine(DownloadSceneChests());
        downloadWorkbenches = StartCoroutine(DownloadWorkbenches());

        // Handles for quests, ready items and tutorial data are included, but nothing here starts
        // them (PlayerQuestsController downloads the quests, the pref records carry the tutorial),
        // so they stay null and never hold up the loop.
        while (
            downloadPlayer != null ||
            downloadInventory != null ||
            downloadEquipment != null ||
            downloadPlayerTech != null ||
            downloadPlayerRestObjects != null ||
            downloadDeadPlayerLoot != null ||
            downloadPlayerChest != null ||
            downloadPlayerCloud != null ||
            downloadQuests != null ||
            downloadPlayerRewards != null ||
            downloadWorkbenches != null ||
            downloadLearnedRecipes != null ||
            downloadPlayerDiary != null ||
            downloadShipDecks != null ||
            downloadPlayerRepairStorage != null ||
            downloadPlayerPrefs != null ||
            downloadPlayerPlotSeq != null ||
            downloadTutorialData != null ||
            downloadShipChests != null ||
            downloadSceneChests != null
        ) {
            // Waits one frame per check. Failed downloads still clear their handles, so the loop
            // also ends after errors.
            yield return null;
        }
        // Reached only when all handles are null; EndDownloadPlayer runs even if NetworkError was
        // raised along the way.
        downloadPlayerCoroutine = null;
        downloaded = true;
        gameManager.EndDownloadPlayer();
    
    }

    /// <summary>
    /// Загружает записи онлайн о квестах в соответсвии с id игрока из онлайн БД
    /// и выполняет запись данной информации в PlayerPrefs
    /// </summary>
    IEnumerator DownloadPlayerQuests() {
        string url = GameManager.webAddress + "player-quests?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        // Any failure, 404 included, reports NetworkError and leaves the stored quests entry as it
        // was.
        if (www.isNetworkError || www.isHttpError) {
            gameManager.NetworkError();
        }
        else {
            PlayerPrefs.SetString(questKey, www.downloadHandler.text);
        }
        // Clearing the handle is what lets a waiting DownloadParameters loop move on.
        downloadQuests = null;
    }

    IEnumerator DownloadWorkbenches() {
        // Yielding the timer's download makes this coroutine wait for it to finish before the
        // handle is cleared.
        yield return workbenchTimer.DownloadWorkbenches();
        downloadWorkbenches = null;
    }

    IEnumerator DownloadTutorialData() {
        string url = GameManager.webAddress + "tutorial-save-data?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log("Cannot download tutorial: " + www.error);
            gameManager.NetworkError();
        } else {
            // The key comes from TutorialController, so writer and reader use the same PlayerPrefs
            // entry.
            PlayerPrefs.SetString(TutorialController.tutorialDataKey, www.downloadHandler.text);
        }
        downloadTutorialData = null;
    }

    IEnumerator DownloadLearnedRecipes() {
        string url = GameManager.webAddress + "learned-recipes?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            // A 404 means no recipes are saved yet, so LoadData gets an empty string and no error
            // is raised. Any other failure leaves playerLearnedRecipes unloaded and reports
            // NetworkError.
            if (www.responseCode == 404) {
                playerLearnedRecipes.LoadData(string.Empty);
            }
            else {
                gameManager.NetworkError();
            }
        } else {
            playerLearnedRecipes.LoadData(www.downloadHandler.text);
        }
        downloadLearnedRecipes = null;
    }

    IEnumerator DownloadPlayerPlotSeq() {
        string url = GameManager.webAddress + "player-sequences?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        // On any failure, 404 included, the earlier PlayerPrefs value under PlotSeq stays in
        // place.
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            gameManager.NetworkError();
        } else {
            PlayerPrefs.SetString(playerPlotSeq, www.downloadHandler.text);
        }
        downloadPlayerPlotSeq = null;
    }

    private IEnumerator DownloadPlayerRewards() {
        string url = GameManager.webAddress + "player-rewards?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            // A 404 stores an empty string, overwriting any rewards already in PlayerPrefs.
            if (www.responseCode == 404) {
                PlayerPrefs.SetString(playerRewardsKey, string.Empty);
            }
            else {
                gameManager.NetworkError();
            }
        } else {
            PlayerPrefs.SetString(playerRewardsKey, www.downloadHandler.text);
        }
        downloadPlayerRewards = null;
    }

    private IEnumerator DownloadDeadPlayerLoot() {
        string url = GameManager.webAddress + "player-body?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            if (www.responseCode == 404) {
                // With no saved body, the loot string is emptied instead of keeping its previous
                // value.
                playerLoot.saveString = string.Empty;
            }
            else {
                gameManager.NetworkError();
            }
        } else {
            playerLoot.saveString = www.downloadHandler.text;
        }
        downloadDeadPlayerLoot = null;
    }

    private IEnumerator DownloadPlayerRestObjects() {
        // IsUpdated is false while the request is pending and is set true afterwards whether or
        // not it succeeded, so code waiting on it is also released after errors.
        playerRestObjects.IsUpdated = false;
        string url = GameManager.webAddress + "restorable-objects?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            gameManager.NetworkError();
        } else {
            // FromJsonOverwrite fills the existing object in place; fields missing from the JSON
            // keep their current values.
            JsonUtility.FromJsonOverwrite(www.downloadHandler.text, playerRestObjects);
        }
        playerRestObjects.IsUpdated = true;
        downloadPlayerRestObjects = null;
    }

    IEnumerator LoadPlayer() {
        string url = GameManager.webAddress + "player?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        // Unlike the endpoints that have a fallback, a 404 here counts as a network error.
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            gameManager.NetworkError();
        } else {
            SaveLoadPlayer saveLoad = new SaveLoadPlayer();
            // The response is parsed into PlayerStats and handed to SaveLoadPlayer.SavePlayer.
            saveLoad.SavePlayer(PlayerStats.CreateFromJson(www.downloadHandler.text));
        }
        downloadPlayer = null;
    }

    IEnumerator LoadPlayerTech() {
        string url = GameManager.webAddress + "tech-list?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            // With a 404 there is no body to parse, so Create is called instead of Init.
            if (www.responseCode == 404) {
                playerTechnologies.Create();
            }
            else {
                gameManager.NetworkError();
            }
        } else {
            playerTechnologies.Init(www.downloadHandler.text);
        }
        downloadPlayerTech = null;
    }

    /// <summary>
    /// Inventory, equipment, player chest and cloud downloads share one pattern: raw JSON into
    /// PlayerPrefs on success, and NetworkError on any failure, 404 included.
    /// </summary>
    IEnumerator DownloadInventory() {
        string url = GameManager.webAddress + "inventory?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            gameManager.NetworkError();
        } else {
            PlayerPrefs.SetString(playerInventorySaveKey, www.downloadHandler.text);
        }
        downloadInventory = null;
    }

    IEnumerator DownloadEquipment() {
        string url = GameManager.webAddress + "equipment?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            gameManager.NetworkError();
        } else {
            PlayerPrefs.SetString(equipmentSaveKey, www.downloadHandler.text);
        }
        downloadEquipment = null;
    }

    /// <summary>
    /// Public and not started by DownloadParameters. The trailing yield null delays completion by
    /// one more frame after the handle is cleared.
    /// </summary>
    public IEnumerator DownloadReadyItems() {
        string url = GameManager.webAddress + "after-craft-items?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            gameManager.NetworkError();
        } else {
            PlayerPrefs.SetString(readyItemsSaveKey, www.downloadHandler.text);
        }
        downloadReadyItems = null;
        yield return null;
    }

    public IEnumerator DownloadPlayerChest() {
        string url = GameManager.webAddress + "player-chest-items?localID=" + GameManager.currentID;
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            gameManager.NetworkError();
        } else {
            PlayerPrefs.SetString(savePlayerChestKey, www.downloadHandler.text);
        }
        downloadPlayerChest = null;
    }

    IEnumerator DownloadPlayerCloud() {
        string url = GameManager.webAddress + "cloud-items?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            gameManager.NetworkError();
        } else {
            PlayerPrefs.SetString(playerCloudKey, www.downloadHandler.text);
        }
        downloadPlayerCloud = null;
    }

    IEnumerator DownloadPlayerDiary() {
        string url = GameManager.webAddress + "player-diary-notes?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            gameManager.NetworkError();
        } else {
            // The response text is assigned as is to playerDiary.json.
            playerDiary.json = www.downloadHandler.text;
        }
        downloadPlayerDiary = null;
    }

    IEnumerator DownloadShipDecks() {
        string url = GameManager.webAddress + "player-ship-stuff?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            gameManager.NetworkError();
        } else {
            // No 404 fallback here, so a missing record reports NetworkError and InitDecks is not
            // called.
            shipStuffStorageSO.InitDecks(www.downloadHandler.text);
        }
        downloadShipDecks = null;
    }
    IEnumerator DownloadPlayerRepairStorage() {
        string url = GameManager.webAddress + "player-repair-items?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            if (www.responseCode == 404) {
                // A 404 calls Create instead of Init, since there is no body to parse.
                repairStorageSO.Create();
            }
            else {
                gameManager.NetworkError();
            }
        } else {
            repairStorageSO.Init(www.downloadHandler.text);
        }
        downloadPlayerRepairStorage = null;
    }

    IEnumerator DownloadPlayerPrefs() {
        // Same IsUpdated pattern as the restorable objects: false while pending, true after the
        // request whatever the outcome.
        prefsStorageSO.IsUpdated = false;
        string url = GameManager.webAddress + "pref-records?localID=" + GameManager.currentID;

        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            Debug.Log(www.responseCode);
            if (www.responseCode == 404) {
                // A 404 builds the storage with Create; other failures report NetworkError and
                // leave prefsStorageSO uninitialised by this call.
                prefsStorageSO.Create();
            }
            else {
                gameManager.NetworkError();
            }
        } else {
            prefsStorageSO.Init(www.downloadHandler.text);
        }
        prefsStorageSO.IsUpdated = true;
        downloadPlayerPrefs = null;
    }

    IEnumerator DownloadShipChests() {
        string url = GameManager.webAddress + "player-ship-chests?localID=" + GameManager.currentID;
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            Debug.Log(www.responseCode);
            if (www.responseCode == 404) {
                // A 404 calls Create instead of Init; any other failure reports NetworkError.
                playerChestsStorageSO.Create();
            }
            else {
                gameManager.NetworkError();
            }
        } else {
            playerChestsStorageSO.Init(www.downloadHandler.text);
        }
        downloadShipChests = null;
    }

    IEnumerator DownloadSceneChests() {
        string url = GameManager.webAddress + "player-scene-chests?localID=" + GameManager.currentID;
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            Debug.Log(www.error);
            Debug.Log(www.responseCode);
            // Here a 404 does nothing at all and scenesChestsStorageSO stays as it was; only other
            // failures report NetworkError.
            if (www.responseCode != 404) {
                gameManager.NetworkError();
            }
        } else {
            scenesChestsStorageSO.InitAllChestSave(www.downloadHandler.text);
        }
        downloadSceneChests = null;
    }
}
