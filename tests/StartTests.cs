/*
 * Drives the game's start scene from end to end against a TestServer that each test starts with
 * its own command-line settings. Each test calls Start, which builds the scene at that server's
 * URL and returns the tagged GameManager. It then advances frames with Engine.RunUntil and presses
 * what a player would press: notice confirmations, character creation, and the buttons on the
 * error screens. Results are read from three places: the scene objects, the captured lines in
 * logs, and the records the server holds, which TestServer.Get fetches. The player's records are
 * keyed by Id, the device identifier the game sends as its localID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
/// <summary>
/// The start: GameManager in the start scene as the host's part makes it (example/StartScene), against a
/// server stand-in of the test's own: version check, starting parameters, start-up notices, the player's
/// route, the spawn and the saves.
/// </summary>
public class StartTests : GameTest
{
    /// <summary>
    /// The device's unique identifier is the localID the game sends, so records posted or read on a
    /// server here are keyed by it.
    /// </summary>
    static string Id
    {
        get { return SystemInfo.deviceUniqueIdentifier; }
    }

    // ---- jobs ----

    [Fact]
    public void ANewPlayerGoesThroughTheNoticesPromoAndCharacterCreationToASpawnedPlayerAtHomeAndItsSavesReachTheServer()
    {
        using TestServer server = new TestServer();
        GameManager gameManager = Start(server);

        // The starting parameters are in: texts localized, shop offers loaded, the first notice shown.
        Assert.True(Engine.RunUntil(() => NoticeShown(gameManager)));
        // Notices arrive in a fixed order, and each ConfirmButton press replaces the notice shown
        // with the next one.
        Assert.Equal("Welcome, castaway", gameManager.startingNotifications.notificationSubject.text);
        // Four offers are what the server's start data holds; the test without shop-items.json
        // checks that this list stays empty instead.
        Assert.Equal(4, StartScene.Asset<ShopItemStorage>().shopItems.Count);
        gameManager.startingNotifications.ConfirmButton();
        Assert.Equal("A new season", gameManager.startingNotifications.notificationSubject.text);
        gameManager.startingNotifications.ConfirmButton();

        // Unknown localID: the promo scene plays the intro, then character creation.
        Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<DemoPlayerManager>() != null));
        // An unknown localID sends the start through the promo scene, which is loaded additively
        // and logged as such.
        Assert.Contains("Log: [Scene] loaded Promo (additive)", logs);
        DemoPlayerManager creation = UnityEngine.Object.FindObjectOfType<DemoPlayerManager>();
        // The choices made here come back in the saved record below: the name Mira, and Inventor's
        // class stored as an integer.
        creation.SetPlayerGender(false);
        creation.SetInventor();
        Text name = creation.transform.Find("NameText").GetComponent<Text>();
        name.text = "Mira";
        creation.Confirm(name);

        // The server checks below read the record that character creation sent, so they wait for
        // playerLoaded first.
        Assert.True(Engine.RunUntil(() => gameManager.playerLoaded));
        Assert.Equal("Home", StartScene.Scenes.currentScene);
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        // A new player spawns at the home scene's MapPoint.
        Assert.Equal(GameObject.FindGameObjectWithTag("MapPoint").transform.position, player.transform.position);
        Assert.Equal("Mira", player.GetComponent<PlayerManager>().currentPlayerStats.playerName);
        // The island's camera follows the spawned player at its offset.
        player.transform.position += new Vector3(3, 0, 0);
        Engine.RunFrame();
        // One frame after the move, the camera sits at the player's position plus (0, 10, -10).
        Assert.Equal(player.transform.position + new Vector3(0, 10, -10), Camera.main.transform.position);
        // The prefab's listener of the enemies' hit (what EnemyAnimationEvents raises) makes it attacked.
        PlayerStateController state = player.GetComponent<PlayerStateController>();
        Assert.False(state.isAttacked);
        // Raising the shared event asset reaches the prefab's listener during the call itself, so
        // isAttacked is already true without a frame passing.
        StartScene.Asset<GameEvent>("enemyAttack").Raise();
        Assert.True(state.isAttacked);
        // TestServer.Get returns null for a failed request, and that null would make the Contains
        // checks fail.
        string saved = server.Get("player?localID=" + Id);
        Assert.Contains("\"playerName\":\"Mira\"", saved);
        Assert.Contains("\"playerClass\":" + (int)PlayerClass.Inventor, saved);
        // The 404 of a new player made fresh repair and ship-chest storages, ready for the ship.
        Assert.True(StartScene.Asset<RepairStorage>().isUpdated);
        Assert.True(StartScene.Asset<PlayerChestsStorage>().isUpdated);

        // The first autosave carries the quests, rewards and workbenches too.
        Assert.True(Engine.RunUntil(() => server.Get("player-quests?localID=" + Id) != null, 2000));
        Assert.True(Engine.RunUntil(() => gameManager.canAutoSavePlayer));
        Assert.NotNull(server.Get("player-rewards?localID=" + Id));
        Assert.NotNull(server.Get("items-in-craft?localID=" + Id));
        Assert.False(ScreenShown("NetworkErrorScreen"));

        // The server gone while the next autosave waits: the status check shows the network error and
        // that autosave is not started.
        server.Dispose();
        Assert.True(Engine.RunUntil(() => ScreenShown("NetworkErrorScreen"), 1000));
        // After 1050 more frames, logs must still hold exactly one autosave line, which is the
        // first autosave.
        Engine.RunFrames(30 * 35);
        Assert.Single(logs, "Log: autosave");
    }

    /// <summary>
    /// The server bans Id through its settings. The record posted beforehand makes the player
    /// known, so the promo is never loaded.
    /// </summary>
    [Fact]
    public void AKnownBannedPlayerGetsTheBanScreenAndGoesNoFurther()
    {
        using TestServer server = new TestServer("--ban", Id);
        server.Post("player", "{\"localID\":\"" + Id + "\",\"playerName\":\"Ann\"}");
        GameManager gameManager = Start(server);

        ConfirmNotices(gameManager);

        Assert.True(Engine.RunUntil(() => ScreenShown("BanScreen"), 3000));
        Engine.RunFrames(10);
        Assert.Equal("Start", StartScene.Scenes.currentScene);
        Assert.False(gameManager.saveOnPause);
        Assert.DoesNotContain("Log: [Scene] loaded Promo (additive)", logs);
    }

    [Fact]
    public void AServerOfAnotherVersionShowsTheOldVersionScreenInsteadOfTheNotices()
    {
        using TestServer server = new TestServer("--version", "0.9");
        // The server reports version 0.9, which differs from the game's own, so the start stops
        // before any notice.
        GameManager gameManager = Start(server);

        Assert.True(Engine.RunUntil(() => ScreenShown("OldVersionScreen"), 3000));
        Engine.RunFrames(10);
        Assert.False(NoticeShown(gameManager));
        Assert.Equal(string.Empty, StartScene.Scenes.currentScene);
    }

    // ---- rules and error paths ----

    [Fact]
    public void AServerOutOfServiceShowsItsDescriptionAndACountdown()
    {
        using TestServer server = new TestServer("--unavailable", "--description", "notice_welcome", "--timer", "3700");
        // The description setting is a localization key, and the screen shows the localized text
        // behind it.
        Start(server);

        Assert.True(Engine.RunUntil(() => ScreenShown("OutOfServiceScreen"), 3000));
        ServerOutOfService screen = GameObject.Find("Canvas").GetComponentInChildren<ServerOutOfService>();
        Assert.Equal("Gather wood and stone, build a raft and find the other islands.", screen.descriptionText.text);
        string shown = screen.timer.text;
        // The countdown starts from 3700 seconds, and the test expects its shown text to begin
        // with 1.
        Assert.StartsWith("1", shown);
        // The text must change within 100 frames, which shows the countdown ticks.
        Assert.True(Engine.RunUntil(() => screen.timer.text != shown, 100));
    }

    [Fact]
    public void AKnownPlayerAtSeaSkipsThePromoAndSpawnsOnTheGlobalMap()
    {
        using TestServer server = new TestServer();
        // inWalking true in the stored record sends a known player to the global map instead of
        // home.
        server.Post("player", "{\"localID\":\"" + Id + "\",\"playerName\":\"Ann\",\"playerGender\":true,\"inWalking\":true}");
        GameManager gameManager = Start(server);

        ConfirmNotices(gameManager);

        Assert.True(Engine.RunUntil(() => gameManager.playerLoaded, 3000));
        Assert.Equal("GlobalMap", StartScene.Scenes.currentScene);
        Assert.Equal("Ann", GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerManager>().currentPlayerStats.playerName);
        Assert.DoesNotContain("Log: [Scene] loaded Promo (additive)", logs);
    }

    [Fact]
    public void AStartingParameterTheServerCannotGiveRaisesTheNetworkErrorAndTheStartStops()
    {
        // A private copy of the start data goes into a uniquely named temp folder without
        // shop-items.json, so the server answers that one download with 404.
        string data = Path.Combine(Path.GetTempPath(), "start-data-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(data, "start"));
        foreach (string file in Directory.GetFiles(Path.Combine(StartScene.FindDataDir(), "start")))
        {
            if (!file.EndsWith("shop-items.json"))
            {
                File.Copy(file, Path.Combine(data, "start", Path.GetFileName(file)));
            }
        }
        // The folder is deleted in finally, so it is removed even when an assertion fails.
        try
        {
            using TestServer server = new TestServer("--data", data);
            GameManager gameManager = Start(server);

            Assert.True(Engine.RunUntil(() => ScreenShown("NetworkErrorScreen"), 3000));
            Engine.RunFrames(10);
            Assert.False(NoticeShown(gameManager));
            Assert.Contains("Log: Cannot download shop-items: HTTP/1.1 404 Not Found", logs);
            // No shop offers are loaded and the notices never show, so the start stops at the
            // network error.
            Assert.Empty(StartScene.Asset<ShopItemStorage>().shopItems);
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    [Fact]
    public void ANewPlayerTheServerCannotTakeGetsTheNetworkErrorAndNoHomeScene()
    {
        using TestServer server = new TestServer();
        GameManager gameManager = Start(server);
        ConfirmNotices(gameManager);
        Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<DemoPlayerManager>() != null));
        DemoPlayerManager creation = UnityEngine.Object.FindObjectOfType<DemoPlayerManager>();
        Text name = creation.transform.Find("NameText").GetComponent<Text>();
        name.text = "Mira";

        // The server is disposed after the creation scene opens but before Confirm, so the new
        // player's upload fails.
        server.Dispose();
        creation.Confirm(name);

        Assert.True(Engine.RunUntil(() => ScreenShown("NetworkErrorScreen"), 3000));
        Engine.RunFrames(30);
        Assert.DoesNotContain("Log: [Scene] loaded Home (additive)", logs);
        Assert.False(gameManager.playerLoaded);
    }

    // ---- helpers ----

    static GameManager Start(TestServer server)
    {
        // StartScene.Build assembles the scene against the given URL. One frame lets its objects
        // start before the tagged GameManager is fetched.
        StartScene.Build(server.Url);
        Engine.RunFrame();
        return GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
    }

    static bool NoticeShown(GameManager gameManager)
    {
        // activeInHierarchy is used, so a panel under a hidden parent counts as not shown.
        return gameManager.startingNotifications.startingNotificationsPanel.gameObject.activeInHierarchy;
    }

    static void ConfirmNotices(GameManager gameManager)
    {
        // Waits for the first notice, then confirms until the panel hides. The loop ends only when
        // a confirm leaves the panel hidden.
        Assert.True(Engine.RunUntil(() => NoticeShown(gameManager)));
        while (NoticeShown(gameManager))
        {
            gameManager.startingNotifications.ConfirmButton();
        }
    }

    static bool ScreenShown(string name)
    {
        // activeSelf reads the screen's own flag regardless of its parents. Transform.Find returns
        // null for a missing child, so an unknown name throws here instead of returning false.
        return GameObject.Find("Canvas").transform.Find(name).gameObject.activeSelf;
    }
}
