/*
 * Fetches the server's starting settings one request at a time, in a fixed order, and hands each
 * response body to its storage's loader. Only when every request succeeds is GameManager told that
 * the starting info is in. A shared failed flag stops all later requests once one fails, and the
 * failure goes to GameManager.NetworkError. Awake must find GameManager on the same object before
 * StartingDownload is called.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Downloads the settings the server gives every player at start (notices, texts, shop, chests,
/// enemies, event islands, tech coins, diary notes), hands each to its loader and then tells
/// GameManager that the starting info is in.
/// </summary>
public class GameStartingParametersDownloader : MonoBehaviour
{
    public StartingNotifications startingNotifications;
    public LocalizationDictionary localizationDictionary;
    public ShopItemStorage shopItemStorage;
    public ScenesChestsStorage scenesChestsStorage;
    public EnemiesScenesStorage enemiesScenesStorage;
    public EnemyBaseStateStorage enemyBaseStateStorage;
    public IventLocationsSettings iventLocationsSettings;
    public TechCoinSettingsStorage techCoinSettingsStorage;
    public DiaryStorage diaryStorage;

    GameManager gameManager;
    bool failed;

    void Awake()
    {
        gameManager = GetComponent<GameManager>();
    }

    public void StartingDownload()
    {
        StartCoroutine(DownloadStartingParameters());
    }

    IEnumerator DownloadStartingParameters()
    {
        // Cleared at the start of each run, so a retry after a failure sends its requests again.
        failed = false;
        yield return Download("starting-notifications", startingNotifications.InitNotifications);
        foreach (Languages language in Enum.GetValues(typeof(Languages)))
        {
            // One request per Languages value. That same value tells AddLocalization which
            // language the text belongs to.
            yield return Download("localization?language=" + language, json => localizationDictionary.AddLocalization(language, json));
        }
        yield return Download("shop-items", shopItemStorage.LoadItems);
        yield return Download("chests-settings", scenesChestsStorage.InitChestsSettings);
        yield return Download("enemies-settings", enemiesScenesStorage.InitEnemiesSettings);
        yield return Download("enemy-base-states", enemyBaseStateStorage.Init);
        yield return Download("ivent-locations-settings", iventLocationsSettings.Init);
        yield return Download("tech-coin-settings", techCoinSettingsStorage.Init);
        yield return Download("diary-storage", diaryStorage.Load);
        // After a failure, NetworkError has already been called, so the end signal is withheld.
        if (!failed)
        {
            gameManager.EndDownloadStartingInfo();
        }
    }

    IEnumerator Download(string path, Action<string> load)
    {
        // After the first failure, later calls skip their request, so NetworkError is raised only
        // once per run.
        if (failed)
        {
            yield break;
        }
        UnityWebRequest www = UnityWebRequest.Get(GameManager.webAddress + path);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log("Cannot download " + path + ": " + www.error);
            failed = true;
            gameManager.NetworkError();
        }
        else
        {
            // The raw response text is passed on unparsed, so each loader does its own reading.
            load(www.downloadHandler.text);
        }
    }
}
