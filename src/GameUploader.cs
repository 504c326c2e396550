/*
 * Saves the player's game state to the server by sending one JSON POST per kind of data, such as
 * stats, inventory, equipment, quests, chests and logs. UploadAll starts UploadingParameters,
 * which starts every upload coroutine at once, keeps a Coroutine handle for each, and polls until
 * all those handles are null again. Each upload coroutine serializes its source, sends it, reports
 * a failure to GameManager, and clears its own handle as its last step, whether the request failed
 * or not. Only when every handle is cleared does GameManager get EndUploadingParameters and
 * auto-save become allowed again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

///Кладет на сторы данные таких скриптов как : PlayerStats, PlayerLearnedRecipes, PlayerTechnologies, Inventory, PlayerChestsSO.
public class GameUploader : MonoBehaviour
{
    /// <summary>
    /// Sources assigned in the Inspector; each upload coroutine that builds its own body serializes
    /// it before its first yield, so the body reflects the state at the moment the save pass
    /// starts.
    /// </summary>
    public PlayerStatsSO playerStatsSO;

    public PlayerLearnedRecipes playerLearnedRecipes;

    public RestorableObjects playerRestObjects;

    public PlayerLoot playerLoot;

    public PlayerTechnologiesList playerTechnologies;

    public InventorySO inventorySO;

    public PlayerChestSO playerChestSO;

    public CloudStorage cloudStorageSO;

    public PlayerDiary playerDiarySO;

    public PlayerShipStuffStorage shipStuffStorageSO;

    public RepairStorage repairStorageSO;

    public LogStorage logStorageSO;

    public PlayerPrefsStorage prefsStorageSO;

    public ScenesManager scenesManager;

    public PlayerChestsStorage playerChestsStorageSO;

    public ScenesChestsStorage scenesChestsStorageSO;

    /// <summary>
    /// Handle of the running save pass; non-null from UploadAll until UploadingParameters finishes,
    /// and used by UploadAll to tell whether a pass is in progress.
    /// </summary>
    Coroutine savePlayerCoroutine;

    /// <summary>
    /// Each of these handles is set when its upload starts and reset to null by that upload's own
    /// last line; UploadingParameters treats the pass as done only when all of them are null.
    /// </summary>
    Coroutine uploadPlayer;

    Coroutine uploadPlayerQuests;

    Coroutine uploadPlayerTech;

    Coroutine uploadEquipment;

    Coroutine uploadInventory;

    Coroutine uploadWorkbenches;

    Coroutine uploadPlayerChest;

    Coroutine uploadPlayerCloud;

    Coroutine uploadPlayerRewards;

    Coroutine uploadPlayerRestObjects;

    Coroutine uploadDeadPlayerLoot;

    Coroutine uploadPlayerLog;

    Coroutine uploadLearnedRecipes;

    Coroutine uploadPlayerDiary;

    Coroutine uploadShipDecks;

    Coroutine uploadPlayerRepairStorage;

    Coroutine uploadPlayerPrefs;

    Coroutine uploadPlayerPlotSeq;

    Coroutine uploadTutorialData;

    Coroutine uploadShipChests;

    /// <summary>
    /// Tag used to find the player object that carries the plot-sequence, quest and reward
    /// components; those uploads need an object with this tag in the scene when the pass starts.
    /// </summary>
    public string playerTag = "Player";

    private WorkbenchTimer workbenchTimer;

    Coroutine uploadSceneChests;

    GameManager gameManager;

    /// <summary>
    /// Both components are looked up on this same GameObject, so it must also carry WorkbenchTimer
    /// and GameManager for a save pass to run and finish.
    /// </summary>
    private void Awake()
    {
        workbenchTimer = GetComponent<WorkbenchTimer>();
        gameManager = GetComponent<GameManager>();
    }

    /// <summary>
    /// onlyUpload, sceneName and onQuit do not change what is uploaded; they are handed on to
    /// GameManager.EndUploadingParameters when the pass ends.
    /// </summary>
    public void UploadAll(bool onlyUpload = false, string sceneName = "", string ident = "", bool onQuit = false)
    {
        // A call with onlyUpload set while a pass is running is dropped and the running pass
        // carries on; any other call made during a pass restarts it from scratch.
        if (onlyUpload && savePlayerCoroutine != null)
        {
            return;
        }

        if (savePlayerCoroutine != null)
        {
            // StopAllCoroutines stops every coroutine on this behaviour, including the
            // per-endpoint uploads started by the current save, not only the outer one. The
            // player chest handle is cleared too, as a pass outside the home scene does not set it.
            StopAllCoroutines();
            StopCoroutine(savePlayerCoroutine);
            savePlayerCoroutine = null;
            uploadPlayerChest = null;
        }

        savePlayerCoroutine = StartCoroutine(UploadingParameters(onlyUpload, sceneName, ident, onQuit));
    }

    /// <summary>
    /// Runs one save pass with all requests in flight together, so the pass takes about as long as
    /// the slowest request: if inventory takes 2 s and the rest 0.5 s each, it ends after roughly 2
    /// s, not the sum.
    /// </summary>
    IEnumerator UploadingParameters(bool onlyUpload = false, string sceneName = "", string ident = "", bool onQuit = false)
    {
        uploadPlayer = StartCoroutine(SavePlayer());
        uploadEquipment = StartCoroutine(UploadEquipment());
        uploadInventory = StartCoroutine(UploadInventory());
        uploadPlayerTech = StartCoroutine(SavePlayerTech());
        uploadPlayerRestObjects = StartCoroutine(UploadPlayerRestObjects());
        uploadDeadPlayerLoot = StartCoroutine(UploadDeadPlayerLoot());
        uploadLearnedRecipes = StartCoroutine(UploadLearnedRecipes());
        uploadPlayerDiary = StartCoroutine(UploadPlayerDiary());
        uploadShipDecks = StartCoroutine(UploadShipDecks());
        uploadPlayerRepairStorage = StartCoroutine(UploadPlayerRepairStorage());
        uploadPlayerPrefs = StartCoroutine(UploadPlayerPrefs());
        uploadPlayerPlotSeq = StartCoroutine(UploadPlayerPlotSeq());
        uploadPlayerCloud = StartCoroutine(UploadPlayerCloud());
        uploadPlayerLog = StartCoroutine(UploadPlayerLog());
        uploadPlayerQuests = StartCoroutine(UploadPlayerQuests());
        uploadPlayerRewards = StartCoroutine(UploadPlayerRewards());
        uploadTutorialData = StartCoroutine(UploadTutorialProgress());
        uploadWorkbenches = StartCoroutine(UploadWorkbenches());

        // The player chest is uploaded only while the current scene is the home scene; elsewhere
        // its handle is left null and the wait below passes over it.
        if (scenesManager.currentScene == scenesManager.homeScene)
        {
            uploadPlayerChest = StartCoroutine(UploadPlayerChest());
        }

        uploadShipChests = StartCoroutine(UploadShipChests());
        uploadSceneChests = StartCoroutine(UploadSceneChests());

        // Checked once per frame; a failed request still clears its handle, so errors do not hold
        // up the pass, they only call NetworkError, once for each failed request.
        while (uploadPlayer != null
            || uploadInventory != null
            || uploadEquipment != null
            || uploadPlayerTech != null
            || uploadDeadPlayerLoot != null
            || uploadPlayerLog != null
            || uploadPlayerChest != null
            || uploadPlayerCloud != null
            || uploadPlayerQuests != null
            || uploadPlayerRewards != null
            || uploadPlayerRestObjects != null
            || uploadWorkbenches != null
            || uploadLearnedRecipes != null
            || uploadPlayerDiary != null
            || uploadShipDecks != null
            || uploadPlayerRepairStorage != null
            || uploadPlayerPrefs != null
            || uploadPlayerPlotSeq != null
            || uploadTutorialData != null
            || uploadShipChests != null
            || uploadSceneChests != null
            )
        {
            yield return null;
        }

        // After all uploads finish, one more fixed-update step passes before auto-save is
        // re-enabled and GameManager is notified.
        yield return new WaitForFixedUpdate();

        gameManager.canAutoSavePlayer = true;
        // The outer handle is cleared before GameManager is called, so any UploadAll reached from
        // EndUploadingParameters sees no pass running and starts a fresh one.
        savePlayerCoroutine = null;
        gameManager.EndUploadingParameters(onlyUpload, sceneName, onQuit);
    }

    /// <summary>
    /// Sends the current player's stats as built by SaveLoadPlayer.SendPlayer. UnityWebRequest.Put
    /// attaches the bytes as a raw body; switching the method to POST then sends that JSON
    /// unchanged, where UnityWebRequest.Post with a string would form-encode it. The other uploads
    /// use the same request pattern.
    /// </summary>
    IEnumerator SavePlayer()
    {
        string _url = GameManager.webAddress + "player";
        byte[] bytes = Encoding.UTF8.GetBytes(new SaveLoadPlayer().SendPlayer(playerStatsSO.playerManager.currentPlayerStats));
        var www = UnityWebRequest.Put(_url, bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        // Any transport or HTTP error is logged and reported to GameManager.NetworkError; the
        // handle is cleared below either way.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            gameManager.NetworkError();
        }
        uploadPlayer = null;
    }

    /// <summary>
    /// Waits on whatever WorkbenchTimer.UploadWorkbenches returns, so workbench saving follows that
    /// component's own logic; this wrapper only clears the handle when it is done.
    /// </summary>
    IEnumerator UploadWorkbenches()
    {
        yield return workbenchTimer.UploadWorkbenches();
        uploadWorkbenches = null;
    }

    /// <summary>
    /// The body is the tutorial state kept in PlayerPrefs under TutorialController.tutorialDataKey,
    /// sent as the already-serialized text it is stored as.
    /// </summary>
    IEnumerator UploadTutorialProgress()
    {
        string _url = GameManager.webAddress + "tutorial-save-data";
        byte[] bytes = Encoding.UTF8.GetBytes(PlayerPrefs.GetString(TutorialController.tutorialDataKey));
        var www = UnityWebRequest.Put(_url, bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            Debug.Log("Cannot Upload tutorial: " + www.error);
            gameManager.NetworkError();
        }

        uploadTutorialData = null;
    }

    /// <summary>
    /// The body comes from the PlotSequenceController on the tagged player object, which is looked
    /// up again on every pass.
    /// </summary>
    IEnumerator UploadPlayerPlotSeq()
    {
        string _url = GameManager.webAddress + "player-sequences";
        byte[] bytes = Encoding.UTF8.GetBytes(GameObject.FindGameObjectWithTag(playerTag).GetComponent<PlotSequenceController>().Save());
        var www = UnityWebRequest.Put(_url, bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            gameManager.NetworkError();
        }

        uploadPlayerPlotSeq = null;
    }

    IEnumerator UploadLearnedRecipes()
    {
        string _url = GameManager.webAddress + "learned-recipes";
        // The body text is built by PlayerLearnedRecipes with the current player ID passed in.
        byte[] bytes = Encoding.UTF8.GetBytes(playerLearnedRecipes.GetSaveString(GameManager.currentID));
        var www = UnityWebRequest.Put(_url, bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            gameManager.NetworkError();
        }
        uploadLearnedRecipes = null;
    }

    IEnumerator UploadPlayerRestObjects()
    {
        // The IsUpdated flag is cleared before the request is sent, so it ends up false even if
        // the upload fails; the ship deck, repair and ship chest uploads instead clear their flags
        // only on success.
        playerRestObjects.IsUpdated = false;
        string _url = GameManager.webAddress + "restorable-objects";
        // The current player ID is stored on the object before it is serialized whole with
        // JsonUtility, so the ID travels inside the body.
        playerRestObjects.localID = GameManager.currentID;
        string dataStr = JsonUtility.ToJson(playerRestObjects);
        byte[] bytes = Encoding.UTF8.GetBytes(dataStr);
        var www = UnityWebRequest.Put(_url, bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            gameManager.NetworkError();
        }
        uploadPlayerRestObjects = null;
    }

    IEnumerator UploadDeadPlayerLoot()
    {
        string _url = GameManager.webAddress + "player-body";
        // The body text is built by PlayerLoot with the current player ID passed in.
        byte[] _bytes = Encoding.UTF8.GetBytes(playerLoot.GetDataToSave(GameManager.currentID));
        var _www = UnityWebRequest.Put(_url, _bytes);
        _www.method = "POST";
        _www.SetRequestHeader("Content-Type", "application/json");
        yield return _www.SendWebRequest();

        if (_www.isNetworkError || _www.isHttpError)
        {
            Debug.Log(_www.error);
            gameManager.NetworkError();
        }
        uploadDeadPlayerLoot = null;
    }

    /// <summary>
    /// Public, so it can also be started from elsewhere; it still clears uploadPlayerQuests when it
    /// finishes.
    /// </summary>
    public IEnumerator UploadPlayerQuests()
    {
        string _url = GameManager.webAddress + "player-quests";

        PlayerQuestsController playerQuests = GameObject.FindGameObjectWithTag(playerTag).GetComponent<PlayerQuestsController>();

        AllQuestControllersData allQuestsData = new AllQuestControllersData();
        allQuestsData.questsData = new List<QuestControllerData>();
        allQuestsData.localID = GameManager.currentID;

        // Each quest is serialized to its own JSON string, so the body nests JSON text inside
        // JSON; with 3 quests, questsData holds 3 entries keyed by QuestID, and the star quest
        // travels separately in starQuest, not in that list.
        for (int i = 0; i < playerQuests.Quests.Count; i++)
        {
            QuestControllerData questData = new QuestControllerData();
            questData.questID = playerQuests.Quests[i].QuestID;
            questData.questControllerData = JsonUtility.ToJson(playerQuests.Quests[i]);
            allQuestsData.questsData.Add(questData);
        }

        QuestControllerData starQuestdata = new QuestControllerData();
        starQuestdata.questID = playerQuests.starQuest.QuestID;
        starQuestdata.questControllerData = JsonUtility.ToJson(playerQuests.starQuest);

        allQuestsData.starQuest = starQuestdata;

        allQuestsData.replaced = playerQuests.replaceQuest;

        byte[] _bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(allQuestsData));
        var _www = UnityWebRequest.Put(_url, _bytes);
        _www.method = "POST";
        _www.SetRequestHeader("Content-Type", "application/json");
        yield return _www.SendWebRequest();

        if (_www.isNetworkError || _www.isHttpError)
        {
            Debug.Log(_www.error);
            gameManager.NetworkError();
        }
        uploadPlayerQuests = null;
    }

    public IEnumerator UploadPlayerRewards()
    {
        string _url = GameManager.webAddress + "player-rewards";
        PlayerRewards playerRewards = GameObject.FindGameObjectWithTag(playerTag).GetComponent<PlayerRewards>();
        // Rewards are sent as ChestData pairs of count and reward id, under googleID set to the
        // current player ID; rewards of 2 of id 5 and 1 of id 9 give the entries (2, 5) and (1,
        // 9).
        AllChestData allData = new AllChestData();
        allData.googleID = GameManager.currentID;

        for (int i = 0; i < playerRewards.rewards.Count; i++)
        {
            allData.allChestDatas.Add(new ChestData(playerRewards.rewards[i].count, playerRewards.rewards[i].reward.id));
        }


        byte[] _bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(allData));
        var _www = UnityWebRequest.Put(_url, _bytes);
        _www.method = "POST";
        _www.SetRequestHeader("Content-Type", "application/json");
        yield return _www.SendWebRequest();

        if (_www.isNetworkError || _www.isHttpError)
        {
            Debug.Log(_www.error);
            gameManager.NetworkError();
        }
        uploadPlayerRewards = null;
    }

    IEnumerator SavePlayerTech()
    {
        string _url = GameManager.webAddress + "tech-list";
        // Serializes the playerTechnologies member of the list asset, not the asset itself.
        byte[] bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(playerTechnologies.playerTechnologies));
        var www = UnityWebRequest.Put(_url, bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            gameManager.NetworkError();
        }
        uploadPlayerTech = null;
    }

    IEnumerator UploadInventory()
    {
        string _url = GameManager.webAddress + "inventory";

        List<SlotData> slotDatas = new List<SlotData>();

        // Each slot is stored as its own JSON string next to its ItemID, in slot order, and every
        // slot is included whatever it holds; 24 slots give a slotsData array of 24 entries.
        foreach (InventorySlot slot in inventorySO.inventory.inventorySlots)
        {
            string json = JsonUtility.ToJson(slot);
            int id = slot.ItemID;
            slotDatas.Add(new SlotData(json, id));
        }

        AllSlotData allSlotData = new AllSlotData();
        allSlotData.slotsData = slotDatas.ToArray();
        allSlotData.localID = GameManager.currentID;

        byte[] bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(allSlotData));
        var www = UnityWebRequest.Put(_url, bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            gameManager.NetworkError();
        }
        uploadInventory = null;
    }

    /// <summary>
    /// Same body format as UploadInventory, built from EquipmentSlots and sent to its own endpoint.
    /// </summary>
    IEnumerator UploadEquipment()
    {
        string _url = GameManager.webAddress + "equipment";

        List<SlotData> slotDatas = new List<SlotData>();

        foreach (InventorySlot slot in inventorySO.inventory.EquipmentSlots)
        {
            string json = JsonUtility.ToJson(slot);
            int id = slot.ItemID;
            slotDatas.Add(new SlotData(json, id));
        }

        AllSlotData allSlotData = new AllSlotData();
        allSlotData.slotsData = slotDatas.ToArray();
        allSlotData.localID = GameManager.currentID;

        byte[] bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(allSlotData));
        var www = UnityWebRequest.Put(_url, bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            gameManager.NetworkError();
        }
        uploadEquipment = null;
    }

    /// <summary>
    /// Public, so it can also be started from elsewhere; it clears uploadPlayerChest on both of its
    /// exit paths.
    /// </summary>
    public IEnumerator UploadPlayerChest()
    {
        string _url = GameManager.webAddress + "player-chest-items";

        List<SlotData> slotDatas = new List<SlotData>();

        // With no chest loaded nothing is sent and the handle is cleared at once.
        if (playerChestSO.playerChest == null)
        {
            uploadPlayerChest = null;
            yield break;
        }

        // Flattens all chest lists into one array in list order; the list boundaries are not kept
        // in the body, so lists of 10 and 6 slots give 16 entries, the first 10 from list 0.
        for (int j = 0; j < playerChestSO.playerChest.playerChestLists.Count; j++)
        {
            for (int i = 0; i < playerChestSO.playerChest.playerChestLists[j].Count; i++)
            {
                InventorySlot slot = playerChestSO.playerChest.playerChestLists[j][i];
                string json = JsonUtility.ToJson(slot);
                int id = slot.ItemID;
                slotDatas.Add(new SlotData(json, id));
            }
        }

        AllSlotData allSlotData = new AllSlotData();
        allSlotData.slotsData = slotDatas.ToArray();
        allSlotData.localID = GameManager.currentID;

        byte[] bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(allSlotData));
        var www = UnityWebRequest.Put(_url, bytes);

        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            gameManager.NetworkError();
        }

        uploadPlayerChest = null;
    }

    IEnumerator UploadPlayerCloud()
    {
        string _url = GameManager.webAddress + "cloud-items";
        // Serializes the cloudItems member of the cloud storage asset.
        byte[] bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(cloudStorageSO.cloudItems));
        var www = UnityWebRequest.Put(_url, bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            gameManager.NetworkError();
        }

        uploadPlayerCloud = null;
    }

    IEnumerator UploadPlayerDiary()
    {
        string _url = GameManager.webAddress + "player-diary-notes";

        byte[] bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(playerDiarySO.playerDiary));

        var www = UnityWebRequest.Put(_url, bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            gameManager.NetworkError();
        }

        uploadPlayerDiary = null;
    }

    IEnumerator UploadShipDecks()
    {
        string _url = GameManager.webAddress + "player-ship-stuff";

        // Serializes the decks member of the ship stuff asset.
        byte[] bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(shipStuffStorageSO.decks));

        var www = UnityWebRequest.Put(_url, bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            gameManager.NetworkError();
        }
        else
        {
            Debug.Log("isUpdated = false");
            shipStuffStorageSO.isUpdated = false;
        }

        uploadShipDecks = null;
    }

    IEnumerator UploadPlayerRepairStorage()
    {
        string _url = GameManager.webAddress + "player-repair-items";

        // Serializes the repairItemList member of the repair storage asset.
        byte[] bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(repairStorageSO.repairItemList));

        var www = UnityWebRequest.Put(_url, bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            gameManager.NetworkError();
        }
        else
        {
            // As with the ship decks, the flag is cleared only on success.
            repairStorageSO.isUpdated = false;
        }

        uploadPlayerRepairStorage = null;
    }

    IEnumerator UploadPlayerLog()
    {
        string _url = GameManager.webAddress + "logs";

        // GetLog empties the stored log while building the body, so these lines are not kept for
        // another try if the request fails.
        byte[] bytes = Encoding.UTF8.GetBytes(logStorageSO.GetLog());

        var www = UnityWebRequest.Put(_url, bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        // A log upload failure is only written to the console and does not call NetworkError.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        uploadPlayerLog = null;
    }

    IEnumerator UploadPlayerPrefs()
    {
        // Cleared before the request, like the restorable objects flag, so it is false even if the
        // upload fails.
        prefsStorageSO.IsUpdated = false;
        string _url = GameManager.webAddress + "pref-records";

        byte[] bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(prefsStorageSO.recordsList));

        var www = UnityWebRequest.Put(_url, bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            gameManager.NetworkError();
        }

        uploadPlayerPrefs = null;
    }

    IEnumerator UploadShipChests()
    {
        string _url = GameManager.webAddress + "player-ship-chests";

        // The body text comes from the ship chest storage's own Save method.
        byte[] bytes = Encoding.UTF8.GetBytes(playerChestsStorageSO.Save());

        var www = UnityWebRequest.Put(_url, bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            // On failure the server's response body and status code are logged as well as the
            // error.
            Debug.Log(www.downloadHandler.text);
            Debug.Log(www.responseCode);
            Debug.Log(www.error);
            gameManager.NetworkError();
        }
        else
        {
            // The flag is cleared only after a successful upload.
            playerChestsStorageSO.isUpdated = false;
        }

        uploadShipChests = null;
    }

    IEnumerator UploadSceneChests()
    {
        string _url = GameManager.webAddress + "player-scene-chests";

        // The body text comes from SaveAllChestSave; unlike the ship chests, no update flag is
        // touched after the request.
        byte[] bytes = Encoding.UTF8.GetBytes(scenesChestsStorageSO.SaveAllChestSave());

        var www = UnityWebRequest.Put(_url, bytes);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.downloadHandler.text);
            Debug.Log(www.responseCode);
            Debug.Log(www.error);
            gameManager.NetworkError();
        }

        uploadSceneChests = null;
    }
}
