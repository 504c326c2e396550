/*
 * Signs the player in to Google Play Games and links the Google ID to the saved player.
 * GoogleTryLogin activates the Play Games platform and authenticates. On success the ID is stored
 * in the player stats, and SavePlayer posts the player as JSON to the game server, whose reply
 * decides between reloading the game and carrying on. DissconnectFromGoogle signs out, clears the
 * stored ID and uploads the empty value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using UnityEngine.Networking;
using System.Text;

public class SocialLogin : MonoBehaviour
{
    private GameManager gameManager;
    public GameEvent googleLoginEvent;

    public string SocialID { get; private set; }

    private void Awake()
    {
        gameManager = GetComponent<GameManager>();
    }

    public bool GoogleTryLogin(bool doNotSave = false)
    {
        bool result = false;

        Debug.Log("GoogleTryLogin");

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        // result is set inside the callback, so the method returns true only if authentication
        // succeeded before Authenticate returned; otherwise the caller sees false.
        Social.localUser.Authenticate(success =>
        {
            if (success)
            {
                // An empty or null ID keeps the previous SocialID.
                if (Social.localUser.id != string.Empty && Social.localUser.id != null)
                {
                    SocialID = Social.localUser.id;
                }

                Debug.Log("<color=blue>Success</color>");

                Debug.Log("googleID - " + SocialID);

                gameManager.playerStatsSO.playerManager.currentPlayerStats.googleID = SocialID;
                StartCoroutine(SavePlayer());

                result = true;
            }
            else
            {
                gameManager.saveOnPause = true;

                Debug.Log("<color=red>No success</color>");

            }
        });

        // Raised right after authentication starts, and raised again by SavePlayer when the reply
        // is not a reload.
        googleLoginEvent.Raise();

        return result;
    }

    public void TryConnectToGoogle()
    {
        if (GoogleTryLogin())
        {

        }
        else
        {
            Debug.Log("Do not connect to google");
        }
    }

    public void DissconnectFromGoogle()
    {
        PlayGamesPlatform.Instance.SignOut();
        gameManager.playerStatsSO.playerManager.currentPlayerStats.googleID = string.Empty;
        gameManager.StartUploadingParameters(true, string.Empty, "google");
        googleLoginEvent.Raise();
    }

    IEnumerator SavePlayer()
    {
        Debug.Log("Start save player");

        string url = GameManager.webAddress + "player";

        String playerForSave = new SaveLoadPlayer().SendPlayer(gameManager.playerStatsSO.playerManager.currentPlayerStats);

        byte[] bodyRaw = Encoding.UTF8.GetBytes(playerForSave);

        UnityWebRequest request = new UnityWebRequest(url, "POST");

        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.SendWebRequest();

        Debug.Log("answer - " + request.downloadHandler.text);

        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log(request.error);
            // Network or HTTP failures go to GameManager.NetworkError, and nothing else is
            // changed.
            gameManager.NetworkError();
        }
        else
        {
            // A reply of exactly 1 reloads the game; any other reply sets saveOnPause and raises
            // the login event.
            if (request.downloadHandler.text == "1")
            {
                gameManager.ReloadGame();
            }
            else
            {
                gameManager.saveOnPause = true;
                googleLoginEvent.Raise();
                Debug.Log("now we have googleID");
            }
        }
    }
}
