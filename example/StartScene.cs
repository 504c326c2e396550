/*
 * Builds in code the scene contents and prefabs the game expects to load: it fills
 * ScriptableObject assets from JSON files in a data directory, registers one builder per scene
 * name with SceneManager, and queues the start scene. One dictionary, used by Asset, NewAsset and
 * Reference, caches assets by key, so each type or name resolves to the same instance everywhere.
 * Wire mimics serialized references by filling null serializable fields with those assets or with
 * components from the same object tree. Build must run first: it sets DataDir and Scenes, and the
 * start scene creates the Prefabs holder that the prefab builders parent to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using UnityEngine.UI;

/// <summary>
/// The host's part, as the engine would load it from the project: the assets with their contents from
/// data/, what the scenes hold (the start scene's GameManager object and screens, the intro video, the
/// character creation screen, the spawn points) and the prefabs GameManager instantiates. No game logic:
/// objects, their components and the references a scene or prefab would hold.
/// </summary>
public static class StartScene
{
    /// <summary>
    /// Keys are a type's simple name or an explicit name. Build clears the cache, so a second Build
    /// produces fresh instances rather than reusing old ones.
    /// </summary>
    static readonly Dictionary<string, ScriptableObject> assets = new Dictionary<string, ScriptableObject>();
    /// <summary>
    /// An inactive holder, so the prefab templates parented under it are inactive in the hierarchy.
    /// MakeStartScene sets it, and the prefab builders need it set.
    /// </summary>
    static GameObject prefabs;

    public static string DataDir { get; private set; }
    public static ScenesManager Scenes { get; private set; }

    /// <summary>
    /// Loads the assets, registers what the scenes hold and queues the start scene, whose GameManager
    /// talks to the server at serverAddress ("http://127.0.0.1:PORT/api/"). The start scene loads on the
    /// next frame.
    /// </summary>
    public static void Build(string serverAddress)
    {
        assets.Clear();
        LoadAssets();
        // The lambda captures serverAddress, and the scene's objects are only created when the
        // scene is loaded.
        SceneManager.RegisterScene(Scenes.startLoadingScene, () => MakeStartScene(serverAddress));
        SceneManager.RegisterScene(Scenes.promoScene, MakePromoScene);
        SceneManager.RegisterScene(Scenes.genderSelectScene, MakeGenderSelectScene);
        SceneManager.RegisterScene(Scenes.homeScene, MakeHomeScene);
        // The global map's points sit at (100,0,100), the player ship's at the origin, and every
        // island or event scene in the loop below shares (20,0,20).
        SceneManager.RegisterScene(Scenes.globalMapScene, () => MakeSpawnPoints(new Vector3(100, 0, 100)));
        SceneManager.RegisterScene(Scenes.playerShipScene, () => MakeSpawnPoints(new Vector3(0, 0, 0)));
        foreach (string island in Scenes.gameScenes.Concat(Scenes.iventScene))
        {
            SceneManager.RegisterScene(island, () => MakeSpawnPoints(new Vector3(20, 0, 20)));
        }
        SceneManager.LoadScene(Scenes.startLoadingScene);
    }

    /// <summary>The asset of that type (one per type), or the one loaded under that name.</summary>
    public static T Asset<T>(string name = null) where T : ScriptableObject
    {
        // For example, Asset<QuestStorage>() uses the key "QuestStorage", while
        // Asset<QuestStorage>("PlotQuestStorage") is a separate instance. A missing key creates
        // the asset on demand, and the cast assumes that whatever is stored under the key is a T.
        string key = name ?? typeof(T).Name;
        if (!assets.TryGetValue(key, out ScriptableObject asset))
        {
            asset = NewAsset(typeof(T), key);
        }
        return (T)asset;
    }

    static ScriptableObject NewAsset(Type type, string key)
    {
        ScriptableObject asset = ScriptableObject.CreateInstance(type);
        asset.name = key;
        // The asset is cached before WireFields runs, so a field of its own type found while
        // wiring resolves to this instance instead of creating another.
        assets[key] = asset;
        // The root is null, so only asset references are filled and no component lookup takes
        // place.
        WireFields(asset, null);
        return asset;
    }

    // ---- assets ----

    static void LoadAssets()
    {
        // This must come first, because Data reads every file from under DataDir.
        DataDir = FindDataDir();
        // The scene names are set here, before Build registers a builder under each of them.
        Scenes = Asset<ScenesManager>();
        Scenes.startLoadingScene = "Start";
        Scenes.promoScene = "Promo";
        Scenes.genderSelectScene = "GenderSelect";
        Scenes.homeScene = "Home";
        Scenes.globalMapScene = "GlobalMap";
        Scenes.playerShipScene = "PlayerShip";
        Scenes.gameScenes = new List<string> { "Island1", "Island2" };
        Scenes.iventScene = new List<string> { "EventIsland1" };

        // These two assets take the raw JSON text through their own UpdateData, while the others
        // are overwritten field by field in Load.
        Asset<ItemsStorage>().UpdateData(Data("ItemsStorage.json"));
        Asset<RecipesStorage>().UpdateData(Data("RecipesStorage.json"));
        Load(Asset<TechnologiesTree>(), "TechnologiesTree.json");
        Load(Asset<RewardsStorage>(), "RewardsStorage.json");
        Load(Asset<QuestSequences>(), "QuestSequences.json");
        Load(Asset<DialogsStorage>(), "DialogsStorage.json");
        Load(Asset<RestorableObjectsItemsStorage>(), "RestorableObjectsItemsStorage.json");
        // There are two QuestStorage instances, the default one and "PlotQuestStorage", each
        // filled from its own file and then given LoadData.
        Load(Asset<QuestStorage>(), "QuestStorage.json").LoadData();
        Load(Asset<QuestStorage>("PlotQuestStorage"), "PlotQuestStorage.json").LoadData();

        SpriteAtlasContainer atlases = Asset<SpriteAtlasContainer>();
        // Each atlas list holds one new SpriteAtlas, and no sprites are read from data.
        atlases.ItemsAtlases = new List<SpriteAtlas> { new SpriteAtlas() };
        atlases.TechnologyAtlases = new List<SpriteAtlas> { new SpriteAtlas() };
        atlases.otherAtlases = new List<SpriteAtlas> { new SpriteAtlas() };
        atlases.enemies = new SpriteAtlas();
        atlases.boxes = new SpriteAtlas();
        atlases.restoreObjects = new SpriteAtlas();
        atlases.questDescriptionImages = new SpriteAtlas();
    }

    static T Load<T>(T asset, string file) where T : ScriptableObject
    {
        // Fields missing from the JSON keep their current values, and the cached instance is
        // updated in place, so earlier references to it see the data.
        JsonUtility.FromJsonOverwrite(Data(file), asset);
        return asset;
    }

    static string Data(string file)
    {
        // File.ReadAllText throws if the file is absent.
        return File.ReadAllText(Path.Combine(DataDir, file));
    }

    /// <summary>
    /// Walks up from the working directory and then from the base directory, returning the first
    /// ancestor's data folder that holds ItemsStorage.json. For example, a run from
    /// repo/example/bin/Debug climbs to repo and returns repo/data.
    /// </summary>
    public static string FindDataDir()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "data", "ItemsStorage.json")))
                {
                    return Path.Combine(dir.FullName, "data");
                }
            }
        }
        throw new DirectoryNotFoundException("data/ with ItemsStorage.json not found above " + Directory.GetCurrentDirectory());
    }

    /// <summary>
    /// What the engine does when it loads a scene or prefab: the references hold what the scene or prefab
    /// points at: events by the field's name, every other asset one per type, components of the same
    /// object tree.
    /// </summary>
    static void Wire(GameObject root)
    {
        // The true argument includes inactive children, which matters because most objects here
        // are wired while inactive.
        foreach (MonoBehaviour component in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            WireFields(component, root);
        }
    }

    static void WireFields(object target, GameObject root)
    {
        // Walks from the concrete type up the base classes and stops at MonoBehaviour or
        // ScriptableObject, so engine base fields are never touched. DeclaredOnly makes each field
        // appear only once, at its declaring level.
        for (Type type = target.GetType(); type != typeof(MonoBehaviour) && type != typeof(ScriptableObject); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only fields the engine would serialize are considered, and only while null, so
                // references assigned by hand before Wire are kept. A boxed value-type field is
                // never null, so such fields are never changed.
                if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && field.GetValue(target) == null)
                {
                    object value = Reference(root, field);
                    if (value != null)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }
    }

    static object Reference(GameObject root, FieldInfo field)
    {
        Type type = field.FieldType;
        if (type == typeof(GameEvent))
        {
            // GameEvents are matched by the field's name, so a field named showLoadingScreen gets
            // the same asset that MakeScreen's LoadingScreen listens to.
            return Asset<GameEvent>(field.Name);
        }
        // Any other concrete ScriptableObject type gets one shared instance per type name.
        // Abstract types are skipped because they cannot be instantiated.
        if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
        {
            string key = type.Name;
            return assets.TryGetValue(key, out ScriptableObject asset) ? asset : NewAsset(type, key);
        }
        // Component references are resolved only when a root exists, so assets never receive them.
        // Transform and [HideInInspector] fields are excluded, and the result is the first
        // matching component in the tree, inactive ones and the target itself included.
        if (root != null && typeof(Component).IsAssignableFrom(type) && type != typeof(Transform) && !field.IsDefined(typeof(HideInInspector)))
        {
            return root.GetComponentsInChildren<Component>(true).FirstOrDefault(c => type.IsInstanceOfType(c));
        }
        return null;
    }

    static T Widget<T>(Transform parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    // ---- the start scene ----

    static void MakeStartScene(string serverAddress)
    {
        // The Prefabs holder is created here, so the Make…Prefab calls below must follow this
        // line.
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        // Every screen gets a show event, and only LoadingScreen also gets a hide event.
        MakeScreen(canvas.transform, "LoadingScreen", "showLoadingScreen", "hideLoadingScreen");
        MakeScreen(canvas.transform, "NetworkErrorScreen", "showNetworkErrorScreen", null);
        MakeScreen(canvas.transform, "OldVersionScreen", "showOldVersion", null);
        MakeScreen(canvas.transform, "BanScreen", "showBan", null);
        GameObject outOfService = MakeScreen(canvas.transform, "OutOfServiceScreen", "showAutOfService", null);
        // These Text fields are set by hand before Wire, so Wire leaves them as they are.
        ServerOutOfService service = outOfService.AddComponent<ServerOutOfService>();
        service.subjectText = Widget<Text>(outOfService.transform, "Subject");
        service.descriptionText = Widget<Text>(outOfService.transform, "Description");
        service.timer = Widget<Text>(outOfService.transform, "Timer");
        Wire(outOfService);

        GameObject go = new GameObject("GameManager");
        // The object stays inactive while components are added and wired, and is activated at the
        // end, so its components are first enabled with their references already filled.
        go.SetActive(false);
        go.tag = "GameManager";
        go.AddComponent<SocialLogin>();
        go.AddComponent<GameUploader>();
        go.AddComponent<GameDownloader>();
        go.AddComponent<GameStartingParametersDownloader>();
        go.AddComponent<PurchaseManager>();
        // ShoppingManager and AdjustReporter share this prefix, which is built on the same server
        // address.
        string convertURLPrefix = serverAddress + "convert?access_key=KEY&from=";
        go.AddComponent<ShoppingManager>().convertURLPrefix = convertURLPrefix;
        go.AddComponent<WorkbenchTimer>();
        go.AddComponent<com.adjust.sdk.Adjust>();
        go.AddComponent<AdjustReporter>().convertURLPrefix = convertURLPrefix;

        StartingNotifications notifications = go.AddComponent<StartingNotifications>();
        notifications.containerTransform = Widget<RectTransform>(canvas.transform, "NotificationsContainer");
        notifications.containerTransform.gameObject.SetActive(false);
        notifications.startingNotificationsPanel = Widget<RectTransform>(notifications.containerTransform, "NotificationsPanel");
        notifications.notificationSubject = Widget<Text>(notifications.startingNotificationsPanel, "Subject");
        notifications.notificationBody = Widget<Text>(notifications.startingNotificationsPanel, "Body");

        GameManager gameManager = go.AddComponent<GameManager>();
        gameManager.webTest = serverAddress;
        gameManager.testVersion = true;
        gameManager.buildVersion = Widget<Text>(canvas.transform, "BuildVersion");
        gameManager.developerButton = Widget<RectTransform>(canvas.transform, "DeveloperButton");
        gameManager.developerButton.gameObject.SetActive(false);
        gameManager.playerRestObjects = Asset<RestorableObjects>();
        // The prefab builders run here, after prefabs exists, and their results are assigned
        // before Wire(go) so they are not overwritten.
        gameManager.playerPrefab = MakePlayerPrefab();
        gameManager.userInterface = MakeInterfacePrefab();
        gameManager.playerLootPrefab = MakePlayerLootPrefab();
        Wire(go);
        // Creates and caches the PlayerStatsSO before activation, so any later lookup by that type
        // returns this instance.
        Asset<PlayerStatsSO>();
        go.SetActive(true);
    }

    /// <summary>A screen of the start scene: a panel shown and hidden by its events, as its listeners do.</summary>
    static GameObject MakeScreen(Transform canvas, string name, string showEvent, string hideEvent)
    {
        GameObject panel = new GameObject(name);
        panel.transform.SetParent(canvas);
        panel.SetActive(false);
        // The listeners are added to the canvas object rather than to the panel, which starts
        // inactive and is toggled by these very events.
        Listen(canvas.gameObject, showEvent, () =>
        {
            Debug.Log("[Screen] " + name + " shown");
            panel.SetActive(true);
        });
        if (hideEvent != null)
        {
            Listen(canvas.gameObject, hideEvent, () => panel.SetActive(false));
        }
        return panel;
    }

    static void Listen(GameObject go, string gameEvent, UnityAction response)
    {
        // The object is deactivated while the listener is added and its Event and Response are
        // set, then returned to its previous state. This way the component is first enabled with
        // both already assigned.
        bool active = go.activeSelf;
        go.SetActive(false);
        GameEventListener listener = go.AddComponent<GameEventListener>();
        listener.Event = Asset<GameEvent>(gameEvent);
        listener.Response = new UnityEvent();
        listener.Response.AddListener(response);
        go.SetActive(active);
    }

    // ---- the prefabs ----

    static GameObject MakePlayerPrefab()
    {
        GameObject go = new GameObject("Player");
        go.transform.SetParent(prefabs.transform);
        go.tag = "Player";
        GameObject man = MakeModel(go, "Man", "Hair", "Default_Pants");
        man.AddComponent<PlayerAnimationsEvents>();
        // The woman model has an extra Default_Chest part, and only the man model gets
        // PlayerAnimationsEvents.
        GameObject woman = MakeModel(go, "Woman", "Hair", "Default_Pants", "Default_Chest");

        go.AddComponent<NavMeshAgent>();
        go.AddComponent<AudioSource>();
        PlayerManager manager = go.AddComponent<PlayerManager>();
        manager.manModel = man;
        manager.womanModel = woman;
        Inventory inventory = go.AddComponent<Inventory>();
        inventory.equipmentModelsMan = new List<Transform> { man.transform };
        inventory.equipmentModelsWoman = new List<Transform> { woman.transform };
        // This is the same "playerPosition" asset that CameraFollower.targetPosition uses in
        // MakeSpawnPoints, so the controller and camera share one position.
        go.AddComponent<PlayerConroller>().playerPosition = Asset<Vector3SO>("playerPosition");
        go.AddComponent<PlayerAnimationController>();
        go.AddComponent<PlayerSoundManager>();
        GameObject highlight = new GameObject("ResourceHighlight");
        // The highlight templates go under the inactive Prefabs holder, not under the player.
        highlight.transform.SetParent(prefabs.transform);
        highlight.AddComponent<Projector>();
        highlight.AddComponent<CircleMessGenerator>();
        // This is set directly because Reference never returns a GameObject, and the enemy
        // highlight below lies outside the player's tree, so Wire could not find either of them.
        SetPrivate(go.AddComponent<ResourceDetector>(), "highlightCanvasPrefab", highlight);
        EnemyCanvasDisplayer enemyHighlight = Widget<EnemyCanvasDisplayer>(prefabs.transform, "EnemyHighlight");
        enemyHighlight.healthText = enemyHighlight.gameObject.AddComponent<Text>();
        SetPrivate(go.AddComponent<EnemyDetector>(), "highlightCanvasPrefab", enemyHighlight);
        PlayerStateController state = go.AddComponent<PlayerStateController>();
        state.attackButtonPressed = Asset<BoolSO>("attackButtonPressed");
        state.collectButtonPressed = Asset<BoolSO>("collectButtonPressed");
        state.attackDecision = Asset<PlayerAttackDecision>();
        state.autoAttackDecision = Asset<PlayerAutoAttackDecision>();
        state.attackAction = Asset<PlayerAttackAction>();
        state.collectDecision = Asset<CollectDecision>();
        state.collectAction = Asset<CollectAction>();
        GameEventListener attacked = go.AddComponent<GameEventListener>();
        attacked.Event = Asset<GameEvent>("enemyAttack");
        attacked.Response = new UnityEvent();
        // Added as a persistent listener, in the way a prefab holds an event hooked up in the
        // inspector.
        UnityEventTools.AddPersistentListener(attacked.Response, state.PlayerAttacked);
        go.AddComponent<MiniTutorial>();
        go.AddComponent<TravelController>();
        go.AddComponent<PlayerTechnologies>();
        go.AddComponent<PlayerQuestsController>().questStorage = Asset<QuestStorage>();
        PlotSequenceController sequences = go.AddComponent<PlotSequenceController>();
        sequences.questStorage = Asset<QuestStorage>("PlotQuestStorage");
        // One entry per loaded sequence, each starting Closed, and an empty list if there are no
        // sequences.
        sequences.openedSequences = Asset<QuestSequences>().questSequences.Select(s => new OpenedSequence(s.ID, QuestSequenceState.Closed)).ToList();
        go.AddComponent<PlotController>().plotStorage = Asset<QuestStorage>("PlotQuestStorage");
        new GameObject("InUICamera").transform.SetParent(go.transform);
        go.AddComponent<PlayerRewards>();
        go.AddComponent<TechCoinManager>();
        go.AddComponent<CraftQueueController>();
        Wire(go);
        return go;
    }

    static GameObject MakeModel(GameObject player, string name, params string[] parts)
    {
        GameObject model = new GameObject(name);
        model.transform.SetParent(player.transform);
        model.AddComponent<Animator>();
        foreach (string part in parts)
        {
            new GameObject(part).transform.SetParent(model.transform);
        }
        return model;
    }

    /// <summary>A private [SerializeField] reference, as the prefab holds it.</summary>
    static void SetPrivate(object target, string field, object value)
    {
        // Looks only on the concrete type's non-public instance fields. If no such field exists,
        // GetField returns null and the SetValue call throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static GameObject MakeInterfacePrefab()
    {
        GameObject go = new GameObject("UserInterface");
        go.transform.SetParent(prefabs.transform);
        go.AddComponent<Canvas>();
        go.AddComponent<CloudController>();
        PlayerDiaryManager diary = go.AddComponent<PlayerDiaryManager>();
        diary.popupCanva = Widget<RectTransform>(go.transform, "DiaryPopup");
        // The diary popup starts hidden.
        diary.popupCanva.gameObject.SetActive(false);
        diary.subjectText = Widget<Text>(diary.popupCanva, "Subject");
        Wire(go);
        return go;
    }

    static GameObject MakePlayerLootPrefab()
    {
        GameObject go = new GameObject("PlayerLoot");
        go.transform.SetParent(prefabs.transform);
        go.tag = "DeadPlayer";
        Wire(go);
        return go;
    }

    // ---- the other scenes ----

    /// <summary>The intro video.</summary>
    static void MakePromoScene()
    {
        GameObject go = new GameObject("Video");
        // Created inactive, so StartLoader is first enabled with progression already set.
        go.SetActive(false);
        StartLoader loader = go.AddComponent<StartLoader>();
        loader.progression = Widget<Text>(go.transform, "Progression");
        go.SetActive(true);
    }

    /// <summary>Character creation: the gender, class and name choices and the confirm button.</summary>
    static void MakeGenderSelectScene()
    {
        GameObject go = new GameObject("CharacterCreation");
        go.SetActive(false);
        DemoPlayerManager creation = go.AddComponent<DemoPlayerManager>();
        // Both events are created here so they are not null. showLoadingScreen forwards to the
        // "showLoadingScreen" GameEvent, which shows the start scene's LoadingScreen.
        creation.showUIScreen = new UnityEvent();
        creation.showLoadingScreen = new UnityEvent();
        creation.showLoadingScreen.AddListener(() => Asset<GameEvent>("showLoadingScreen").Raise());
        creation.mainIcon = Widget<Image>(go.transform, "MainIcon");
        // The Text is assigned to no field, and Program finds it by its name, NameText.
        Widget<Text>(go.transform, "NameText");
        go.SetActive(true);
    }

    /// <summary>The home island: its spawn points and the player's storage chest.</summary>
    static void MakeHomeScene()
    {
        MakeSpawnPoints(new Vector3(0, 0, 0));
        GameObject chest = new GameObject("PlayerChest");
        chest.SetActive(false);
        chest.AddComponent<PlayerChest>();
        Wire(chest);
        chest.SetActive(true);
    }

    /// <summary>An island's camera and the points where the player appears.</summary>
    static void MakeSpawnPoints(Vector3 position)
    {
        GameObject camera = new GameObject("Main Camera");
        camera.SetActive(false);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        CameraFollower follower = camera.AddComponent<CameraFollower>();
        follower.targetPosition = Asset<Vector3SO>("playerPosition");
        follower.Offset = Asset<Vector3SO>("cameraOffset");
        // Offset and Rotation are shared assets that are rewritten each time a scene is built, so
        // every camera ends up with (0,10,-10) and (45,0,0).
        follower.Offset.value = new Vector3(0, 10, -10);
        follower.Rotation = Asset<Vector3SO>("cameraRotation");
        follower.Rotation.value = new Vector3(45, 0, 0);
        camera.AddComponent<MusicSoundManager>();
        // The follower reacts to the same event that hides the LoadingScreen.
        Listen(camera, "hideLoadingScreen", follower.OnPlayerWasLoaded);
        camera.SetActive(true);
        GameObject island = new GameObject("IslandPoint");
        island.tag = "IslandPoint";
        island.transform.position = position;
        GameObject map = new GameObject("MapPoint");
        map.tag = "MapPoint";
        // The map point sits 10 units back on z, for example (20,0,20) on an island becomes
        // (20,0,10).
        map.transform.position = position + new Vector3(0, 0, -10);
        GameObject reborn = new GameObject("RebornPoint");
        reborn.tag = "RebornPoint";
        reborn.transform.position = position;
    }
}
