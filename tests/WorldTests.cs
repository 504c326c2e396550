/*
 * Exercises the world's components mostly in scenes assembled by hand from single objects. The
 * constructor builds the shared ScriptableObject assets (player stats, scenes, English
 * localization, time formatting) and swaps in a fresh PlayerBase; Dispose restores that and the
 * other statics saved at construction. The helpers create each object inactive, set its fields,
 * fill the remaining widget and event fields through Wire, and only then activate it, so its
 * wake-up code sees a complete setup. Tests that need the server use the shared TestServer under a
 * localID unique to each test instance. They run single save or load coroutines through
 * RunCoroutine and wait with Settle and Await, which advance many frames at a tiny time step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The world: the map screen and travel, energy, event islands, map zoom and markers, scene exits,
/// the ship's deck grid, the chests at home, on the ship and on islands, the camera and the weather.
/// </summary>
public class WorldTests : GameTest
{
    /// <summary>
    /// Scene names given to the hand-made ScenesManager and map. The island and home names double
    /// as localization keys for the map's titles.
    /// </summary>
    const string home = "L01_Home";
    const string island = "Island2";
    const string eventIsland = "EventIsland1";
    const string mapScene = "GlobalMap";
    const string shipScene = "PlayerShip";
    /// <summary>
    /// Item IDs looked up with First in Give and ChestSave. Each must exist in the list Items()
    /// loads, or those helpers throw.
    /// </summary>
    const int woodId = 1;
    const int stoneId = 2;
    const int berriesId = 9;

    /// <summary>
    /// Created once per instance and handed to the map, the player, travel and the pop-up, so all
    /// of them read and change the same player state.
    /// </summary>
    readonly PlayerStatsSO playerStatsSO;
    readonly ScenesManager scenesManager;
    readonly LocalizationDictionary localization;
    readonly RightTime rightTime;
    /// <summary>
    /// Field initializers run before the constructor body, so these capture the static values
    /// before the constructor replaces PlayerStats.playerBase. Dispose puts them back.
    /// </summary>
    readonly PlayerBase savedBase = PlayerStats.playerBase;
    readonly string savedAddress = GameManager.webAddress;
    readonly string savedID = GameManager.currentID;
    readonly bool savedDownloaded = GameDownloader.downloaded;
    /// <summary>
    /// Unique for each test instance, so records on the shared TestServer, which are keyed by
    /// localID, don't carry over between tests.
    /// </summary>
    readonly string localID = "world-" + Guid.NewGuid().ToString("N");
    /// <summary>
    /// Created on first use by Prefabs and kept inactive.
    /// </summary>
    GameObject prefabs;

    public WorldTests()
    {
        playerStatsSO = ScriptableObject.CreateInstance<PlayerStatsSO>();
        // LocReporter reads player state through a static, so it is pointed at this instance's
        // asset.
        LocReporter.playerStatsSO = playerStatsSO;
        scenesManager = ScriptableObject.CreateInstance<ScenesManager>();
        // Home, map and ship are known by these fields. The island is the only ordinary game scene
        // and the event island the only event scene.
        scenesManager.homeScene = home;
        scenesManager.globalMapScene = mapScene;
        scenesManager.playerShipScene = shipScene;
        scenesManager.gameScenes = new List<string> { island };
        scenesManager.iventScene = new List<string> { eventIsland };
        localization = ScriptableObject.CreateInstance<LocalizationDictionary>();
        // Entries keyed by scene name give the map its island titles and descriptions. The
        // underscore keys are the map's button and prompt texts, and mm and ss are the suffixes
        // RightTime writes into times such as 1m:30s.
        localization.AddLocalization(Languages.English, JsonUtility.ToJson(new LocalizationData
        {
            localizationItems = new[]
            {
                Loc(island, "Coral Bay", "A calm bay"),
                Loc(home, "Home", "Where it began"),
                Loc("_map_back_to_location", "Back", ""),
                Loc("_map_speed_up", "Speed up", ""),
                Loc("_map_select_location", "Choose an island", ""),
                Loc("energy", "Out of energy", "Refill it"),
                Loc("mm", "m", ""),
                Loc("ss", "s", "")
            }
        }));
        localization.LoadLocalizedText(Languages.English);
        rightTime = ScriptableObject.CreateInstance<RightTime>();
        rightTime.localizationDictionary = localization;
        // A fresh PlayerBase, so energy settings a test changes (addPower, addPowerTimer) go no
        // further than this instance.
        PlayerStats.playerBase = new PlayerBase();
    }

    public override void Dispose()
    {
        // Base cleanup runs first, then the statics captured at construction are put back.
        base.Dispose();
        PlayerStats.playerBase = savedBase;
        GameManager.webAddress = savedAddress;
        GameManager.currentID = savedID;
        GameDownloader.downloaded = savedDownloaded;
    }

    // ---- the map screen ----

    [Fact]
    public void TheMapShowsTheCurrentIslandWithTheGreenButtonAndDuringATripTheTargetTheRouteAndTheSpeedUpButton()
    {
        MakeGameManager();
        MakePlayer(Stats(home));
        MapScreen screen = MakeMap();

        // Before any trip, the marker sits on the island the player stands on and shows the
        // current-island sprite, while the other island's marker stays off.
        IslandManager current = screen.islands[home];
        Assert.True(current.currentIslandMarker.gameObject.activeSelf);
        Assert.Same(current.currentslandSprite, current.currentIslandMarker.GetComponent<Image>().sprite);
        Assert.False(screen.islands[island].currentIslandMarker.gameObject.activeSelf);
        // The green button, labeled Back, sits at the current island's enter point, 30 units below
        // its map place.
        Assert.Same(screen.map.greenSprite, screen.map.bottomButton.GetComponent<Image>().sprite);
        Assert.Equal("Back", screen.map.descriptionBottomButton.text);
        Assert.Equal(current.enterButtonPlace.position, screen.map.bottomButton.position);
        Assert.Equal("Choose an island", screen.map.locationName[0].text);
        Assert.False(screen.route.gameObject.activeSelf);
        // Without a trip there is no route and no map icon. The content offset checked next is
        // home's map place (40, -10) negated, which is (-40, 10).
        Assert.False(screen.map.mapIconTransform.gameObject.activeSelf);
        // The view is centred on the current island.
        Assert.Equal(new Vector2(-40, 10), screen.map.contentContainer.GetComponent<RectTransform>().anchoredPosition);

        // The target and inWalking are set and Initialize runs again, so the map is redrawn as for
        // a trip in progress.
        playerStatsSO.SetTargetIsland(island);
        playerStatsSO.playerManager.currentPlayerStats.inWalking = true;
        screen.map.Initialize();

        IslandManager target = screen.islands[island];
        // The marker has moved to the target island with the target sprite, and the map icon
        // starts at the first point of the route's Bezier path.
        Assert.Same(target.targetIslandSprite, target.currentIslandMarker.GetComponent<Image>().sprite);
        Assert.True(target.currentIslandMarker.gameObject.activeSelf);
        Assert.False(current.currentIslandMarker.gameObject.activeSelf);
        Assert.True(screen.route.gameObject.activeSelf);
        Assert.True(screen.map.mapIconTransform.gameObject.activeSelf);
        Assert.Equal(screen.route.GetComponent<BezierCurves>().bezierPath[0], screen.map.mapIconTransform.position);
        // During a trip the bottom button turns yellow and offers Speed up, and the title shows
        // the target's localized name.
        Assert.Same(screen.map.yellowSprite, screen.map.bottomButton.GetComponent<Image>().sprite);
        Assert.Equal("Speed up", screen.map.descriptionBottomButton.text);
        Assert.Equal("Coral Bay", screen.map.locationName[0].text);
    }

    [Fact]
    public void ChoosingAnIslandShowsItsNameDangerLevelTravelTimeAndEnergyCost()
    {
        MakeGameManager();
        MakePlayer(Stats(home));
        MapScreen screen = MakeMap();
        // One frame lets the map and islands finish starting before OnSelect.
        Engine.RunFrame();

        screen.islands[island].OnSelect();

        GlobalMap map = screen.map;
        Assert.True(map.locationPanel.gameObject.activeSelf);
        Assert.Equal("Coral Bay", map.locationName[1].text);
        Assert.Equal("A calm bay", map.location_description.text);
        // (0, 0) to (90, 0): 90 s on foot, 3 s by energy for 90 / 7 = 12 points.
        Assert.Equal(90, map.timeToTravel);
        // RightTime writes 90 s as 1m:30s with the localized suffixes. The 3 s fast trip is
        // written as 3s, with no minutes part.
        Assert.Equal("1m:30s", map.timerText.text);
        Assert.Equal("3s", map.timerGoldText.text);
        Assert.Equal("12", map.costTextInButton.text);
        Assert.True(map.locationSpeedButton.gameObject.activeSelf);
        Assert.True(map.locationSlowButton.gameObject.activeSelf);
        // Danger level 2 over three marks: the first two take the danger sprite and the last one
        // the normal sprite.
        Assert.Equal(new[] { map.spriteDanger, map.spriteDanger, map.spriteNormal }, map.dangerLevelLine.Select(l => l.GetComponent<Image>().sprite));
        // The island's recomendedLevel, which MakeMap sets to 4.
        Assert.Equal("4", map.recomendedLevelText.text);
        // Selecting an island also shows the route toward it.
        Assert.True(screen.route.gameObject.activeSelf);

        // The island the player is on offers no trip.
        screen.islands[home].OnSelect();
        Assert.False(map.locationSpeedButton.gameObject.activeSelf);
        Assert.False(map.locationSlowButton.gameObject.activeSelf);
    }

    [Fact]
    public void ChoosingAnIslandDuringATripChangesNothing()
    {
        MakeGameManager();
        PlayerStats stats = Stats(home);
        // The target and inWalking go into the stats before MakePlayer saves them, so the player
        // starts mid-trip.
        stats.toIsland = island;
        stats.inWalking = true;
        MakePlayer(stats);
        MapScreen screen = MakeMap();
        Engine.RunFrame();

        screen.islands[home].OnSelect();

        // Selecting another island mid-trip keeps the old target and leaves the panel closed.
        Assert.Equal(island, screen.map.targetLevel);
        Assert.False(screen.map.locationPanel.gameObject.activeSelf);
    }

    // ---- travel and energy through the server ----

    [Fact]
    public void ATripOnFootStartsOnTheServerFollowsTheServerClockAndEndsOnTheNewIsland()
    {
        // Points GameManager's static address and ID at the shared server and creates this
        // instance's blank record there.
        UseServer();
        MakeGameManager();
        // true adds a TravelController wired to the shared stats and scenes.
        PlayerManager player = MakePlayer(Stats(home), true);
        MapScreen screen = MakeMap();
        // Lets the player's start-up requests come back before the trip begins.
        Settle();
        TravelController travel = player.GetComponent<TravelController>();

        screen.islands[island].OnSelect();
        // Starts the trip on foot.
        screen.map.GoToNewSceneByRaft();

        Assert.True(playerStatsSO.InTravel());
        // timeWalking is the on-foot time: 90 s for the island at (90, 0).
        Assert.Equal(90f, player.currentPlayerStats.timeWalking);
        Assert.False(screen.map.locationPanel.gameObject.activeSelf);
        // timeToArrive turns positive only once the server's answer is in. Await polls at a tiny
        // time step so the wait hardly shortens the trip.
        Assert.True(Await(() => travel.timeToArrive > 0));
        Assert.InRange(travel.timeToArrive, 89f, 90f);
        // The server's walking stamp marks the trip's start and must lie within 3 s of now.
        Assert.True(Math.Abs((ServerTimer("walking") - DateTime.Now).TotalSeconds) < 3);
        // The map icon follows the route and shows the time left.
        Engine.RunFrames(20, 1f);
        Assert.InRange(travel.percentWalking, 20f, 26f);
        Assert.InRange(travel.timeToArrive, 68f, 72f);
        Assert.NotEqual(screen.route.GetComponent<BezierCurves>().bezierPath[0], screen.map.mapIconTransform.position);
        // The icon's timer shows the remaining time through the same RightTime formatting.
        Assert.Equal(rightTime.ToReadableString(travel.timeToArrive), screen.map.mapIconTimerText.text);

        // Up to 200 one-second frames, enough for the rest of the 90 s trip.
        Assert.True(Engine.RunUntil(() => !playerStatsSO.InTravel(), 200, 1f));
        // On arrival, the target island becomes the previous island, fromMap is set, and home
        // joins the traveled islands.
        Assert.Equal(island, playerStatsSO.PrevIsland());
        Assert.True(scenesManager.fromMap);
        Assert.Contains(home, player.currentPlayerStats.traveledIslands);
    }

    [Fact]
    public void FastTravelTakesEnergyAndAThirtiethOfTheTimeAndWithoutEnergyOpensTheEnergyPopUp()
    {
        UseServer();
        MakeGameManager();
        PlayerManager player = MakePlayer(Stats(home), true);
        MapScreen screen = MakeMap();
        Settle();

        screen.islands[island].OnSelect();
        // Pays with energy instead of walking time.
        screen.map.GoToNewSceneByGold();

        // 88 is left after the 12-point cost from the island's 90 / 7.
        Assert.Equal(88, player.currentPlayerStats.playerCurrentPower);
        // The trip becomes a thirtieth of 90 s: 3 s.
        Assert.Equal(3f, player.currentPlayerStats.timeWalking);
        // The bottom button hides for the paid trip.
        Assert.False(screen.map.bottomButton.gameObject.activeSelf);
        // The 3 s trip must end within 3000 frames.
        Assert.True(Engine.RunUntil(() => !playerStatsSO.InTravel(), 3000));
        Assert.Equal(island, playerStatsSO.PrevIsland());

        // Second round: 5 points are below the 12 that the trip back home costs.
        player.currentPlayerStats.playerCurrentPower = 5;
        playerStatsSO.SetTargetIsland(island);
        // Initialize runs again so the map draws its between-trips state before home is selected.
        screen.map.Initialize();
        screen.islands[home].OnSelect();
        screen.map.GoToNewSceneByGold();

        // Without enough energy there is no trip and no charge; the energy pop-up opens with its
        // localized subject, and the location panel closes.
        Assert.False(playerStatsSO.InTravel());
        Assert.Equal(5, player.currentPlayerStats.playerCurrentPower);
        Assert.True(screen.popUp.popUp.gameObject.activeSelf);
        Assert.Equal("Out of energy", screen.popUp.popUpSubject.text);
        Assert.False(screen.map.locationPanel.gameObject.activeSelf);
    }

    [Fact]
    public void ARunningTripIsShortenedByAnAdThroughTheServerAndSpedUpForEnergyAndBothSurviveARestart()
    {
        UseServer();
        MakeGameManager();
        PlayerStats stats = Stats(home);
        PlayerManager player = MakePlayer(stats, true);
        // The far island lies at (600, 0), so the trip on foot is 600 s.
        MapScreen screen = MakeMap(farIsland: true);
        Settle();
        TravelController travel = player.GetComponent<TravelController>();
        // The ad manager is added while its object is inactive and then activated, like the other
        // objects built here.
        AppodealManager ads = Inactive("Ads").AddComponent<AppodealManager>();
        ads.gameObject.SetActive(true);

        screen.islands[island].OnSelect();
        screen.map.GoToNewSceneByRaft();
        Assert.True(Await(() => travel.timeToArrive > 0));
        // 600 s, less the time the server's answer took.
        Assert.InRange(travel.timeToArrive, 598f, 600f);

        // TravelVideo asks the server to shorten the trip. The new time shows only once the answer
        // is in, hence the wait below.
        ads.TravelVideo();
        Assert.True(Await(() => travel.timeToArrive < 590));
        // About 60 s come off, leaving about 540 s, and the server's walking stamp moves back by
        // about a minute.
        Assert.InRange(travel.timeToArrive, 538f, 541f);
        Assert.InRange((DateTime.Now - ServerTimer("walking")).TotalSeconds, 59, 66);

        // The yellow button pays for the rest of the trip with energy: 540 / 7 = 77 points, and
        // the remaining time becomes a thirtieth.
        screen.map.GoToCurrentLocation();
        // 77 points come off the starting energy, which leaves about 23, give or take one.
        Assert.InRange(player.currentPlayerStats.playerCurrentPower, 22, 24);
        // The whole trip becomes 600 / 30 = 20 s.
        Assert.Equal(20f, player.currentPlayerStats.timeWalking);
        Engine.RunFrame();
        // 540 / 30 = 18 s remain; the range allows for frame timing.
        Assert.InRange(travel.timeToArrive, 16f, 19f);
        // The server's stamp moves so that a 20 s trip from it ends 18 s from now, which puts it
        // about 2 s ago.
        Assert.True(Await(() => (DateTime.Now - ServerTimer("walking")).TotalSeconds < 10));

        // A restart reads the trip's start and the clock from the server again.
        int clockReads = 0;
        // Counts the raises of startTravelingEvent, which the restart should cause once it has
        // read the trip back from the server.
        Listen(travel.startTravelingEvent, () => clockReads++);
        // Turning the player off and on runs its disable and enable handlers, as a restart would.
        player.gameObject.SetActive(false);
        player.gameObject.SetActive(true);
        Assert.True(Await(() => clockReads > 0));
        Engine.RunFrame();
        Assert.True(playerStatsSO.InTravel());
        // The shortened trip survives the restart: about 18 s remain, not 540.
        Assert.InRange(travel.timeToArrive, 15f, 19f);
        Assert.True(Engine.RunUntil(() => !playerStatsSO.InTravel(), 100, 1f));
        Assert.Equal(island, playerStatsSO.PrevIsland());
    }

    [Fact]
    public void EnergyComesBackForTheTimeSinceTheServersLastSaveStamp()
    {
        TestServer server = UseServer();
        // Five energy points for every 60 s.
        PlayerStats.playerBase.addPowerTimer = 60;
        PlayerStats.playerBase.addPower = 5;
        // The server's state is locked as TestServer.State requires, here while the stamp is
        // written.
        lock (server.State)
        {
            // The last-save stamp lies 600 s in the past.
            server.State.timers[("last-save", localID)] = DateTime.Now.AddSeconds(-600);
        }
        MakeGameManager();
        PlayerStats stats = Stats(home);
        // Starting at 40 so the refill can be told apart.
        stats.playerCurrentPower = 40;

        PlayerManager player = MakePlayer(stats, true);

        // 600 s at 5 points a minute: 50 points.
        Assert.True(Engine.RunUntil(() => player.currentPlayerStats.playerCurrentPower > 40, 3000));
        // 40 + 600 / 60 × 5 = 40 + 50 = 90.
        Assert.Equal(90, player.currentPlayerStats.playerCurrentPower);
        // The stamp is renewed, so the same time is not counted twice.
        Assert.True(Engine.RunUntil(() => (DateTime.Now - ServerTimer("last-save")).TotalSeconds < 5, 3000));
        // After 70 s of game time and a settle, power must still be 90, so the 600 s already
        // counted is not added again.
        Engine.RunFrames(70, 1f);
        Settle();
        Assert.Equal(90, player.currentPlayerStats.playerCurrentPower);
    }

    [Fact]
    public void WithoutTheServerTheTripDoesNotStartCountingAndTheNetworkErrorScreenIsRaised()
    {
        // A loopback port where no server is expected, so requests from the game fail.
        GameManager.webAddress = "http://127.0.0.1:1/api/";
        GameManager.currentID = localID;
        GameManager gameManager = MakeGameManager();
        int errors = 0;
        // Counts the network error raises, one for each failed request.
        Listen(gameManager.showNetworkErrorScreen, () => errors++);
        PlayerManager player = MakePlayer(Stats(home), true);
        MapScreen screen = MakeMap();
        Engine.RunFrame();

        screen.islands[island].OnSelect();
        screen.map.GoToNewSceneByRaft();

        // Waits for three failures within 3000 frames.
        Assert.True(Engine.RunUntil(() => errors >= 3, 3000));
        Engine.RunFrames(30, 1f);
        Assert.True(playerStatsSO.InTravel());
        // The trip stays pending with nothing walked.
        Assert.Equal(0f, player.GetComponent<TravelController>().percentWalking);

        // Back online after a restart, but the trip's start can't be fetched: it still does not end.
        TestServer server = UseServer();
        lock (server.State)
        {
            server.State.timers.Remove(("walking", localID));
        }
        // A new error after the restart shows that the missing trip start was noticed.
        int before = errors;
        player.gameObject.SetActive(false);
        player.gameObject.SetActive(true);
        Assert.True(Await(() => errors > before));
        Settle();
        Engine.RunFrames(30, 1f);
        // Still travelling after 30 more seconds: the trip cannot end without its start.
        Assert.True(playerStatsSO.InTravel());
    }

    // ---- event islands ----

    [Fact]
    public void AnEventIslandAppearsExpiresAndReappearsOnItsTimersSavedInPrefsAndPrefRecords()
    {
        MakeGameManager();
        MakePlayer(Stats(home));
        MapScreen screen = MakeMap();
        // Lifetime 0.5 s and frequency 1.5 s, so the island shows, hides and comes due again
        // within a couple of seconds.
        EventIslandParts parts = MakeEventIsland(screen, 0.5f, 1.5f);

        // A new island rolls at once (probability 1) and shows.
        Assert.True(parts.icon.gameObject.activeSelf);
        // The state goes both to PlayerPrefs and to the PlayerPrefsStorage records, and the
        // records hold the same values as text. cicle counts the appearances.
        Assert.Equal((int)IventLocationStatus.Show, PlayerPrefs.GetInt(eventIsland + " - status"));
        Assert.Equal(1, PlayerPrefs.GetInt(eventIsland + " - cicle"));
        Assert.Equal("2", Record(parts.prefs, eventIsland + " - status"));
        Assert.Equal("1", Record(parts.prefs, eventIsland + " - cicle"));
        Assert.NotNull(Record(parts.prefs, eventIsland + " - show"));

        // The island hides once its 0.5 s lifetime runs out, and its timer reads 0s.
        Assert.True(Engine.RunUntil(() => !parts.icon.gameObject.activeSelf, 5000));
        Assert.Equal("0s", parts.location.timerText.text);

        // It shows again when its frequency comes round, and the cycle counter reaches 2 in both
        // stores.
        Assert.True(Engine.RunUntil(() => parts.icon.gameObject.activeSelf, 5000));
        Assert.Equal(2, PlayerPrefs.GetInt(eventIsland + " - cicle"));
        Assert.Equal("2", Record(parts.prefs, eventIsland + " - cicle"));
    }

    [Fact]
    public void AnEventIslandKeepsItsSavedStateAcrossALoadAndStaysWhileThePlayerIsThere()
    {
        MakeGameManager();
        MakePlayer(Stats(home));
        // A show stamp 100 s old and the Show status, as an earlier session would leave them.
        new SaveLoadResource().SaveResourceTimer(eventIsland + " - show", DateTime.Now.AddSeconds(-100));
        PlayerPrefs.SetInt(eventIsland + " - status", (int)IventLocationStatus.Show);
        MapScreen screen = MakeMap();

        // Past its lifetime and not yet due again: hidden.
        EventIslandParts parts = MakeEventIsland(screen, 60, 600);
        Assert.False(parts.icon.gameObject.activeSelf);
        // Due again 600 − 100 = 500 s after the stamp, which reads 8m:20s, hence the 8m: prefix.
        Assert.StartsWith("8m:", parts.location.timeToRestText.text);
        // The first island object is destroyed, and a frame lets the destruction take effect
        // before a second one is built with other settings.
        UnityEngine.Object.Destroy(parts.location.gameObject);
        Engine.RunFrame();

        // Within its lifetime, with the player on it: shown, and it stays past its lifetime.
        new SaveLoadResource().SaveResourceTimer(eventIsland + " - show", DateTime.Now.AddSeconds(-0.3));
        // Shown 0.3 s ago with a 1.5 s lifetime, so it is still within its lifetime.
        parts = MakeEventIsland(screen, 1.5f, 600);
        Assert.True(parts.icon.gameObject.activeSelf);
        // PlayerTravelToLoc marks the player as there, and the record's status changes
        // accordingly.
        parts.location.PlayerTravelToLoc();
        Assert.Equal("3", Record(parts.prefs, eventIsland + " - status"));
        // A condition that never holds just lets 2000 frames pass, well past the 1.5 s lifetime.
        Engine.RunUntil(() => false, 2000);
        Assert.True(parts.icon.gameObject.activeSelf);

        // Once the player leaves, its run-out lifetime hides it.
        parts.location.PlayerLiveLoc();
        // Leaving sets the status back to Show.
        Assert.Equal((int)IventLocationStatus.Show, PlayerPrefs.GetInt(eventIsland + " - status"));
        // The lifetime has already run out, so the island hides within 100 frames.
        Assert.True(Engine.RunUntil(() => !parts.icon.gameObject.activeSelf, 100));

        // Switched off and on again, it still hears from the map that the player arrived there.
        parts.location.gameObject.SetActive(false);
        parts.location.gameObject.SetActive(true);
        // The map reports the arrival through SetPrevIsland and Initialize, which the re-enabled
        // island must still receive.
        playerStatsSO.SetPrevIsland(eventIsland);
        screen.map.Initialize();
        Assert.Equal((int)IventLocationStatus.PlayerInLocation, PlayerPrefs.GetInt(eventIsland + " - status"));
        Assert.True(parts.location.isPlayerOnLoc);
    }

    // ---- zoom, off-screen marker, minimap ----

    [Fact]
    public void TheMapZoomsWithinItsRangeAndTheRouteLineFollows()
    {
        // Built inactive so MapScale's fields are all set before it wakes.
        GameObject go = Inactive("Zoom");
        MapScale zoom = go.AddComponent<MapScale>();
        zoom.mapContent = Inactive("Content").AddComponent<RectTransform>();
        zoom.mapContent.gameObject.SetActive(true);
        zoom.patchContainer = new GameObject("Paths").transform;
        LineRenderer line = new GameObject("Route").AddComponent<LineRenderer>();
        line.transform.SetParent(zoom.patchContainer);
        zoom.slider = new GameObject("Slider").AddComponent<Slider>();
        go.SetActive(true);

        // Slider 0.75 sets the content scale to 0.75 and the route's width multiplier to 0.75 × 15
        // = 11.25.
        zoom.slider.value = 0.75f;
        zoom.ChangeZoom();
        Assert.Equal(new Vector3(0.75f, 0.75f, 0.75f), zoom.mapContent.localScale);
        Assert.Equal(11.25f, line.widthMultiplier);

        // 0.3 lies outside the accepted range, so the scale stays at 0.75.
        zoom.slider.value = 0.3f;
        zoom.ChangeZoom();
        Assert.Equal(0.75f, zoom.mapContent.localScale.x);

        // A step of 0.25 takes the scale from 0.75 to 1. A second step keeps it at 1, the top of
        // the range.
        zoom.ChangeZoom(0.25f);
        Assert.Equal(1f, zoom.mapContent.localScale.x, 3);
        zoom.ChangeZoom(0.25f);
        Assert.Equal(1f, zoom.mapContent.localScale.x, 3);
    }

    [Fact]
    public void TheOffScreenMarkerStaysOnTheEdgeTowardTheIslandUntilTheIslandIsSeen()
    {
        // Its four edge points lie at ±100 on each axis.
        MapTargeter targeter = MakeTargeter();
        GameObject marker = Inactive("Marker");
        MeshRenderer seen = marker.AddComponent<MeshRenderer>();
        MapTargeterActivator activator = marker.AddComponent<MapTargeterActivator>();
        activator.targeter = targeter.transform;
        activator.targetRect = new GameObject("Island").AddComponent<RectTransform>();
        activator.target = activator.targetRect;
        activator.target.position = new Vector3(500, 20, 0);
        marker.SetActive(true);

        Engine.RunFrames(2);
        Assert.True(targeter.gameObject.activeSelf);
        // The island at (500, 20) is clamped on x only, which puts the marker on the right edge at
        // (100, 20).
        Assert.Equal(new Vector3(100, 20, 0), targeter.transform.position);

        activator.target.position = new Vector3(-300, -400, 0);
        Engine.RunFrames(2);
        // (-300, -400) lies outside both ranges, so both coordinates are clamped: (-100, -100).
        Assert.Equal(new Vector3(-100, -100, 0), targeter.transform.position);

        // Once the marker's renderer reports that it is visible, the targeter hides.
        seen.isVisible = true;
        Engine.RunFrame();
        Assert.False(targeter.gameObject.activeSelf);

        // A marker that waits for its Init shows nothing before it, even with its island off screen.
        marker.SetActive(false);
        GameObject waiting = Inactive("Waiting");
        waiting.AddComponent<MeshRenderer>();
        MapTargeterActivator later = waiting.AddComponent<MapTargeterActivator>();
        // With workAfterStart false, this activator does nothing until Init is called.
        later.workAfterStart = false;
        later.targeter = targeter.transform;
        later.target = activator.target;
        later.targetRect = activator.targetRect;
        waiting.SetActive(true);
        Engine.RunFrames(2);
        // Two frames with its island off screen, and still no targeter.
        Assert.False(targeter.gameObject.activeSelf);
        later.Init();
        Engine.RunFrame();
        Assert.True(targeter.gameObject.activeSelf);
    }

    [Fact]
    public void MinimapIconsSitAroundThePlayerAtScaleAndArePinnedToTheEdge()
    {
        // The player and the icon share this position asset, and the icon places itself relative
        // to it.
        Vector3SO playerPosition = ScriptableObject.CreateInstance<Vector3SO>();
        PlayerConroller player = MakePlayer(Stats(home), position: playerPosition).GetComponent<PlayerConroller>();
        TransformSO mapTransform = ScriptableObject.CreateInstance<TransformSO>();
        TransformSO cameraTransform = ScriptableObject.CreateInstance<TransformSO>();
        RectTransform minimap = new GameObject("Minimap").AddComponent<RectTransform>();
        minimap.sizeDelta = new Vector2(200, 200);
        Camera minimapCamera = new GameObject("MinimapCamera").AddComponent<Camera>();
        // Half height of 50 world units. With offset 0.9, that gives 45 world units against 0.9 of
        // the minimap's 100-unit half width, which is 90.
        minimapCamera.orthographicSize = 50;
        GameObject iconPrefab = Inactive("Icon");
        iconPrefab.AddComponent<Image>();

        GameObject tree = Inactive("Tree");
        tree.transform.position = new Vector3(30, 0, 0);
        MinimapObject icon = tree.AddComponent<MinimapObject>();
        icon.IconPrefab = iconPrefab;
        icon.iconSprite = new Sprite("tree");
        icon.mapTransform = mapTransform;
        icon.minimapCameraTransform = cameraTransform;
        icon.playerPosition = playerPosition;
        icon.offset = 0.9f;
        tree.SetActive(true);
        // Three frames pass while the minimap and its camera are still unassigned.
        Engine.RunFrames(3);

        // The icon waits for the minimap and its camera.
        Assert.Equal(0, minimap.childCount);
        mapTransform.transform = minimap;
        cameraTransform.transform = minimapCamera.transform;
        // The icon appears once both transforms are set. The wait's result isn't asserted, because
        // the next checks fail without an icon.
        Engine.RunUntil(() => minimap.childCount > 0, 100);
        Engine.RunFrame();

        Transform shown = minimap.GetChild(0);
        Assert.Equal("tree", shown.GetComponent<Image>().sprite.name);
        // 90 minimap units over 45 world units: scale 2.
        AssertNear(new Vector3(60, 0, 0), shown.localPosition);
        // The icon keeps its place around the player as it walks, pinned to the edge when far.
        player.MoveToTarget(new Vector3(0, 0, 10));
        Assert.True(Engine.RunUntil(() => !player.playerHasDestinationToResource, 200));
        Engine.RunFrame();
        Vector3 at = player.transform.position;
        // Near the player, the icon's local position is the tree's x and z offset from the player,
        // doubled, with world z mapped to local y and negated.
        AssertNear(new Vector3(30 - at.x, -at.z, 0) * 2, shown.localPosition);
        player.MoveToTarget(new Vector3(-60, 0, 0));
        Assert.True(Engine.RunUntil(() => !player.playerHasDestinationToResource, 600));
        Engine.RunFrame();
        at = player.transform.position;
        // Far from the player, the icon keeps the same direction but is pinned at 90 units, the
        // edge radius.
        AssertNear(new Vector3(30 - at.x, -at.z, 0).normalized * 90, shown.localPosition);

        UnityEngine.Object.Destroy(tree);
        Engine.RunFrames(2);
        // Destroying the tree removes its icon from the minimap.
        Assert.Equal(0, minimap.childCount);
    }

    // ---- camera and weather ----

    [Fact]
    public void TheCameraFollowsThePlayerAtItsOffset()
    {
        CameraFollower follower = MakeCamera();
        GameObject player = new GameObject("Player");
        player.tag = "Player";
        player.transform.position = new Vector3(10, 0, 5);

        // Before the player is loaded, the camera follows targetPosition (1, 0, 0) plus the offset
        // (0, 12, -10), pitched 50 degrees.
        Assert.Equal(new Vector3(1, 12, -10), follower.transform.position);
        Assert.Equal(Quaternion.Euler(50, 0, 0).eulerAngles, follower.transform.rotation.eulerAngles);
        follower.OnPlayerWasLoaded();
        Engine.RunFrame();
        // The player at (10, 0, 5) plus the offset gives (10, 12, -5).
        Assert.Equal(new Vector3(10, 12, -5), follower.transform.position);
        // The ray caster's position is published to its Vector3SO.
        Assert.Equal(follower.rayCaster.position, follower.rayCasterPositionSO.value);

        player.transform.position = new Vector3(-4, 1, 2);
        Engine.RunFrame();
        // The player at (-4, 1, 2) plus the offset gives (-4, 13, -8).
        Assert.Equal(new Vector3(-4, 13, -8), follower.transform.position);
    }

    [Fact]
    public void TheInterfaceCameraShowsTheMapFullScreenWithoutThePlayerAndGivesTheCameraBackElsewhere()
    {
        CameraFollower follower = MakeCamera();
        Camera camera = follower.GetComponent<Camera>();
        follower.transform.rotation = Quaternion.Euler(50, 0, 0);
        // The current scene is the map, so the interface enables in map mode.
        scenesManager.currentScene = mapScene;
        GameObject ui = Inactive("Interface");
        Canvas canvas = ui.AddComponent<Canvas>();
        InterfaceCameraController controller = ui.AddComponent<InterfaceCameraController>();
        controller.scenesManager = scenesManager;
        ui.SetActive(true);
        Engine.RunFrame();

        // Map mode renders the canvas through the main camera, turns the camera straight on, and
        // culls only the Player layer.
        Assert.Equal(RenderMode.ScreenSpaceCamera, canvas.renderMode);
        Assert.Same(camera, canvas.worldCamera);
        Assert.Equal(Quaternion.identity, camera.transform.rotation);
        Assert.Equal(~(1 << LayerMask.NameToLayer("Player")), camera.cullingMask);

        // Default mode goes back to an overlay canvas with every layer (-1) and the stored
        // 50-degree pitch.
        controller.DefaultShowMode();
        Assert.Equal(RenderMode.ScreenSpaceOverlay, canvas.renderMode);
        Assert.Equal(-1, camera.cullingMask);
        Assert.Equal(Quaternion.Euler(50, 0, 0).eulerAngles, camera.transform.rotation.eulerAngles);

        // The map again, then the interface is switched off in play: the camera gets its view back.
        controller.ShowMapMode();
        // Deactivating the interface in map mode restores the camera's rotation and culling mask.
        ui.SetActive(false);
        Assert.Equal(Quaternion.Euler(50, 0, 0).eulerAngles, camera.transform.rotation.eulerAngles);
        Assert.NotEqual(~(1 << LayerMask.NameToLayer("Player")), camera.cullingMask);
    }

    [Fact]
    public void TheWeatherIsPickedByRarityAmongTheIslandsKinds()
    {
        // MakeCamera supplies Camera.main, under which the weather's particle is placed.
        MakeCamera();
        WeathersStorage storage = ScriptableObject.CreateInstance<WeathersStorage>();
        storage.weathers = new List<Weather>
        {
            MakeWeather(1, "sun", Color.yellow, 1.2f),
            MakeWeather(2, "rain", Color.gray, 0.6f),
            MakeWeather(3, "fog", Color.white, 0.4f)
        };
        // The island lists its kinds in its own order: fog never, rain always.
        WeatherController weather = MakeWeatherController(storage, new IdChance { id = 3, rarity = 0 }, new IdChance { id = 2, rarity = 5 });

        Engine.RunFrame();

        // Rain's colour and intensity reach the light.
        Assert.Equal(Color.gray, weather.light.color);
        Assert.Equal(0.6f, weather.light.intensity);
        ParticleSystem particle = Camera.main.GetComponentInChildren<ParticleSystem>();
        Assert.True(particle.isPlaying);
        // The particle sits under the camera at the weather's offset.
        Assert.Equal(new Vector3(0, 2, 3), particle.transform.localPosition);

        UnityEngine.Object.Destroy(weather.gameObject);
        Engine.RunFrames(2);
        // Destroying the controller removes its particle from the camera.
        Assert.Null(Camera.main.GetComponentInChildren<ParticleSystem>());
    }

    [Fact]
    public void WeatherRollsFollowTheRarities()
    {
        MakeCamera();
        WeathersStorage storage = ScriptableObject.CreateInstance<WeathersStorage>();
        storage.weathers = new List<Weather> { MakeWeather(1, "sun", Color.yellow, 1.2f), MakeWeather(2, "rain", Color.gray, 0.6f) };
        // Sun has rarity 3 and rain 1, so sun is expected in 3 / 4 of the rolls: 150 of 200.
        WeatherController weather = MakeWeatherController(storage, new IdChance { id = 1, rarity = 3 }, new IdChance { id = 2, rarity = 1 });
        Engine.RunFrame();

        int sunny = 0;
        for (int i = 0; i < 200; i++)
        {
            weather.GenerateWeather();
            if (weather.light.color == Color.yellow)
            {
                sunny++;
            }
        }
        // The range of 120 to 180 leaves room for chance.
        Assert.InRange(sunny, 120, 180);

        // A kind missing from the storage takes its chance with it; with none stored nothing changes.
        weather.weathersIDs = new List<IdChance> { new IdChance { id = 7, rarity = 5 }, new IdChance { id = 1, rarity = 0 }, new IdChance { id = 2, rarity = 5 } };
        weather.GenerateWeather();
        Assert.Equal(Color.gray, weather.light.color);
        // Only a kind that isn't stored: the light keeps rain's grey from the roll before.
        weather.weathersIDs = new List<IdChance> { new IdChance { id = 7, rarity = 1 } };
        weather.GenerateWeather();
        Assert.Equal(Color.gray, weather.light.color);
    }

    // ---- layers ----

    [Fact]
    public void AnObjectTakesItsNotesLayerOnceTheNoteIsInTheDiaryAndKeepsItsOwnLayerOtherwise()
    {
        PlayerDiary diary = ScriptableObject.CreateInstance<PlayerDiary>();
        GameObject rock = Inactive("Rock");
        rock.layer = LayerMask.NameToLayer("Enemy");
        SetLayerByNoteCondition condition = rock.AddComponent<SetLayerByNoteCondition>();
        condition.openNoteID = 4;
        condition.playerDiary = diary;
        condition.layer = LayerMask.GetMask("Tutorial");
        rock.SetActive(true);
        // A tagged Player exists, as it does in a playing scene.
        new GameObject("Player").tag = "Player";
        Engine.RunFrames(2);
        // Note 4 is not in the diary, so the rock keeps its own layer.
        Assert.Equal(LayerMask.NameToLayer("Enemy"), rock.layer);

        diary.json = "{\"diaryNotes\":[{\"noteID\":4}]}";
        // Loading a diary that holds note 4 switches the rock's layer at once.
        diary.Load();
        Assert.Equal(LayerMask.NameToLayer("Tutorial"), rock.layer);
        diary.json = "{\"diaryNotes\":[]}";
        // Reloading without the note switches it back.
        diary.Load();
        Assert.Equal(LayerMask.NameToLayer("Enemy"), rock.layer);
    }

    // ---- scene exits ----

    [Fact]
    public void WalkingIntoAMapIslandHarbourOrShipPointSavesAndLoadsThatScene()
    {
        using TestServer server = new TestServer();
        // The device identifier is the localID the started game uses.
        string id = SystemInfo.deviceUniqueIdentifier;
        // A known player whose fromIsland is Home, so the start spawns them at home without the
        // promo.
        server.Post("player", "{\"localID\":\"" + id + "\",\"playerName\":\"Ann\",\"playerGender\":true,\"fromIsland\":\"Home\"}");
        StartScene.Build(server.Url);
        Engine.RunFrame();
        GameManager gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        // The start-up notices are confirmed until the panel hides.
        Assert.True(Engine.RunUntil(() => gameManager.startingNotifications.startingNotificationsPanel.gameObject.activeInHierarchy));
        while (gameManager.startingNotifications.startingNotificationsPanel.gameObject.activeInHierarchy)
        {
            gameManager.startingNotifications.ConfirmButton();
        }
        Assert.True(Engine.RunUntil(() => gameManager.playerLoaded, 3000));
        Assert.Equal("Home", StartScene.Scenes.currentScene);

        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerManager>().currentPlayerStats.goldCoin = 77;
        WalkInto(new GameObject("ToMap").AddComponent<ToMapPoint>(), gameManager, "GlobalMap");
        // The changed gold count on the server shows that the exit uploads the player before the
        // scene changes.
        Assert.Contains("\"goldCoin\":77", server.Get("player?localID=" + id));

        // From the map the player lands at the island's map point; by the harbour, at its island point.
        ToIslandPoint toIsland = new GameObject("ToIsland").AddComponent<ToIslandPoint>();
        toIsland.sceneToLoading = "Island2";
        WalkInto(toIsland, gameManager, "Island2");
        // Coming from the map, the player lands at the island's MapPoint.
        Assert.Equal(GameObject.FindGameObjectWithTag("MapPoint").transform.position, GameObject.FindGameObjectWithTag("Player").transform.position);

        ToHarborPoint toHarbor = new GameObject("ToHarbor").AddComponent<ToHarborPoint>();
        toHarbor.sceneToLoading = "Island1";
        WalkInto(toHarbor, gameManager, "Island1");
        // The harbour exit clears fromMap, and the player lands at the IslandPoint.
        Assert.False(StartScene.Scenes.fromMap);
        Assert.Equal(GameObject.FindGameObjectWithTag("IslandPoint").transform.position, GameObject.FindGameObjectWithTag("Player").transform.position);

        ToShipPoint toShip = new GameObject("ToShip").AddComponent<ToShipPoint>();
        toShip.sceneToLoading = "PlayerShip";
        WalkInto(toShip, gameManager, "PlayerShip");
        // The ship exit saves PlayerShip as both fromIsland and toIsland.
        Assert.Contains("\"fromIsland\":\"PlayerShip\",\"toIsland\":\"PlayerShip\"", server.Get("player?localID=" + id));
        Assert.Equal("PlayerShip", GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerManager>().currentPlayerStats.fromIsland);
    }

    // ---- chests ----

    [Fact]
    public void TheHomeChestOpensTakesAndGivesItemsTakesAllSortsAndIsSavedThroughTheServer()
    {
        TestServer server = UseServer();
        // Marks the download as done; Dispose restores the saved flag.
        GameDownloader.downloaded = true;
        GameManager gameManager = MakeGameManager();
        // Last session's chest on the server: four stones in the fourth slot.
        server.Post("player-chest-items", ChestSave(new Dictionary<int, (int id, int count)> { { 3, (stoneId, 4) } }, 36, 36));
        // Runs only the chest download, so the save posted just before is what the game holds.
        RunDownload(gameManager, "DownloadPlayerChest");
        PlayerManager player = MakePlayer(Stats(home), inventory: true);
        Inventory inventory = player.GetComponent<Inventory>();
        // Five wood in the first bag slot.
        Give(inventory.inventorySlots[0], woodId, 5);
        PlayerChestSO chestSO = ScriptableObject.CreateInstance<PlayerChestSO>();
        // The uploader and the chest share this PlayerChestSO, so the upload sends what the chest
        // holds.
        gameManager.GetComponent<GameUploader>().playerChestSO = chestSO;
        GameObject chestObject = Inactive("PlayerChest");
        PlayerChest chest = chestObject.AddComponent<PlayerChest>();
        chest.storage = Items();
        chest.SO = chestSO;
        chestObject.SetActive(true);
        // Two frames let the chest load. Page 0, slot 3 then holds the downloaded stones.
        Engine.RunFrames(2);
        Assert.Equal(stoneId, chest.playerChestLists[0][3].ItemID);

        // The player taps the chest: its window opens on page 0.
        player.GetComponent<ResourceDetector>().currentResource = chestObject.transform;
        // With the detector's current resource on the chest, DisplayPlayerChest opens that chest's
        // window.
        InterfaceController ui = MakeInterface(inventory);
        PlayerChestDisplayer window = MakePlayerChestWindow(chestSO, inventory, ui);
        inventory.DisplayPlayerChest();
        Assert.True(window.gameObject.activeInHierarchy);
        // The displayers hold the chest's own slot objects, so changes to a slot show in its cell.
        Assert.Same(chest.playerChestLists[0][3], window.displayers[3].itemSlot);
        Assert.True(window.displayers[3].mainImage.gameObject.activeSelf);
        Assert.False(window.displayers[2].mainImage.gameObject.activeSelf);
        // Take all stays enabled while the chest holds anything; it turns off once the chest is
        // emptied below.
        Assert.True(window.TakeAllButton.interactable);

        // Dragging wood in and a stone out.
        inventory.inventorySlots[0].MergeSlots(chest.playerChestLists[0][1]);
        // MergeSlots moves the calling slot's item into the given slot: wood from bag 0 to chest
        // 1, and stones from chest 3 to bag 1.
        chest.playerChestLists[0][3].MergeSlots(inventory.inventorySlots[1]);
        Assert.Equal(woodId, chest.playerChestLists[0][1].ItemID);
        Assert.Equal(5, chest.playerChestLists[0][1].CurrentCount);
        Assert.Equal(stoneId, inventory.inventorySlots[1].ItemID);
        Assert.Equal(InventorySlot.noItemId, inventory.inventorySlots[0].ItemID);
        // The cells' icons follow both moves.
        Assert.True(window.displayers[1].mainImage.gameObject.activeSelf);
        Assert.False(window.displayers[3].mainImage.gameObject.activeSelf);

        // Two berries in slot 5, then Sort: berries come before wood, the slots are renumbered 0
        // to 35, and the first cell shows the count 2.
        Give(chest.playerChestLists[0][5], berriesId, 2);
        window.Sort();
        Assert.Equal(new[] { berriesId, woodId }, chest.playerChestLists[0].Take(2).Select(slot => slot.ItemID));
        Assert.Equal(Enumerable.Range(0, 36), chest.playerChestLists[0].Select(slot => slot.Index));
        Assert.Equal("2", window.displayers[0].countText.text);

        // The upload sends all 36 slots in the sorted order, together with this instance's
        // localID.
        RunUpload(gameManager, "UploadPlayerChest");
        AllSlotData saved = JsonUtility.FromJson<AllSlotData>(server.Get("player-chest-items?localID=" + localID));
        Assert.Equal(36, saved.slotsData.Length);
        Assert.Equal(new[] { berriesId, woodId }, saved.slotsData.Take(2).Select(d => d.itemID));
        Assert.Equal(localID, saved.localID);

        // Take all moves the 5 wood and 2 berries into the bag and turns its button off once the
        // chest is empty.
        window.TakeAll();
        Assert.All(chest.playerChestLists[0], slot => Assert.Equal(InventorySlot.noItemId, slot.ItemID));
        Assert.Equal(5, inventory.inventorySlots.Where(slot => slot.ItemID == woodId).Sum(slot => slot.CurrentCount));
        Assert.Equal(2, inventory.inventorySlots.Where(slot => slot.ItemID == berriesId).Sum(slot => slot.CurrentCount));
        Assert.False(window.TakeAllButton.interactable);
    }

    [Fact]
    public void AShipChestOnItsDeckCellIsOpenedFilledAndTakenFromAndSavedThroughTheServer()
    {
        TestServer server = UseServer();
        GameManager gameManager = MakeGameManager();
        // The player stands in the ship scene.
        PlayerManager player = MakePlayer(Stats(shipScene), inventory: true);
        Inventory inventory = player.GetComponent<Inventory>();
        Give(inventory.inventorySlots[0], woodId, 7);
        // A chest on floor 0, cell 0, with three stones in slot 0.
        Ship ship = MakeShip(ChestsSave(0, 0, new Dictionary<int, (int id, int count)> { { 0, (stoneId, 3) } }));
        // The inventory and the uploader both use the ship's chest storage.
        inventory.playerChestsStorageSO = ship.chests;
        gameManager.GetComponent<GameUploader>().playerChestsStorageSO = ship.chests;
        // Three frames let the cells build their chest from the stored decks.
        Engine.RunFrames(3);

        // The chest building stands on its cell with its stored contents.
        ShipCellManager cell = ship.cells[0][0];
        ShipChestManager built = cell.GetComponentInChildren<ShipChestManager>();
        Assert.NotNull(built);
        Assert.True(built.enabled);
        Assert.Equal(25, built.gameObject.layer);
        Assert.Same(ship.chests.playerChests[0], built.oneChest);
        Assert.Equal(8, built.oneChest.inventorySlots.Count(slot => slot.available));

        // The player taps it, as the ship chest layer's animation event does.
        ship.stuff.SetCurrentCellManager(built.GetComponentInParent<ShipCellManager>());
        // The current cell and the current chest are both set before the window opens.
        ship.chests.SetCurrentChest(built.oneChest);
        InterfaceController ui = MakeInterface(inventory);
        ShipChestDisplay window = MakeShipChestWindow(ship.chests, inventory, ui);
        inventory.DisplayShipChest();
        Assert.True(window.gameObject.activeInHierarchy);
        // The window's cells hold the chest's own slot objects.
        Assert.Same(built.oneChest.inventorySlots[0], window.displayers[0].itemSlot);
        Assert.True(window.displayers[0].mainImage.gameObject.activeSelf);

        // Wood goes into chest slot 1, and its cell shows it.
        inventory.inventorySlots[0].MergeSlots(built.oneChest.inventorySlots[1]);
        Assert.Equal(woodId, built.oneChest.inventorySlots[1].ItemID);
        Assert.True(window.displayers[1].mainImage.gameObject.activeSelf);
        // A locked slot takes nothing.
        Give(inventory.inventorySlots[0], berriesId, 1);
        // Slot 20 lies past the eight available slots.
        inventory.inventorySlots[0].MergeSlots(built.oneChest.inventorySlots[20]);
        Assert.Equal(InventorySlot.noItemId, built.oneChest.inventorySlots[20].ItemID);

        RunUpload(gameManager, "UploadShipChests");
        ChestsList saved = JsonUtility.FromJson<ChestsList>(server.Get("player-ship-chests?localID=" + localID));
        // The save keeps the chest's deck position: floor 0, cell 0.
        Assert.Equal((0, 0), (saved.chestSaves[0].floorIndex, saved.chestSaves[0].cellIndex));
        AllSlotData slots = JsonUtility.FromJson<AllSlotData>(saved.chestSaves[0].chestData);
        // Stones stay in slot 0 and the wood sits in slot 1.
        Assert.Equal(new[] { stoneId, woodId }, slots.slotsData.Take(2).Select(d => d.itemID));

        window.TakeAll();
        Assert.All(built.oneChest.inventorySlots, slot => Assert.Equal(InventorySlot.noItemId, slot.ItemID));
        // Take all returns the 3 stones and 7 wood to the bag.
        Assert.Equal(3, inventory.inventorySlots.Where(slot => slot.ItemID == stoneId).Sum(slot => slot.CurrentCount));
        Assert.Equal(7, inventory.inventorySlots.Where(slot => slot.ItemID == woodId).Sum(slot => slot.CurrentCount));
    }

    [Fact]
    public void IslandChestsKeepTheirLootUntilEmptiedStayEmptyAfterAndOverTheCapSomeAreHidden()
    {
        TestServer server = UseServer();
        GameManager gameManager = MakeGameManager();
        // A cap of two chests on the island.
        ScenesChestsStorage storage = MakeSceneChestsStorage(2);
        gameManager.GetComponent<GameUploader>().scenesChestsStorageSO = storage;
        Inventory inventory = MakePlayer(Stats(island), inventory: true).GetComponent<Inventory>();
        GameEvent playerLoaded = ScriptableObject.CreateInstance<GameEvent>();
        // Registers the island scene's builder. The returned list is refilled each time the scene
        // loads.
        List<ControlledChest> chests = RegisterChestIsland(storage, playerLoaded);

        // Loading builds the chests, and raising playerLoaded runs the controller's Init, which
        // applies the cap.
        LoadIsland();
        playerLoaded.Raise();
        // Three new chests, a cap of two: one is hidden for good.
        Assert.Equal(2, chests.Count(c => c.gameObject.activeSelf));
        ControlledChest capped = chests.Single(c => !c.gameObject.activeSelf);
        // At this point a single chest save is recorded.
        Assert.Equal(string.Empty, storage.allChestSave.sceneChestSaves.Single().chestDrop);

        // Opened, one stack taken, closed: the rest is kept.
        ControlledChest opened = chests.First(c => c.gameObject.activeSelf);
        // Name plus position identifies a chest across reloads, since every load builds new
        // objects.
        string openedName = opened.name + opened.transform.position;
        // AddItems fills the chest's loot with its fixed 3 wood and 2 stones.
        inventory.AddItems(opened.dropContainer);
        Assert.Equal(new[] { woodId, stoneId }, opened.dropContainer.loot.Take(2).Select(slot => slot.ItemID));
        opened.dropContainer.loot[0].MergeSlots(inventory.inventorySlots[0]);
        Assert.Equal(woodId, inventory.inventorySlots[0].ItemID);
        // With stones left, the check keeps the chest shown and a second save is recorded.
        opened.dropContainer.CheckForDestroy();
        Assert.True(opened.gameObject.activeSelf);
        Assert.Equal(2, storage.allChestSave.sceneChestSaves.Count);

        LeaveIsland();
        LoadIsland();
        playerLoaded.Raise();
        // After the reload, the opened chest is found again by its name and position.
        ControlledChest again = chests.Single(c => c.name + c.transform.position == openedName);
        // The saved loot is restored, not rolled again: the wood slot is empty and 2 stones
        // remain.
        Assert.True(again.dropContainer.isGenerated);
        Assert.Equal(InventorySlot.noItemId, again.dropContainer.loot[0].ItemID);
        Assert.Equal(stoneId, again.dropContainer.loot[1].ItemID);
        Assert.Equal(2, again.dropContainer.loot[1].CurrentCount);
        // The capped chest stays hidden, and two chests are shown.
        Assert.False(chests.Single(c => c.transform.position == capped.transform.position).gameObject.activeSelf);
        Assert.Equal(2, chests.Count(c => c.gameObject.activeSelf));

        // Emptied: hidden, and it stays hidden.
        inventory.AddItems(again.dropContainer);
        // Taking the last stack and running the check hides the chest.
        again.dropContainer.loot[1].MergeSlots(inventory.inventorySlots[1]);
        again.dropContainer.CheckForDestroy();
        Assert.False(again.gameObject.activeSelf);
        LeaveIsland();
        LoadIsland();
        // After a reload only the untouched chest is shown.
        Assert.Equal(1, chests.Count(c => c.gameObject.activeSelf));

        // Both saves go up, named after the island, _Chest_ and their chest.
        RunUpload(gameManager, "UploadSceneChests");
        AllChestSave saved = JsonUtility.FromJson<AllChestSave>(server.Get("player-scene-chests?localID=" + localID));
        Assert.Equal(2, saved.sceneChestSaves.Count);
        Assert.All(saved.sceneChestSaves, save => Assert.Equal(string.Empty, save.chestDrop));
        Assert.All(saved.sceneChestSaves, save => Assert.StartsWith(island + "_Chest_", save.chestName));
    }

    [Fact]
    public void AfterARestartTheDownloadedChestSavesHideTheChestsAlreadyOpened()
    {
        TestServer server = UseServer();
        GameManager gameManager = MakeGameManager();
        // A cap of three, so no chest is hidden by the cap.
        ScenesChestsStorage storage = MakeSceneChestsStorage(3);
        gameManager.GetComponent<GameDownloader>().scenesChestsStorageSO = storage;
        // The name joins 10, 0 and 5, the position (10, 0, 5) of the middle chest built for index
        // 1.
        server.Post("player-scene-chests", JsonUtility.ToJson(new AllChestSave
        {
            localID = localID,
            sceneChestSaves = new List<SceneChestSave> { new SceneChestSave(island + "_Chest_" + 10 + 0 + 5, string.Empty) }
        }));
        List<ControlledChest> chests = RegisterChestIsland(storage, ScriptableObject.CreateInstance<GameEvent>());

        // The scene wakes before the download, so every chest starts as new.
        LoadIsland();
        // The island loads before the download, so every closed chest starts out shown.
        Assert.All(chests, c => Assert.True(c.resource.gameObject.activeSelf));
        // The download applies the saved record and hides the middle chest.
        RunDownload(gameManager, "DownloadSceneChests");

        Assert.Equal(new[] { true, false, true }, chests.Select(c => c.resource.gameObject.activeSelf));
    }

    // ---- the ship's decks ----

    [Fact]
    public void EachDeckGridLaysOutItsCellsAndATapSelectsTheCellForBuildMode()
    {
        UseServer();
        // The camera gets a Dragger, switched off.
        MakeCamera().gameObject.AddComponent<Dragger>().enabled = false;
        Ship ship = MakeShip(ChestsSave(0, 0, new Dictionary<int, (int id, int count)>()));
        Engine.RunFrames(3);
        // The storage's Meshes hold the scene's deck meshes in order.
        Assert.Equal(ship.meshes, ship.stuff.Meshes);

        // Deck 0: six cells three wide; the disabled one has no tile.
        GridGenerator grid = ship.meshes[0].gridGenerator;
        // Three columns by two rows: tile 0 at (-1, 0, 0.5) and tile 5 at (1, 0, -0.5), so tiles
        // lie one unit apart around the deck's centre.
        Assert.Equal(6, grid.tiles.Count);
        Assert.Equal(new Vector3(-1, 0, 0.5f), grid.tiles[0].transform.localPosition);
        Assert.Equal(new Vector3(1, 0, -0.5f), grid.tiles[5].transform.localPosition);
        // Cell 5 is disabled, so its tile is inactive.
        Assert.False(grid.tiles[5].activeSelf);
        // The chest's cell is drawn busy and an empty cell free.
        Assert.Same(grid.busyMaterial, grid.tiles[0].GetComponent<Renderer>().sharedMaterial);
        Assert.Same(grid.freeMaterial, grid.tiles[1].GetComponent<Renderer>().sharedMaterial);

        object sender = null;
        // NewManagerSet passes the chosen cell as its sender.
        ship.stuff.NewManagerSet += (o, e) => sender = o;
        // A click whose raycast hit tile 2 selects cell 2 of deck 0.
        ship.meshes[0].OnPointerClick(new PointerEventData(null) { pointerCurrentRaycast = new RaycastResult { gameObject = grid.tiles[2] } });
        Assert.Same(ship.cells[0][2], ship.stuff.currentCellManager);
        Assert.Same(ship.cells[0][2], sender);

        // Build mode's rotate turns the building a quarter each time, West back to North.
        ship.stuff.Rotate(0, 0, MeshInteraction.GetNextDirection(ship.stuff.GetCell(0, 0).dir));
        // One step from the chest's stored direction gives East.
        Assert.Equal(Direction.East, ship.stuff.GetCell(0, 0).dir);
        // Norht is the enum's own spelling.
        Assert.Equal(Direction.Norht, MeshInteraction.GetNextDirection(Direction.West));

        // Emptying the chest's cell removes the building and redraws the grid.
        ship.stuff.EmptyCell(0, 0);
        // A frame after the cell is emptied, the building is gone, its tile is free and the chest
        // storage is empty.
        Engine.RunFrame();
        Assert.Null(ship.cells[0][0].GetComponentInChildren<ShipChestManager>());
        Assert.Same(grid.freeMaterial, grid.tiles[0].GetComponent<Renderer>().sharedMaterial);
        Assert.Empty(ship.chests.playerChests);

        // The upper deck is all disabled, so build mode can't go up until a cell is restored.
        ship.stuff.ActivateMesh();
        // Every cell of deck 1 is disabled, so the deck stays locked and UpFloor keeps floor 0.
        Assert.False(ship.meshes[1].Unlocked);
        ship.floors.currentFloorIndex = 0;
        ship.stuff.UpFloor();
        Assert.Equal(0, ship.floors.currentFloorIndex);
        // Restoring cell 0 of deck 1 makes it an empty cell.
        ship.stuff.EmptyCellsAfterRestore(new List<DeckCell> { new DeckCell { floor = 1, index = 0 } });
        // An autosave in between leaves the loaded decks readable.
        GameManager gameManager = MakeGameManager();
        gameManager.GetComponent<GameUploader>().shipStuffStorageSO = ship.stuff;
        // The upload runs between the restore and the next UpFloor.
        RunUpload(gameManager, "UploadShipDecks");
        // Deck 1 is now unlocked with its first tile shown, and UpFloor moves to it, showing deck
        // 1's mesh and hiding deck 0's.
        Assert.True(ship.meshes[1].Unlocked);
        Assert.True(ship.meshes[1].gridGenerator.tiles[0].activeSelf);
        ship.stuff.UpFloor();
        Assert.Equal(1, ship.floors.currentFloorIndex);
        Assert.True(ship.meshes[1].gameObject.activeSelf);
        Assert.False(ship.meshes[0].gameObject.activeSelf);
    }

    [Fact]
    public void WalkingThroughADeckDoorSwitchesTheMarkedObjectsAndThePlayersDeck()
    {
        GameObject shipRoot = new GameObject("Ship");
        GameObject roof = new GameObject("Roof");
        roof.transform.SetParent(shipRoot.transform);
        // Roof and Lamp both carry OffType, but only Roof is named in offByPath.
        roof.AddComponent<OffType>();
        GameObject lamp = new GameObject("Lamp");
        lamp.transform.SetParent(shipRoot.transform);
        lamp.AddComponent<OffType>();
        GameObject floors = Inactive("Floors", shipRoot.transform);
        FloorsManager floorsManager = floors.AddComponent<FloorsManager>();
        floorsManager.ship = ScriptableObject.CreateInstance<PlayerShipStuffStorage>();
        GameObject door = Inactive("Door", shipRoot.transform);
        BoxCollider doorCollider = door.AddComponent<BoxCollider>();
        FloorSwithcer switcher = door.AddComponent<FloorSwithcer>();
        switcher.floorsManager = floorsManager;
        switcher.enterFloorIndex = 0;
        switcher.exitFloorIndex = 1;
        switcher.offTransforms = new List<Transform>();
        switcher.onTransforms = new List<Transform>();
        switcher.offByPath = new List<string> { "Roof" };
        door.SetActive(true);
        GameObject player = new GameObject("Player");
        player.tag = "Player";
        BoxCollider playerCollider = player.AddComponent<BoxCollider>();

        // Entering turns Roof off, leaves Lamp on and puts the player on the enter floor, 0.
        Engine.SendTriggerEnter(doorCollider, playerCollider);
        Assert.False(roof.activeSelf);
        Assert.True(lamp.activeSelf);
        Assert.Equal(0, floorsManager.playerFloorIndex);

        // Leaving turns Roof back on and puts the player on the exit floor, 1.
        Engine.SendTriggerExit(doorCollider, playerCollider);
        Assert.True(roof.activeSelf);
        Assert.Equal(1, floorsManager.playerFloorIndex);
    }

    // ---- helpers: the map ----

    class MapScreen
    {
        /// <summary>
        /// The parts of the hand-made map that tests reach into.
        /// </summary>
        public GlobalMap map;
        public PopUpController popUp;
        /// <summary>
        /// Keyed by scene name, as passed to AddIsland.
        /// </summary>
        public Dictionary<string, IslandManager> islands = new Dictionary<string, IslandManager>();
        public Transform route;
        public MapTargeter targeter;
    }

    class EventIslandParts
    {
        /// <summary>
        /// The event island's component, its icon and the prefs storage it writes to.
        /// </summary>
        public IventLocation location;
        public Transform icon;
        public PlayerPrefsStorage prefs;
    }

    MapScreen MakeMap(bool farIsland = false)
    {
        MapScreen screen = new MapScreen();
        // Everything is built under one inactive root and activated at the end, so all fields are
        // set first.
        GameObject ui = Inactive("Interface");
        screen.popUp = ui.AddComponent<PopUpController>();
        // Wire fills the pop-up's remaining widget and event fields.
        Wire(screen.popUp);
        screen.popUp.localizationDictionary = localization;
        screen.popUp.playerStatsSO = playerStatsSO;
        // Keys into the localization: energy gives the pop-up's subject.
        screen.popUp.energyGetSubject = "energy";
        screen.popUp.confirmText = "confirm";
        screen.popUp.showVideoText = "video";

        GameObject mapObject = Inactive("GlobalMap", ui.transform);
        GlobalMap map = mapObject.AddComponent<GlobalMap>();
        screen.map = map;
        Wire(map);
        map.localizationDictionary = localization;
        map.playerStatsSO = playerStatsSO;
        map.rightTime = rightTime;
        map.yellowSprite = new Sprite("yellow");
        map.greenSprite = new Sprite("green");
        map.spriteDanger = new Sprite("danger");
        map.spriteNormal = new Sprite("normal");
        // Wire makes bottomButton a bare RectTransform, so the Image the tests read the sprite
        // from is added here.
        map.bottomButton.gameObject.AddComponent<Image>();
        map.mapIconTransform.gameObject.AddComponent<Canvas>();
        // Index 0 is the map's title and index 1 the panel's title, as the assertions read them.
        map.locationName = new List<Text> { Widget<Text>("Title", mapObject.transform), Widget<Text>("PanelTitle", mapObject.transform) };
        map.dangerLevelLine = new List<Transform>();
        // Three danger marks.
        for (int i = 0; i < 3; i++)
        {
            map.dangerLevelLine.Add(Widget<Image>("Danger" + i, mapObject.transform).transform);
        }
        // The location panel starts closed.
        map.locationPanel.gameObject.SetActive(false);

        // One targeter, which both islands' markers point.
        screen.targeter = MakeTargeter();
        screen.targeter.transform.SetParent(mapObject.transform);
        // Home lies at coordinate (0, 0) with map place (40, -10), danger 1 and level 1.
        AddIsland(screen, home, new Vector2(0, 0), new Vector2(40, -10), 1, 1);
        // The coordinate distance from home is the on-foot time in seconds: 90 or 600.
        AddIsland(screen, island, new Vector2(farIsland ? 600 : 90, 0), new Vector2(300, 50), 2, 4);

        // The route is named after both ends of the trip.
        screen.route = new GameObject(home + " _-_ " + island).transform;
        screen.route.SetParent(map.pathContainer);
        BezierCurves curve = screen.route.gameObject.AddComponent<BezierCurves>();
        curve.controlPoints = new List<Transform>();
        // Control points run from home's map place (40, -10) to the island's (300, 50).
        foreach (Vector3 point in new[] { new Vector3(40, -10, 0), new Vector3(150, 80, 0), new Vector3(300, 50, 0) })
        {
            Transform control = new GameObject("Point").transform;
            control.SetParent(screen.route);
            control.position = point;
            curve.controlPoints.Add(control);
        }
        screen.route.gameObject.AddComponent<LineRenderer>();

        // The root activates first and the map second.
        ui.SetActive(true);
        mapObject.SetActive(true);
        // As the map scene wires the trip's events to the map.
        if (playerStatsSO.travelController != null)
        {
            // Done only when the player was made with travel before the map.
            Listen(playerStatsSO.travelController.startTravelingEvent, map.Initialize);
            Listen(playerStatsSO.travelController.travelingTimerEvent, map.SetTimerText);
        }
        return screen;
    }

    void AddIsland(MapScreen screen, string name, Vector2 coordinate, Vector2 place, int danger, int level)
    {
        // Placed under the map's container, at its map place.
        GameObject go = Inactive(name, screen.map.mapContainer);
        go.AddComponent<RectTransform>().anchoredPosition = place;
        IslandManager manager = go.AddComponent<IslandManager>();
        manager.scenesManagerSO = scenesManager;
        manager.localizationDictionary = localization;
        manager.coordinateIsland = coordinate;
        manager.levelDanger = danger;
        manager.recomendedLevel = level;
        manager.targetIslandSprite = new Sprite("target");
        manager.currentslandSprite = new Sprite("current");
        manager.newItemSprites = new List<Sprite>();
        manager.newItemsContainers = new List<Transform>();
        manager.newItemIcons = new List<Image>();
        manager.enterButtonPlace = new GameObject("Enter").transform;
        manager.enterButtonPlace.SetParent(go.transform);
        // The enter point lies 30 units below the island's map place.
        manager.enterButtonPlace.position = new Vector3(place.x, place.y - 30, 0);
        GameObject marker = Inactive("Marker", go.transform);
        marker.AddComponent<Image>();
        MapTargeterActivator activator = marker.AddComponent<MapTargeterActivator>();
        // Markers wait for Init and show nothing before it.
        activator.workAfterStart = false;
        activator.targeter = screen.targeter.transform;
        activator.target = go.transform;
        activator.targetRect = go.GetComponent<RectTransform>();
        manager.currentIslandMarker = marker.transform;
        go.SetActive(true);
        screen.islands[name] = manager;
    }

    MapTargeter MakeTargeter()
    {
        GameObject go = Inactive("Targeter");
        MapTargeter targeter = go.AddComponent<MapTargeter>();
        targeter.targetIcon = new GameObject("Arrow").transform;
        targeter.targetIcon.SetParent(go.transform);
        targeter.directions = new List<Transform>();
        // Edge points at ±100 on each axis; the arrow is clamped between them.
        foreach (Vector3 edge in new[] { new Vector3(0, 100, 0), new Vector3(100, 0, 0), new Vector3(0, -100, 0), new Vector3(-100, 0, 0) })
        {
            Transform t = new GameObject("Edge").transform;
            t.position = edge;
            targeter.directions.Add(t);
        }
        return targeter;
    }

    EventIslandParts MakeEventIsland(MapScreen screen, float lifetime, float frequency)
    {
        EventIslandParts parts = new EventIslandParts();
        IventLocationsSettings settings = ScriptableObject.CreateInstance<IventLocationsSettings>();
        // The numbers are written with InvariantCulture so the JSON always gets a decimal point.
        // probabilityOfAppearance 1 makes a new island roll at once.
        settings.Init("{\"settingList\":[{\"locationName\":\"" + eventIsland + "\",\"frequencyOfOccurrence\":" + frequency.ToString(System.Globalization.CultureInfo.InvariantCulture)
            + ",\"lifetime\":" + lifetime.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\"probabilityOfAppearance\":1}]}");
        parts.prefs = ScriptableObject.CreateInstance<PlayerPrefsStorage>();
        // Sets up the record list that Record reads.
        parts.prefs.Create();
        GameObject go = Inactive(eventIsland, screen.map.mapContainer);
        IventLocation location = go.AddComponent<IventLocation>();
        parts.location = location;
        location.globalMap = screen.map;
        location.locationsSettings = settings;
        location.prefsStorage = parts.prefs;
        location.rightTime = rightTime;
        location.playerStatsSO = playerStatsSO;
        location.playerLoot = ScriptableObject.CreateInstance<PlayerLoot>();
        location.localizationDictionary = localization;
        // The timers refresh every 0.1 s, so the short lifetimes in the tests are seen promptly.
        location.refreshTimerFrequency = 0.1f;
        location.locationIcon = new GameObject("Icon").transform;
        location.locationIcon.SetParent(go.transform);
        location.playerLootIcon = new GameObject("Loot").transform;
        location.playerLootIcon.SetParent(go.transform);
        location.timerText = Widget<Text>("Timer", go.transform);
        location.timeToRestText = Widget<Text>("Rest", go.transform);
        parts.icon = location.locationIcon;
        go.SetActive(true);
        return parts;
    }

    static string Record(PlayerPrefsStorage prefs, string key)
    {
        // Returns null when no record has the key.
        PrefRecord record = prefs.recordsList.prefRecords.FirstOrDefault(r => r.prefKey == key);
        return record == null ? null : record.prefValue;
    }

    // ---- helpers: the game manager, the player and the server ----
    /// <summary>
    /// The player walks into the exit's trigger; the save goes up, the scene is changed and the
    /// player is spawned there.
    /// </summary>
    static void WalkInto(MonoBehaviour exit, GameManager gameManager, string scene)
    {
        // A trigger collider is added on the exit, and the player gets a collider if it has none.
        BoxCollider trigger = exit.gameObject.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        Collider body = player.GetComponent<Collider>();
        if (body == null)
        {
            body = player.AddComponent<CapsuleCollider>();
        }
        // The trigger is entered directly, without physics.
        Engine.SendTriggerEnter(trigger, body);
        // Waits for both the new current scene and a spawned player, up to 3000 frames.
        Assert.True(Engine.RunUntil(() => StartScene.Scenes.currentScene == scene && gameManager.playerLoaded, 3000));
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }


    TestServer UseServer()
    {
        // The shared server, with its record for this instance's localID created fresh.
        TestServer server = TestServer.Shared;
        GameManager.webAddress = server.Url;
        GameManager.currentID = localID;
        server.Post("player", JsonUtility.ToJson(new PlayerStats { localID = localID }));
        return server;
    }

    DateTime ServerTimer(string name)
    {
        TestServer server = TestServer.Shared;
        // Locked as TestServer.State requires. Timers are indexed by name and localID.
        lock (server.State)
        {
            return server.State.timers[(name, localID)];
        }
    }

    GameManager MakeGameManager()
    {
        GameObject go = Inactive("GameManager");
        go.tag = "GameManager";
        GameManager gameManager = go.AddComponent<GameManager>();
        Wire(gameManager);
        go.AddComponent<GameUploader>();
        go.AddComponent<GameDownloader>();
        gameManager.scenesManager = scenesManager;
        gameManager.playerStatsSO = playerStatsSO;
        gameManager.playerLoot = ScriptableObject.CreateInstance<PlayerLoot>();
        // Its own boot (version check, downloads) is not part of these jobs.
        gameManager.enabled = false;
        // Activated while disabled: Unity still runs Awake on activation, but not Start or Update.
        go.SetActive(true);
        return gameManager;
    }

    PlayerStats Stats(string at)
    {
        PlayerStats stats = new PlayerStats();
        stats.localID = localID;
        // From and to the same island: the player stands on it.
        stats.fromIsland = at;
        stats.toIsland = at;
        return stats;
    }

    PlayerManager MakePlayer(PlayerStats stats, bool withTravel = false, bool inventory = false, Vector3SO position = null)
    {
        // The stats are saved before the player object activates, since the tests then expect
        // these values in currentPlayerStats.
        new SaveLoadPlayer().SavePlayer(stats);
        GameObject go = Inactive("Player");
        go.tag = "Player";
        PlayerManager manager = go.AddComponent<PlayerManager>();
        Wire(manager);
        manager.currentPlayerStatsSO = playerStatsSO;
        manager.manModel = new GameObject("Man");
        manager.manModel.transform.SetParent(go.transform);
        manager.womanModel = new GameObject("Woman");
        manager.womanModel.transform.SetParent(go.transform);
        // The parts that walk the player, as the prefab has them.
        if (position != null)
        {
            // The parts that walk it, as the prefab has them.
            go.AddComponent<NavMeshAgent>();
            manager.manModel.AddComponent<Animator>();
            go.AddComponent<PlayerAnimationController>();
            go.AddComponent<PlayerConroller>().playerPosition = position;
        }
        if (withTravel)
        {
            // Wired to the shared stats and scenes, so the map and the tests see the same trip.
            TravelController travel = go.AddComponent<TravelController>();
            Wire(travel);
            travel.playerStatsSO = playerStatsSO;
            travel.scenesManager = scenesManager;
        }
        Inventory bag = null;
        if (inventory)
        {
            new GameObject("Hair").transform.SetParent(manager.manModel.transform);
            new GameObject("Default_Pants").transform.SetParent(manager.manModel.transform);
            bag = go.AddComponent<Inventory>();
            bag.inventorySO = ScriptableObject.CreateInstance<InventorySO>();
            bag.playerStats = playerStatsSO;
            bag.playerLoot = ScriptableObject.CreateInstance<PlayerLoot>();
            bag.ItemsStorage = Items();
            bag.equipmentModelsMan = new List<Transform> { manager.manModel.transform };
            bag.equipmentModelsWoman = new List<Transform> { manager.manModel.transform };
            bag.notificationEvent = ScriptableObject.CreateInstance<NotificationEvent>();
            bag.displayableBox = ScriptableObject.CreateInstance<BoxSO>();
            bag.playerChestsStorageSO = ScriptableObject.CreateInstance<PlayerChestsStorage>();
            bag.playerChestsStorageSO.playerChests = new List<OneChest>();
            // The detector's own scanning is not part of these jobs; only its current target is.
            go.AddComponent<ResourceDetector>().enabled = false;
        }
        go.SetActive(true);
        if (bag != null)
        {
            // As GameManager.PlayerSpown does once the player is made.
            bag.LoadInventoryData();
            bag.LoadEquipmentData();
        }
        return manager;
    }

    // ---- helpers: items, interface and chests ----

    ItemsStorage items;

    /// <summary>
    /// Loaded once per instance and shared by the bag, the chests and the loot.
    /// </summary>
    ItemsStorage Items()
    {
        if (items == null)
        {
            items = LoadItems();
        }
        return items;
    }

    void Give(InventorySlot slot, int id, int count)
    {
        // First throws if the ID is missing from the loaded items.
        slot.ItemInfo = Items().Items.First(i => i.Id == id);
        slot.CurrentCount = count;
        slot.currentDurability = 1;
    }

    string ChestSave(Dictionary<int, (int id, int count)> filled, int size, int available)
    {
        // Builds size slots where the first available ones are open, each saved as its slot JSON
        // with its ItemID.
        List<SlotData> slots = new List<SlotData>();
        for (int i = 0; i < size; i++)
        {
            InventorySlot slot = new InventorySlot();
            slot.Index = i;
            slot.SlotType = Inventory.AllSlotType;
            // With 36 slots and 8 available, slots 0 to 7 are open and 8 to 35 locked.
            slot.available = i < available;
            if (filled.TryGetValue(i, out (int id, int count) item))
            {
                slot.ItemInfo = Items().Items.First(info => info.Id == item.id);
                slot.CurrentCount = item.count;
                slot.currentDurability = 1;
            }
            slots.Add(new SlotData(JsonUtility.ToJson(slot), slot.ItemID));
        }
        return JsonUtility.ToJson(new AllSlotData { slotsData = slots.ToArray(), localID = localID });
    }

    string ChestsSave(int floor, int cell, Dictionary<int, (int id, int count)> filled)
    {
        // One chest at the given floor and cell.
        ChestsList list = new ChestsList { localID = localID };
        // A level-1 chest: eight open slots.
        list.chestSaves.Add(new ChestSave(floor, cell, ChestSave(filled, 36, 8)));
        return JsonUtility.ToJson(list);
    }

    void RunUpload(GameManager gameManager, string upload)
    {
        RunCoroutine(gameManager.GetComponent<GameUploader>(), upload);
    }

    void RunDownload(GameManager gameManager, string download)
    {
        RunCoroutine(gameManager.GetComponent<GameDownloader>(), download);
    }

    /// <summary>
    /// Runs one of the save/load requests that GameUploader.UploadAll and GameDownloader.DownloadAll
    /// start together, on its own component, until it has come back.
    /// </summary>
    static void RunCoroutine(MonoBehaviour owner, string name)
    {
        // The method is looked up by name, public or not, and called with no arguments. It must
        // return the coroutine's IEnumerator.
        IEnumerator routine = (IEnumerator)owner.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, null);
        bool done = false;
        // Runs on the owning component, so the coroutine lives as long as that component.
        owner.StartCoroutine(Then(routine, () => done = true));
        // Up to 3000 frames for the request to come back.
        Assert.True(Engine.RunUntil(() => done, 3000));
    }

    static IEnumerator Then(IEnumerator routine, Action after)
    {
        // Yielding an IEnumerator makes Unity run it to the end before the next line runs.
        yield return routine;
        after();
    }

    InterfaceController MakeInterface(Inventory inventory)
    {
        // Reuses the main camera if one exists.
        if (Camera.main == null)
        {
            MakeCamera();
        }
        GameObject go = Inactive("Interface");
        go.AddComponent<Canvas>();
        go.AddComponent<InterfaceCameraController>().scenesManager = scenesManager;
        go.AddComponent<InterfaceSoundManager>();
        InterfaceController controller = go.AddComponent<InterfaceController>();
        controller.ICSO = ScriptableObject.CreateInstance<InterfaceControllerSO>();
        controller.scenesManager = scenesManager;
        controller.menuState = ScriptableObject.CreateInstance<DeffaultMenuState>();
        // Wire runs after the explicit fields are set, so it only fills those still empty.
        Wire(controller);
        controller.shopPanel.gameObject.SetActive(false);
        controller.shopPanel.gameObject.AddComponent<ShopDisplay>();
        GameObject currencies = Inactive("Currencies", go.transform);
        currencies.AddComponent<RectTransform>();
        controller.currenciesController = currencies.AddComponent<CurrenciesController>();
        Wire(controller.currenciesController);
        currencies.SetActive(true);
        GameObject top = Inactive("TopButtons", go.transform);
        controller.topButtons = top.AddComponent<SelectedButtonController>();
        controller.topButtons.textMeshPro = Widget<TMPro.TextMeshProUGUI>("Title", top.transform);
        controller.topButtons.currentButton = Widget<SelectedButton>("Bag", top.transform);
        controller.topButtons.currentButton.textMesh = Widget<TMPro.TextMeshProUGUI>("Label", top.transform);
        // The bag and the interface share one ICSO.
        inventory.ICSO = controller.ICSO;
        go.SetActive(true);
        return controller;
    }

    /// <summary>
    /// The chest window in the interface, hidden until the interface shows it.
    /// </summary>
    PlayerChestDisplayer MakePlayerChestWindow(PlayerChestSO chest, Inventory inventory, InterfaceController ui)
    {
        // backDeffInterface is the RectTransform child that Wire made.
        GameObject go = Inactive("PlayerChestWindow", ui.backDeffInterface);
        ui.playerChestTransform = go.transform;
        PlayerChestDisplayer window = go.AddComponent<PlayerChestDisplayer>();
        Wire(window);
        window.playerChest = chest;
        window.playerStatsSO = playerStatsSO;
        window.deffaultMenuState = ScriptableObject.CreateInstance<DeffaultMenuState>();
        window.Selector = MakeSelector(inventory, go.transform);
        // Grid comes from Wire; six cells are enough for the slots the test reads.
        MakeCells(window.Grid, 6);
        return window;
    }

    ShipChestDisplay MakeShipChestWindow(PlayerChestsStorage chests, Inventory inventory, InterfaceController ui)
    {
        GameObject go = Inactive("ShipChestWindow", ui.backDeffInterface);
        ui.shipChestTransform = go.transform;
        ShipChestDisplay window = go.AddComponent<ShipChestDisplay>();
        // The ship chest window isn't passed through Wire; every field it uses is set here.
        window.chestsStorageSO = chests;
        window.grid = Widget<RectTransform>("Grid", go.transform);
        window.takeAllButton = Widget<Button>("TakeAll", go.transform);
        window.inventorySO = inventory.inventorySO;
        window.selector = MakeSelector(inventory, go.transform);
        // 36 cells, one for each slot of a ship chest.
        MakeCells(window.grid, 36);
        return window;
    }

    SelectedItemController MakeSelector(Inventory inventory, Transform parent)
    {
        GameObject go = Inactive("Selector", parent);
        SelectedItemController selector = go.AddComponent<SelectedItemController>();
        Wire(selector);
        selector.inventorySO = inventory.inventorySO;
        go.SetActive(true);
        return selector;
    }

    void MakeCells(Transform grid, int count)
    {
        // One sprite container with empty atlas lists, shared by all the cells.
        SpriteAtlasContainer sprites = ScriptableObject.CreateInstance<SpriteAtlasContainer>();
        sprites.ItemsAtlases = new List<UnityEngine.U2D.SpriteAtlas>();
        sprites.TechnologyAtlases = new List<UnityEngine.U2D.SpriteAtlas>();
        sprites.otherAtlases = new List<UnityEngine.U2D.SpriteAtlas>();
        sprites.boxes = new UnityEngine.U2D.SpriteAtlas();
        for (int i = 0; i < count; i++)
        {
            GameObject cell = Inactive("Cell" + i, grid);
            cell.AddComponent<Image>();
            BaseInventoryItemView view = cell.AddComponent<BaseInventoryItemView>();
            view.mainImage = Widget<Image>("Icon", cell.transform);
            view.countText = Widget<Text>("Count", cell.transform);
            view.slider = Widget<RectTransform>("Durability", cell.transform);
            Widget<Image>("Fill", view.slider);
            view.Sprites = sprites;
            // A serialized field: the scene gives it an empty slot.
            view.itemSlot = new InventorySlot();
            cell.SetActive(true);
        }
    }

    ScenesChestsStorage MakeSceneChestsStorage(int cap)
    {
        ScenesChestsStorage storage = ScriptableObject.CreateInstance<ScenesChestsStorage>();
        // Settings JSON with this cap for the island.
        storage.InitChestsSettings("{\"chestsSettings\":[{\"levelName\":\"" + island + "\",\"chestsNumber\":" + cap + "}]}");
        // As the asset holds it before any download: no saves.
        storage.allChestSave.sceneChestSaves = new List<SceneChestSave>();
        return storage;
    }

    /// <summary>
    /// The island scene: three chests with the same loot and the controller that caps them once
    /// the player is loaded.
    /// </summary>
    List<ControlledChest> RegisterChestIsland(ScenesChestsStorage storage, GameEvent playerLoaded)
    {
        LootStorage loot = ScriptableObject.CreateInstance<LootStorage>();
        loot.itemsLists = new List<Loot>();
        loot.items = new List<AllDrop>();
        // Each collection has a 100 % chance and a fixed count, so every chest gets exactly 3 wood
        // and 2 stones.
        LootNamespace.ObjectLoot chestLoot = new LootNamespace.ObjectLoot { key = "island_chest" };
        foreach ((int id, int count) in new[] { (woodId, 3), (stoneId, 2) })
        {
            LootNamespace.ItemsCollection collection = new LootNamespace.ItemsCollection { chance = 100 };
            collection.items.Add(new LootNamespace.Item { itemID = id, minValue = count, maxValue = count });
            chestLoot.collections.Add(collection);
        }
        loot.itemsCollections = new List<LootNamespace.ObjectLoot> { chestLoot };

        List<ControlledChest> chests = new List<ControlledChest>();
        // The builder runs on every load of the island, and Clear keeps only the current load's
        // chests in the list.
        SceneManager.RegisterScene(island, () =>
        {
            chests.Clear();
            for (int i = 0; i < 3; i++)
            {
                GameObject go = Inactive("Chest");
                // Chests at (0, 0, 5), (10, 0, 5) and (20, 0, 5).
                go.transform.position = new Vector3(10 * i, 0, 5);
                ControlledChest chest = go.AddComponent<ControlledChest>();
                chest.chestsStorageSO = storage;
                chest.resource = new GameObject("Closed").transform;
                chest.resource.SetParent(go.transform, false);
                GameObject box = new GameObject("Box");
                box.transform.SetParent(go.transform, false);
                DropContainer drop = box.AddComponent<DropContainer>();
                drop.storage = Items();
                drop.lootStorage = loot;
                drop.lootKey = "island_chest";
                drop.isVisible = true;
                go.SetActive(true);
                chests.Add(chest);
            }
            GameObject controllerObject = Inactive("Chests");
            SceneChestController controller = controllerObject.AddComponent<SceneChestController>();
            controller.scenesChestsStorageSO = storage;
            // Init runs when playerLoaded is raised, not when the scene wakes.
            GameEventListener listener = controllerObject.AddComponent<GameEventListener>();
            listener.Event = playerLoaded;
            listener.Response = new UnityEngine.Events.UnityEvent();
            listener.Response.AddListener(controller.Init);
            controllerObject.SetActive(true);
        });
        return chests;
    }

    void LoadIsland()
    {
        // LoadingLevel returns the load, which is awaited, then set active, and one frame lets its
        // objects start.
        AsyncOperation load = scenesManager.LoadingLevel(island);
        Assert.True(Engine.RunUntil(() => load.isDone, 100));
        scenesManager.SetActive(island);
        Engine.RunFrame();
    }

    void LeaveIsland()
    {
        // UploadingLevel unloads the current level, and the unload is awaited.
        AsyncOperation unload = scenesManager.UploadingLevel();
        Assert.True(Engine.RunUntil(() => unload.isDone, 100));
        Engine.RunFrame();
    }

    class Ship
    {
        /// <summary>
        /// The storages, floors and per-deck meshes and cells of the hand-made ship.
        /// </summary>
        public PlayerShipStuffStorage stuff;
        public PlayerChestsStorage chests;
        public RepairStorage repairs;
        public FloorsManager floors;
        public List<MeshInteraction> meshes = new List<MeshInteraction>();
        public List<List<ShipCellManager>> cells = new List<List<ShipCellManager>>();
    }

    /// <summary>
    /// The ship scene: deck 0 (three wide) holds a level-1 chest in cell 0 and a disabled cell 5;
    /// deck 1 (two wide) is all disabled. Each deck has its cells and its build grid.
    /// </summary>
    Ship MakeShip(string chestsJson)
    {
        Ship ship = new Ship();
        TechnologiesTree tree = Asset<TechnologiesTree>("TechnologiesTree.json");
        ship.stuff = ScriptableObject.CreateInstance<PlayerShipStuffStorage>();
        ship.stuff.decks = new ShipDecks();
        ship.stuff.technologiesTreeSO = tree;
        ship.repairs = ScriptableObject.CreateInstance<RepairStorage>();
        // No repair items.
        ship.repairs.Init("{\"repairItems\":[]}");
        ship.stuff.repairStorageSO = ship.repairs;
        ship.chests = ScriptableObject.CreateInstance<PlayerChestsStorage>();
        ship.chests.storage = Items();
        ship.chests.playerChests = new List<OneChest>();
        ship.chests.playerShipStuffStorageSO = ship.stuff;
        ship.stuff.chestsStorageSO = ship.chests;
        ShipDecks decks = new ShipDecks { localID = localID, shipFloors = new List<ShipFloor>(), concreteItemsCounts = new List<ConcreteItemCount> { new ConcreteItemCount(TechnologyType.Chest, 1, 2) } };
        // Deck 0 has six cells, with cell 5 disabled and cell 0 holding a level-1 chest.
        List<ShipCell> lower = Enumerable.Range(0, 6).Select(i => new ShipCell(i, i == 5 ? ShipCellType.Disable : ShipCellType.Empty, TechnologyType.None)).ToList();
        lower[0] = new ShipCell(0, ShipCellType.Item, TechnologyType.Chest) { techLevel = 1 };
        decks.shipFloors.Add(new ShipFloor(0, 3, lower));
        // Deck 1 has four cells, two wide, all disabled.
        decks.shipFloors.Add(new ShipFloor(1, 2, Enumerable.Range(0, 4).Select(i => new ShipCell(i, ShipCellType.Disable, TechnologyType.None)).ToList()));
        // The decks are read from JSON first, then the chests.
        ship.stuff.InitDecks(JsonUtility.ToJson(decks));
        ship.chests.Init(chestsJson);

        GameObject chestPrefab = new GameObject("chest_1");
        chestPrefab.transform.SetParent(Prefabs());
        // The chest prefab is kept under the inactive Prefabs root.
        chestPrefab.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "wood" };
        chestPrefab.AddComponent<ShipChestManager>().chestsStorageSO = ship.chests;
        chestPrefab.GetComponent<ShipChestManager>().enabled = false;
        // Registered under the path the cells load buildings from. The prefab's ShipChestManager
        // is off, while the built one is checked to be on.
        Resources.Register("BuildingsPrefabs/chest_1", chestPrefab);

        GameObject root = new GameObject(shipScene);
        List<GameObject> floorModels = new List<GameObject>();
        for (int floor = 0; floor < 2; floor++)
        {
            GameObject deck = new GameObject("Deck" + floor);
            deck.transform.SetParent(root.transform);
            // Decks are 3 units apart, and each grid lies 0.1 above its deck.
            deck.transform.position = new Vector3(0, 3 * floor, 0);
            floorModels.Add(deck);
            List<ShipCellManager> cells = new List<ShipCellManager>();
            for (int i = 0; i < decks.shipFloors[floor].floorCells.Count; i++)
            {
                GameObject cellObject = Inactive("Cell" + i, deck.transform);
                ShipCellManager cell = cellObject.AddComponent<ShipCellManager>();
                cell.playerShipStuffSO = ship.stuff;
                cell.repairStorageSO = ship.repairs;
                cell.technologiesTreeSO = tree;
                cell.chestsStorageSO = ship.chests;
                cellObject.SetActive(true);
                cells.Add(cell);
            }
            ship.cells.Add(cells);

            GameObject meshObject = Inactive("Grid" + floor, root.transform);
            meshObject.transform.position = new Vector3(0, 3 * floor + 0.1f, 0);
            GridGenerator grid = meshObject.AddComponent<GridGenerator>();
            grid.shipStuff = ship.stuff;
            grid.floorIndex = floor;
            grid.freeMaterial = new Material((Shader)null) { name = "free" };
            grid.busyMaterial = new Material((Shader)null) { name = "busy" };
            GameObject tile = new GameObject("Tile");
            tile.transform.SetParent(Prefabs());
            tile.AddComponent<BoxCollider>();
            tile.AddComponent<MeshRenderer>();
            // The tile prefab each grid copies per cell.
            grid.cellPrefab = tile;
            MeshInteraction mesh = meshObject.AddComponent<MeshInteraction>();
            mesh.shipStuff = ship.stuff;
            mesh.gridGenerator = grid;
            mesh.cells = cells;
            meshObject.SetActive(true);
            ship.meshes.Add(mesh);
        }

        GameObject floorsObject = Inactive("Floors", root.transform);
        ship.floors = floorsObject.AddComponent<FloorsManager>();
        ship.floors.ship = ship.stuff;
        ship.floors.meshes = ship.meshes;
        // The floors manager switches these deck models and meshes.
        ship.floors.floors = floorModels;
        ship.floors.colliders = new List<GameObject>();
        floorsObject.SetActive(true);
        return ship;
    }

    // ---- helpers: camera and weather ----

    CameraFollower MakeCamera()
    {
        GameObject go = Inactive("Main Camera");
        go.tag = "MainCamera";
        go.AddComponent<Camera>();
        CameraFollower follower = go.AddComponent<CameraFollower>();
        follower.targetPosition = ScriptableObject.CreateInstance<Vector3SO>();
        follower.targetPosition.value = new Vector3(1, 0, 0);
        follower.Offset = ScriptableObject.CreateInstance<Vector3SO>();
        // Camera defaults used by the camera tests: target (1, 0, 0), offset (0, 12, -10), pitch
        // 50.
        follower.Offset.value = new Vector3(0, 12, -10);
        follower.Rotation = ScriptableObject.CreateInstance<Vector3SO>();
        follower.Rotation.value = new Vector3(50, 0, 0);
        follower.rayCaster = new GameObject("RayCaster").transform;
        follower.rayCaster.SetParent(go.transform, false);
        follower.rayCasterPositionSO = ScriptableObject.CreateInstance<Vector3SO>();
        follower.shipSceneName = shipScene;
        go.SetActive(true);
        return follower;
    }

    Weather MakeWeather(int id, string name, Color color, float intensity)
    {
        GameObject particle = new GameObject(name);
        particle.transform.SetParent(Prefabs());
        particle.AddComponent<ParticleSystem>();
        // The particle prefab lives under the inactive Prefabs root, and the weather places it at
        // offset (0, 2, 3).
        return new Weather { id = id, name = name, lightColor = color, lightIntensity = intensity, particle = particle, offset = new Vector3(0, 2, 3) };
    }

    WeatherController MakeWeatherController(WeathersStorage storage, params IdChance[] kinds)
    {
        GameObject go = Inactive("Weather");
        WeatherController weather = go.AddComponent<WeatherController>();
        weather.weathersStorage = storage;
        // The island's own list of weather kinds and rarities.
        weather.weathersIDs = kinds.ToList();
        weather.light = new GameObject("Sun").AddComponent<Light>();
        go.SetActive(true);
        return weather;
    }

    // ---- helpers: plain objects ----

    static LocalizationItem Loc(string key, string name, string description)
    {
        return new LocalizationItem { key = key, name = name, description = description };
    }

    static GameObject Inactive(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        // Inactive from the start, so components added to it don't wake until their fields are set
        // and it is activated.
        go.SetActive(false);
        if (parent != null)
        {
            // false keeps the object's local values under the new parent.
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    static T Widget<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        // Active at once: it only serves as a widget.
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Gives every unset widget and event field the object the scene would have put there: a child
    /// with that component, or a fresh GameEvent.
    /// </summary>
    static void Wire(Component owner)
    {
        // Only public instance fields are filled.
        foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Non-Unity fields come out null here and fall through every type check. A destroyed
            // object also counts as null and gets replaced.
            UnityEngine.Object held = field.GetValue(owner) as UnityEngine.Object;
            if (held != null)
            {
                continue;
            }
            Type type = field.FieldType;
            if (type == typeof(GameEvent))
            {
                field.SetValue(owner, ScriptableObject.CreateInstance<GameEvent>());
            }
            else if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                // Transform and RectTransform fields both get a RectTransform child named after
                // the field.
                field.SetValue(owner, Widget<RectTransform>(field.Name, owner.transform));
            }
            else if (type == typeof(Text) || type == typeof(Image) || type == typeof(Button) || type == typeof(Slider))
            {
                // Text, Image, Button and Slider fields get a child with that component.
                Component widget = new GameObject(field.Name).AddComponent(type);
                widget.transform.SetParent(owner.transform, false);
                field.SetValue(owner, widget);
            }
        }
    }

    /// <summary>
    /// Inactive, so what it holds plays the part of the prefab assets.
    /// </summary>
    Transform Prefabs()
    {
        // Created once and kept inactive.
        if (prefabs == null)
        {
            prefabs = Inactive("Prefabs");
        }
        return prefabs.transform;
    }

    /// <summary>
    /// Lets background requests come back while hardly any game time passes.
    /// </summary>
    static void Settle(int frames = 200)
    {
        // A condition that never holds runs all the frames: 200 frames of 0.001 s are about 0.2 s
        // of game time.
        Engine.RunUntil(() => false, frames, 0.001f);
    }

    /// <summary>
    /// Waits for an answer from the server while hardly any game time passes.
    /// </summary>
    static bool Await(Func<bool> condition)
    {
        // Up to 5000 frames at 0.001 s each.
        return Engine.RunUntil(condition, 5000, 0.001f);
    }

    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        // 0.01 allows for float rounding in the positions.
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + " but was " + actual);
    }
}
