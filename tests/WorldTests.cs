using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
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
    const string home = "L01_Home";
    const string island = "Island2";
    const string eventIsland = "EventIsland1";
    const string mapScene = "GlobalMap";
    const string shipScene = "PlayerShip";
    const int woodId = 1;
    const int stoneId = 2;
    const int berriesId = 9;

    readonly PlayerStatsSO playerStatsSO;
    readonly ScenesManager scenesManager;
    readonly LocalizationDictionary localization;
    readonly RightTime rightTime;
    readonly PlayerBase savedBase = PlayerStats.playerBase;
    readonly string savedAddress = GameManager.webAddress;
    readonly string savedID = GameManager.currentID;
    readonly string localID = "world-" + Guid.NewGuid().ToString("N");
    GameObject prefabs;

    public WorldTests()
    {
        playerStatsSO = ScriptableObject.CreateInstance<PlayerStatsSO>();
        LocReporter.playerStatsSO = playerStatsSO;
        scenesManager = ScriptableObject.CreateInstance<ScenesManager>();
        scenesManager.homeScene = home;
        scenesManager.globalMapScene = mapScene;
        scenesManager.playerShipScene = shipScene;
        scenesManager.gameScenes = new List<string> { island };
        scenesManager.iventScene = new List<string> { eventIsland };
        localization = ScriptableObject.CreateInstance<LocalizationDictionary>();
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
        PlayerStats.playerBase = new PlayerBase();
    }

    public override void Dispose()
    {
        base.Dispose();
        PlayerStats.playerBase = savedBase;
        GameManager.webAddress = savedAddress;
        GameManager.currentID = savedID;
    }

    // ---- 1, 2: the map screen ----

    [Fact]
    public void TheMapShowsTheCurrentIslandWithTheGreenButtonAndDuringATripTheTargetTheRouteAndTheSpeedUpButton()
    {
        MakeGameManager();
        MakePlayer(Stats(home));
        MapScreen screen = MakeMap();

        IslandManager current = screen.islands[home];
        Assert.True(current.currentIslandMarker.gameObject.activeSelf);
        Assert.Same(current.currentslandSprite, current.currentIslandMarker.GetComponent<Image>().sprite);
        Assert.False(screen.islands[island].currentIslandMarker.gameObject.activeSelf);
        Assert.Same(screen.map.greenSprite, screen.map.bottomButton.GetComponent<Image>().sprite);
        Assert.Equal("Back", screen.map.descriptionBottomButton.text);
        Assert.Equal(current.enterButtonPlace.position, screen.map.bottomButton.position);
        Assert.Equal("Choose an island", screen.map.locationName[0].text);
        Assert.False(screen.route.gameObject.activeSelf);
        Assert.False(screen.map.mapIconTransform.gameObject.activeSelf);
        // The view is centred on the current island.
        Assert.Equal(new Vector2(-40, 10), screen.map.contentContainer.GetComponent<RectTransform>().anchoredPosition);

        playerStatsSO.SetTargetIsland(island);
        playerStatsSO.playerManager.currentPlayerStats.inWalking = true;
        screen.map.Initialize();

        IslandManager target = screen.islands[island];
        Assert.Same(target.targetIslandSprite, target.currentIslandMarker.GetComponent<Image>().sprite);
        Assert.True(target.currentIslandMarker.gameObject.activeSelf);
        Assert.False(current.currentIslandMarker.gameObject.activeSelf);
        Assert.True(screen.route.gameObject.activeSelf);
        Assert.True(screen.map.mapIconTransform.gameObject.activeSelf);
        Assert.Equal(screen.route.GetComponent<BezierCurves>().bezierPath[0], screen.map.mapIconTransform.position);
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
        Engine.RunFrame();

        screen.islands[island].OnSelect();

        GlobalMap map = screen.map;
        Assert.True(map.locationPanel.gameObject.activeSelf);
        Assert.Equal("Coral Bay", map.locationName[1].text);
        Assert.Equal("A calm bay", map.location_description.text);
        // (0, 0) to (90, 0): 90 s on foot, 3 s by energy for 90 / 7 = 12 points.
        Assert.Equal(90, map.timeToTravel);
        Assert.Equal("1m:30s", map.timerText.text);
        Assert.Equal("3s", map.timerGoldText.text);
        Assert.Equal("12", map.costTextInButton.text);
        Assert.True(map.locationSpeedButton.gameObject.activeSelf);
        Assert.True(map.locationSlowButton.gameObject.activeSelf);
        Assert.Equal(new[] { map.spriteDanger, map.spriteDanger, map.spriteNormal }, map.dangerLevelLine.Select(l => l.GetComponent<Image>().sprite));
        Assert.Equal("4", map.recomendedLevelText.text);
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
        stats.toIsland = island;
        stats.inWalking = true;
        MakePlayer(stats);
        MapScreen screen = MakeMap();
        Engine.RunFrame();

        screen.islands[home].OnSelect();

        Assert.Equal(island, screen.map.targetLevel);
        Assert.False(screen.map.locationPanel.gameObject.activeSelf);
    }

    // ---- 3, 4, 5: travel and energy through the server ----

    [Fact]
    public void ATripOnFootStartsOnTheServerFollowsTheServerClockAndEndsOnTheNewIsland()
    {
        UseServer();
        MakeGameManager();
        PlayerManager player = MakePlayer(Stats(home), true);
        MapScreen screen = MakeMap();
        Engine.RunFrame();
        TravelController travel = player.GetComponent<TravelController>();

        screen.islands[island].OnSelect();
        screen.map.GoToNewSceneByRaft();

        Assert.True(playerStatsSO.InTravel());
        Assert.Equal(90f, player.currentPlayerStats.timeWalking);
        Assert.False(screen.map.locationPanel.gameObject.activeSelf);
        Assert.True(Engine.RunUntil(() => travel.timeToArrive > 0, 3000));
        Assert.True(Math.Abs((ServerTimer("walking") - DateTime.Now).TotalSeconds) < 3);
        // The map icon follows the route and shows the time left.
        Engine.RunFrames(20, 1f);
        Assert.InRange(travel.percentWalking, 20f, 26f);
        Assert.InRange(travel.timeToArrive, 68f, 72f);
        Assert.NotEqual(screen.route.GetComponent<BezierCurves>().bezierPath[0], screen.map.mapIconTransform.position);
        Assert.Equal(rightTime.ToReadableString(travel.timeToArrive), screen.map.mapIconTimerText.text);

        Assert.True(Engine.RunUntil(() => !playerStatsSO.InTravel(), 200, 1f));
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
        Engine.RunFrame();

        screen.islands[island].OnSelect();
        screen.map.GoToNewSceneByGold();

        Assert.Equal(88, player.currentPlayerStats.playerCurrentPower);
        Assert.Equal(3f, player.currentPlayerStats.timeWalking);
        Assert.False(screen.map.bottomButton.gameObject.activeSelf);
        Assert.True(Engine.RunUntil(() => !playerStatsSO.InTravel(), 3000));
        Assert.Equal(island, playerStatsSO.PrevIsland());

        player.currentPlayerStats.playerCurrentPower = 5;
        playerStatsSO.SetTargetIsland(island);
        screen.map.Initialize();
        screen.islands[home].OnSelect();
        screen.map.GoToNewSceneByGold();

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
        MapScreen screen = MakeMap(farIsland: true);
        Engine.RunFrame();
        TravelController travel = player.GetComponent<TravelController>();
        AppodealManager ads = Inactive("Ads").AddComponent<AppodealManager>();
        ads.gameObject.SetActive(true);

        screen.islands[island].OnSelect();
        screen.map.GoToNewSceneByRaft();
        Assert.True(Engine.RunUntil(() => travel.timeToArrive > 0, 3000));
        Assert.InRange(travel.timeToArrive, 598f, 600f);

        ads.TravelVideo();
        Assert.True(Engine.RunUntil(() => travel.timeToArrive < 590, 3000));
        Assert.InRange(travel.timeToArrive, 538f, 541f);
        Assert.InRange((DateTime.Now - ServerTimer("walking")).TotalSeconds, 59, 62);

        // The yellow button pays for the rest of the trip with energy: 540 / 7 = 77 points, and
        // the remaining time becomes a thirtieth.
        screen.map.GoToCurrentLocation();
        Assert.InRange(player.currentPlayerStats.playerCurrentPower, 22, 24);
        Assert.Equal(20f, player.currentPlayerStats.timeWalking);
        Engine.RunFrame();
        Assert.InRange(travel.timeToArrive, 16f, 19f);
        Assert.True(Engine.RunUntil(() => (DateTime.Now - ServerTimer("walking")).TotalSeconds < 10, 3000));

        // A restart reads the trip's start from the server again.
        player.gameObject.SetActive(false);
        player.gameObject.SetActive(true);
        Settle();
        Assert.True(playerStatsSO.InTravel());
        Assert.InRange(travel.timeToArrive, 15f, 19f);
        Assert.True(Engine.RunUntil(() => !playerStatsSO.InTravel(), 100, 1f));
        Assert.Equal(island, playerStatsSO.PrevIsland());
    }

    [Fact]
    public void EnergyComesBackForTheTimeSinceTheServersLastSaveStamp()
    {
        TestServer server = UseServer();
        PlayerStats.playerBase.addPowerTimer = 60;
        PlayerStats.playerBase.addPower = 5;
        lock (server.State)
        {
            server.State.timers[("last-save", localID)] = DateTime.Now.AddSeconds(-600);
        }
        MakeGameManager();
        PlayerStats stats = Stats(home);
        stats.playerCurrentPower = 40;

        PlayerManager player = MakePlayer(stats, true);

        // 600 s at 5 points a minute: 50 points.
        Assert.True(Engine.RunUntil(() => player.currentPlayerStats.playerCurrentPower > 40, 3000));
        Assert.Equal(90, player.currentPlayerStats.playerCurrentPower);
        // The stamp is renewed, so the same time is not counted twice.
        Assert.True(Engine.RunUntil(() => (DateTime.Now - ServerTimer("last-save")).TotalSeconds < 5, 3000));
        Engine.RunFrames(70, 1f);
        Settle();
        Assert.Equal(90, player.currentPlayerStats.playerCurrentPower);
    }

    [Fact]
    public void WithoutTheServerTheTripDoesNotStartCountingAndTheNetworkErrorScreenIsRaised()
    {
        GameManager.webAddress = "http://127.0.0.1:1/api/";
        GameManager.currentID = localID;
        GameManager gameManager = MakeGameManager();
        int errors = 0;
        Listen(gameManager.showNetworkErrorScreen, () => errors++);
        PlayerManager player = MakePlayer(Stats(home), true);
        MapScreen screen = MakeMap();
        Engine.RunFrame();

        screen.islands[island].OnSelect();
        screen.map.GoToNewSceneByRaft();

        Assert.True(Engine.RunUntil(() => errors >= 3, 3000));
        Engine.RunFrames(30, 1f);
        Assert.True(playerStatsSO.InTravel());
        Assert.Equal(0f, player.GetComponent<TravelController>().percentWalking);
    }

    // ---- 6: event islands ----

    [Fact]
    public void AnEventIslandAppearsExpiresAndReappearsOnItsTimersSavedInPrefsAndPrefRecords()
    {
        MakeGameManager();
        MakePlayer(Stats(home));
        MapScreen screen = MakeMap();
        EventIslandParts parts = MakeEventIsland(screen, 0.5f, 1.5f);

        // A new island rolls at once (probability 1) and shows.
        Assert.True(parts.icon.gameObject.activeSelf);
        Assert.Equal((int)IventLocationStatus.Show, PlayerPrefs.GetInt(eventIsland + " - status"));
        Assert.Equal(1, PlayerPrefs.GetInt(eventIsland + " - cicle"));
        Assert.Equal("2", Record(parts.prefs, eventIsland + " - status"));
        Assert.Equal("1", Record(parts.prefs, eventIsland + " - cicle"));
        Assert.NotNull(Record(parts.prefs, eventIsland + " - show"));

        Assert.True(Engine.RunUntil(() => !parts.icon.gameObject.activeSelf, 5000));
        Assert.Equal("0s", parts.location.timerText.text);

        Assert.True(Engine.RunUntil(() => parts.icon.gameObject.activeSelf, 5000));
        Assert.Equal(2, PlayerPrefs.GetInt(eventIsland + " - cicle"));
        Assert.Equal("2", Record(parts.prefs, eventIsland + " - cicle"));
    }

    [Fact]
    public void AnEventIslandKeepsItsSavedStateAcrossALoadAndStaysWhileThePlayerIsThere()
    {
        MakeGameManager();
        MakePlayer(Stats(home));
        new SaveLoadResource().SaveResourceTimer(eventIsland + " - show", DateTime.Now.AddSeconds(-100));
        PlayerPrefs.SetInt(eventIsland + " - status", (int)IventLocationStatus.Show);
        MapScreen screen = MakeMap();

        // Past its lifetime and not yet due again: hidden.
        EventIslandParts parts = MakeEventIsland(screen, 60, 600);
        Assert.False(parts.icon.gameObject.activeSelf);
        Assert.Equal("8m:20s", parts.location.timeToRestText.text);
        UnityEngine.Object.Destroy(parts.location.gameObject);
        Engine.RunFrame();

        // Within its lifetime, with the player on it: shown, and it stays past its lifetime.
        new SaveLoadResource().SaveResourceTimer(eventIsland + " - show", DateTime.Now.AddSeconds(-1));
        parts = MakeEventIsland(screen, 1, 600);
        Assert.True(parts.icon.gameObject.activeSelf);
        parts.location.PlayerTravelToLoc();
        Assert.Equal("3", Record(parts.prefs, eventIsland + " - status"));
        Engine.RunUntil(() => false, 1500);
        Assert.True(parts.icon.gameObject.activeSelf);

        // Once the player leaves, its run-out lifetime hides it.
        parts.location.PlayerLiveLoc();
        Assert.Equal((int)IventLocationStatus.Show, PlayerPrefs.GetInt(eventIsland + " - status"));
        Assert.True(Engine.RunUntil(() => !parts.icon.gameObject.activeSelf, 100));
    }

    // ---- 7: zoom, off-screen marker, minimap ----

    [Fact]
    public void TheMapZoomsWithinItsRangeAndTheRouteLineFollows()
    {
        GameObject go = Inactive("Zoom");
        MapScale zoom = go.AddComponent<MapScale>();
        zoom.mapContent = Inactive("Content").AddComponent<RectTransform>();
        zoom.mapContent.gameObject.SetActive(true);
        zoom.patchContainer = new GameObject("Paths").transform;
        LineRenderer line = new GameObject("Route").AddComponent<LineRenderer>();
        line.transform.SetParent(zoom.patchContainer);
        zoom.slider = new GameObject("Slider").AddComponent<Slider>();
        go.SetActive(true);

        zoom.slider.value = 0.75f;
        zoom.ChangeZoom();
        Assert.Equal(new Vector3(0.75f, 0.75f, 0.75f), zoom.mapContent.localScale);
        Assert.Equal(11.25f, line.widthMultiplier);

        zoom.slider.value = 0.3f;
        zoom.ChangeZoom();
        Assert.Equal(0.75f, zoom.mapContent.localScale.x);

        zoom.ChangeZoom(0.25f);
        Assert.Equal(1f, zoom.mapContent.localScale.x, 3);
        zoom.ChangeZoom(0.25f);
        Assert.Equal(1f, zoom.mapContent.localScale.x, 3);
    }

    [Fact]
    public void TheOffScreenMarkerStaysOnTheEdgeTowardTheIslandUntilTheIslandIsSeen()
    {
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
        Assert.Equal(new Vector3(100, 20, 0), targeter.transform.position);

        activator.target.position = new Vector3(-300, -400, 0);
        Engine.RunFrames(2);
        Assert.Equal(new Vector3(-100, -100, 0), targeter.transform.position);

        seen.isVisible = true;
        Engine.RunFrame();
        Assert.False(targeter.gameObject.activeSelf);
    }

    [Fact]
    public void MinimapIconsSitAroundThePlayerAtScaleAndArePinnedToTheEdge()
    {
        Vector3SO playerPosition = ScriptableObject.CreateInstance<Vector3SO>();
        TransformSO mapTransform = ScriptableObject.CreateInstance<TransformSO>();
        TransformSO cameraTransform = ScriptableObject.CreateInstance<TransformSO>();
        RectTransform minimap = new GameObject("Minimap").AddComponent<RectTransform>();
        minimap.sizeDelta = new Vector2(200, 200);
        Camera minimapCamera = new GameObject("MinimapCamera").AddComponent<Camera>();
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
        Engine.RunFrames(3);

        // The icon waits for the minimap and its camera.
        Assert.Equal(0, minimap.childCount);
        mapTransform.transform = minimap;
        cameraTransform.transform = minimapCamera.transform;
        Engine.RunUntil(() => minimap.childCount > 0, 100);
        Engine.RunFrame();

        Transform shown = minimap.GetChild(0);
        Assert.Equal("tree", shown.GetComponent<Image>().sprite.name);
        // 90 minimap units over 45 world units: scale 2.
        AssertNear(new Vector3(60, 0, 0), shown.localPosition);
        playerPosition.value = new Vector3(0, 0, 10);
        Engine.RunFrame();
        AssertNear(new Vector2(30, -10).normalized * (Mathf.Sqrt(1000) * 2), shown.localPosition);
        playerPosition.value = new Vector3(-60, 0, 0);
        Engine.RunFrame();
        AssertNear(new Vector3(90, 0, 0), shown.localPosition);

        UnityEngine.Object.Destroy(tree);
        Engine.RunFrames(2);
        Assert.Equal(0, minimap.childCount);
    }

    // ---- 12: camera and weather ----

    [Fact]
    public void TheCameraFollowsThePlayerAtItsOffset()
    {
        CameraFollower follower = MakeCamera();
        GameObject player = new GameObject("Player");
        player.tag = "Player";
        player.transform.position = new Vector3(10, 0, 5);

        Assert.Equal(new Vector3(1, 12, -10), follower.transform.position);
        Assert.Equal(Quaternion.Euler(50, 0, 0).eulerAngles, follower.transform.rotation.eulerAngles);
        follower.OnPlayerWasLoaded();
        Engine.RunFrame();
        Assert.Equal(new Vector3(10, 12, -5), follower.transform.position);
        Assert.Equal(follower.rayCaster.position, follower.rayCasterPositionSO.value);

        player.transform.position = new Vector3(-4, 1, 2);
        Engine.RunFrame();
        Assert.Equal(new Vector3(-4, 13, -8), follower.transform.position);
    }

    [Fact]
    public void TheInterfaceCameraShowsTheMapFullScreenWithoutThePlayerAndGivesTheCameraBackElsewhere()
    {
        CameraFollower follower = MakeCamera();
        Camera camera = follower.GetComponent<Camera>();
        follower.transform.rotation = Quaternion.Euler(50, 0, 0);
        scenesManager.currentScene = mapScene;
        GameObject ui = Inactive("Interface");
        Canvas canvas = ui.AddComponent<Canvas>();
        InterfaceCameraController controller = ui.AddComponent<InterfaceCameraController>();
        controller.scenesManager = scenesManager;
        ui.SetActive(true);
        Engine.RunFrame();

        Assert.Equal(RenderMode.ScreenSpaceCamera, canvas.renderMode);
        Assert.Same(camera, canvas.worldCamera);
        Assert.Equal(Quaternion.identity, camera.transform.rotation);
        Assert.Equal(~(1 << LayerMask.NameToLayer("Player")), camera.cullingMask);

        controller.DefaultShowMode();
        Assert.Equal(RenderMode.ScreenSpaceOverlay, canvas.renderMode);
        Assert.Equal(-1, camera.cullingMask);
        Assert.Equal(Quaternion.Euler(50, 0, 0).eulerAngles, camera.transform.rotation.eulerAngles);
    }

    [Fact]
    public void TheWeatherIsPickedByRarityAmongTheIslandsKinds()
    {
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

        Assert.Equal(Color.gray, weather.light.color);
        Assert.Equal(0.6f, weather.light.intensity);
        ParticleSystem particle = Camera.main.GetComponentInChildren<ParticleSystem>();
        Assert.True(particle.isPlaying);
        Assert.Equal(new Vector3(0, 2, 3), particle.transform.localPosition);

        UnityEngine.Object.Destroy(weather.gameObject);
        Engine.RunFrame();
        Assert.Null(Camera.main.GetComponentInChildren<ParticleSystem>());
    }

    [Fact]
    public void WeatherRollsFollowTheRarities()
    {
        MakeCamera();
        WeathersStorage storage = ScriptableObject.CreateInstance<WeathersStorage>();
        storage.weathers = new List<Weather> { MakeWeather(1, "sun", Color.yellow, 1.2f), MakeWeather(2, "rain", Color.gray, 0.6f) };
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
        Assert.InRange(sunny, 120, 180);
    }

    // ---- helpers: the map ----

    class MapScreen
    {
        public GlobalMap map;
        public PopUpController popUp;
        public Dictionary<string, IslandManager> islands = new Dictionary<string, IslandManager>();
        public Transform route;
        public MapTargeter targeter;
    }

    class EventIslandParts
    {
        public IventLocation location;
        public Transform icon;
        public PlayerPrefsStorage prefs;
    }

    MapScreen MakeMap(bool farIsland = false)
    {
        MapScreen screen = new MapScreen();
        GameObject ui = Inactive("Interface");
        screen.popUp = ui.AddComponent<PopUpController>();
        Wire(screen.popUp);
        screen.popUp.localizationDictionary = localization;
        screen.popUp.playerStatsSO = playerStatsSO;
        screen.popUp.energyGetSubject = "energy";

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
        map.bottomButton.gameObject.AddComponent<Image>();
        map.mapIconTransform.gameObject.AddComponent<Canvas>();
        map.locationName = new List<Text> { Widget<Text>("Title", mapObject.transform), Widget<Text>("PanelTitle", mapObject.transform) };
        map.dangerLevelLine = new List<Transform>();
        for (int i = 0; i < 3; i++)
        {
            map.dangerLevelLine.Add(Widget<Image>("Danger" + i, mapObject.transform).transform);
        }
        map.locationPanel.gameObject.SetActive(false);

        screen.targeter = MakeTargeter();
        screen.targeter.transform.SetParent(mapObject.transform);
        AddIsland(screen, home, new Vector2(0, 0), new Vector2(40, -10), 1, 1);
        AddIsland(screen, island, new Vector2(farIsland ? 600 : 90, 0), new Vector2(300, 50), 2, 4);

        screen.route = new GameObject(home + " _-_ " + island).transform;
        screen.route.SetParent(map.pathContainer);
        BezierCurves curve = screen.route.gameObject.AddComponent<BezierCurves>();
        curve.controlPoints = new List<Transform>();
        foreach (Vector3 point in new[] { new Vector3(40, -10, 0), new Vector3(150, 80, 0), new Vector3(300, 50, 0) })
        {
            Transform control = new GameObject("Point").transform;
            control.SetParent(screen.route);
            control.position = point;
            curve.controlPoints.Add(control);
        }
        screen.route.gameObject.AddComponent<LineRenderer>();

        ui.SetActive(true);
        mapObject.SetActive(true);
        // As the map scene wires the trip's events to the map.
        if (playerStatsSO.travelController != null)
        {
            Listen(playerStatsSO.travelController.startTravelingEvent, map.Initialize);
            Listen(playerStatsSO.travelController.travelingTimerEvent, map.SetTimerText);
        }
        return screen;
    }

    void AddIsland(MapScreen screen, string name, Vector2 coordinate, Vector2 place, int danger, int level)
    {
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
        manager.enterButtonPlace.position = new Vector3(place.x, place.y - 30, 0);
        GameObject marker = Inactive("Marker", go.transform);
        marker.AddComponent<Image>();
        MapTargeterActivator activator = marker.AddComponent<MapTargeterActivator>();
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
        settings.Init("{\"settingList\":[{\"locationName\":\"" + eventIsland + "\",\"frequencyOfOccurrence\":" + frequency.ToString(System.Globalization.CultureInfo.InvariantCulture)
            + ",\"lifetime\":" + lifetime.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\"probabilityOfAppearance\":1}]}");
        parts.prefs = ScriptableObject.CreateInstance<PlayerPrefsStorage>();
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
        PrefRecord record = prefs.recordsList.prefRecords.FirstOrDefault(r => r.prefKey == key);
        return record == null ? null : record.prefValue;
    }

    // ---- helpers: the game manager, the player and the server ----

    TestServer UseServer()
    {
        TestServer server = TestServer.Shared;
        GameManager.webAddress = server.Url;
        GameManager.currentID = localID;
        server.Post("player", JsonUtility.ToJson(new PlayerStats { localID = localID }));
        return server;
    }

    DateTime ServerTimer(string name)
    {
        TestServer server = TestServer.Shared;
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
        gameManager.scenesManager = scenesManager;
        gameManager.playerStatsSO = playerStatsSO;
        gameManager.playerLoot = ScriptableObject.CreateInstance<PlayerLoot>();
        // Its own boot (version check, downloads) is not part of these jobs.
        gameManager.enabled = false;
        go.SetActive(true);
        return gameManager;
    }

    PlayerStats Stats(string at)
    {
        PlayerStats stats = new PlayerStats();
        stats.localID = localID;
        stats.fromIsland = at;
        stats.toIsland = at;
        return stats;
    }

    PlayerManager MakePlayer(PlayerStats stats, bool withTravel = false)
    {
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
        if (withTravel)
        {
            TravelController travel = go.AddComponent<TravelController>();
            Wire(travel);
            travel.playerStatsSO = playerStatsSO;
            travel.scenesManager = scenesManager;
        }
        go.SetActive(true);
        return manager;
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
        return new Weather { id = id, name = name, lightColor = color, lightIntensity = intensity, particle = particle, offset = new Vector3(0, 2, 3) };
    }

    WeatherController MakeWeatherController(WeathersStorage storage, params IdChance[] kinds)
    {
        GameObject go = Inactive("Weather");
        WeatherController weather = go.AddComponent<WeatherController>();
        weather.weathersStorage = storage;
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
        go.SetActive(false);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    static T Widget<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Gives every unset widget and event field the object the scene would have put there: a child
    /// with that component, or a fresh GameEvent.
    /// </summary>
    static void Wire(Component owner)
    {
        foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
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
                field.SetValue(owner, Widget<RectTransform>(field.Name, owner.transform));
            }
            else if (type == typeof(Text) || type == typeof(Image) || type == typeof(Button) || type == typeof(Slider))
            {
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
        Engine.RunUntil(() => false, frames, 0.001f);
    }

    static void Listen(GameEvent gameEvent, Action action)
    {
        GameObject go = Inactive("Listener " + gameEvent.name);
        GameEventListener listener = go.AddComponent<GameEventListener>();
        listener.Event = gameEvent;
        listener.Response = new UnityEngine.Events.UnityEvent();
        listener.Response.AddListener(() => action());
        go.SetActive(true);
    }

    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + " but was " + actual);
    }
}
