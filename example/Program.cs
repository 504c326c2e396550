/*
 * Runs the game without a player: it reads the server address and an optional prefs file from the
 * arguments, hooks scene and log events to print them, builds the start scene, then advances the
 * engine one frame per loop pass. Each pass first waits for the tagged GameManager, then taps any
 * open notice, fills in character creation once, and quits once an "autosave" log has been seen
 * and GameManager allows autosaving. The log callback and the loop share autosaveStarted, while
 * created and quitting make their actions one-shot. The exit code is 0 only if the engine reports
 * it has quit.
 */
using System;
using System.Net.Http;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: the host's part. Makes the start scene (StartScene), points the game at the server
/// stand-in given on the command line, runs the loop printing what the game does, taps what a new
/// player taps (the start-up notices, character creation) and, once the player has spawned and the
/// first autosave has reached the server, quits through GameManager.AppQuit.
/// Run: dotnet run --project example -- [http://127.0.0.1:5080/api/] [--prefs FILE]
/// </summary>
public static class Program
{
    /// <summary>
    /// Frame cap of 9000 passes, so a run that never reaches the autosave ends with exit code 1
    /// instead of looping forever.
    /// </summary>
    const int maxFrames = 30 * 60 * 5;

    public static int Main(string[] args)
    {
        string server = "http://127.0.0.1:5080/api/";
        // Every argument other than "--prefs" followed by a value is taken as the server address,
        // and the last one wins. A trailing "--prefs" with nothing after it falls to the else
        // branch and becomes the address.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--prefs" && i + 1 < args.Length)
            {
                PlayerPrefs.UseFile(args[++i]);
            }
            else
            {
                server = args[i].EndsWith("/") ? args[i] : args[i] + "/";
            }
        }
        Console.WriteLine("[Host] server " + server + ", device " + SystemInfo.deviceUniqueIdentifier);
        SceneManager.sceneUnloaded += scene =>
        {
            if (scene.name != string.Empty)
            {
                Console.WriteLine("[Scene] unloaded " + scene.name);
            }
        };
        SceneManager.activeSceneChanged += (from, to) => Console.WriteLine("[Scene] active " + to.name);
        bool autosaveStarted = false;
        Application.logMessageReceived += (text, stack, type) =>
        {
            // The |= latches the flag: once any message equals exactly "autosave", later messages
            // cannot clear it.
            autosaveStarted |= text == "autosave";
            if (type == LogType.Exception)
            {
                Console.WriteLine(stack);
            }
        };

        StartScene.Build(server);
        GameManager gameManager = null;
        bool created = false;
        bool quitting = false;
        for (int frame = 0; frame < maxFrames && !Engine.HasQuit; frame++)
        {
            // The predicate is never true, so only the second argument bounds how far the engine
            // advances in this call.
            Engine.RunUntil(() => false, 1);
            if (gameManager == null)
            {
                // The search repeats on every pass until the object is found, and continue skips
                // the rest of the pass so nothing below touches a null manager.
                GameObject go = GameObject.FindGameObjectWithTag("GameManager");
                gameManager = go != null ? go.GetComponent<GameManager>() : null;
                continue;
            }
            // This is checked on every pass, so notices shown one after another are each confirmed
            // in turn.
            if (gameManager.startingNotifications.startingNotificationsPanel.gameObject.activeInHierarchy)
            {
                Console.WriteLine("[Host] notice \"" + gameManager.startingNotifications.notificationSubject.text + "\": tap OK");
                gameManager.startingNotifications.ConfirmButton();
            }
            DemoPlayerManager creation = UnityEngine.Object.FindObjectOfType<DemoPlayerManager>();
            // The created flag keeps character creation to one run even while the
            // DemoPlayerManager stays in the scene on later frames.
            if (creation != null && !created)
            {
                created = true;
                Console.WriteLine("[Host] character creation: man, sailor, \"Robin\", Confirm");
                creation.SetPlayerGender(true);
                creation.SetSailor();
                // NameText is the child that MakeGenderSelectScene creates under
                // CharacterCreation.
                Text name = creation.transform.Find("NameText").GetComponent<Text>();
                name.text = "Robin";
                creation.Confirm(name);
            }
            // The quitting flag stops AppQuit from being called again on the frames that pass
            // before the engine reports HasQuit.
            if (autosaveStarted && gameManager.canAutoSavePlayer && !quitting)
            {
                quitting = true;
                Console.WriteLine("[Host] first autosave reached the server: " + ServerRecord(server, "player"));
                Console.WriteLine("[Host] quit");
                gameManager.AppQuit();
            }
        }
        Console.WriteLine(Engine.HasQuit ? "[Host] the game has quit" : "[Host] stopped after " + maxFrames + " frames");
        return Engine.HasQuit ? 0 : 1;
    }

    /// <summary>
    /// Sends a blocking GET to server + path + "?localID=" + the current ID, for example
    /// ".../api/player?localID=…". GetStringAsync throws on a non-success status, and the client is
    /// disposed after the call.
    /// </summary>
    static string ServerRecord(string server, string path)
    {
        using HttpClient client = new HttpClient();
        return client.GetStringAsync(server + path + "?localID=" + GameManager.currentID).GetAwaiter().GetResult();
    }
}
