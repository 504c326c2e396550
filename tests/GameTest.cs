using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.U2D;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: the engine stand-in is one world per process, so each test starts from an
/// empty world, its own PlayerPrefs file and logs kept for its assertions. It also holds the small
/// set-up helpers the test files share.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".json");
    protected readonly List<string> logs = new List<string>();

    protected GameTest()
    {
        Engine.Reset();
        PlayerPrefs.UseFile(prefsPath);
        Application.printLogs = false;
        Application.logMessageReceived += Record;
    }

    void Record(string condition, string stackTrace, LogType type)
    {
        logs.Add(type + ": " + condition);
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= Record;
        Engine.Reset();
        File.Delete(prefsPath);
    }

    // ---- data/: the assets the host ships ----

    /// <summary>
    /// The path of a file under the repository's data/ folder, found upwards from the test's build folder.
    /// </summary>
    protected static string DataPath(string name)
    {
        return Path.Combine(StartScene.FindDataDir(), name);
    }

    protected static string ReadData(string name)
    {
        return File.ReadAllText(DataPath(name));
    }

    /// <summary>
    /// A new asset filled from a JSON file of data/.
    /// </summary>
    protected static T Asset<T>(string file) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        JsonUtility.FromJsonOverwrite(ReadData(file), asset);
        return asset;
    }

    /// <summary>
    /// The item definitions of data/ItemsStorage.json.
    /// </summary>
    protected static ItemsStorage LoadItems()
    {
        ItemsStorage items = ScriptableObject.CreateInstance<ItemsStorage>();
        items.UpdateData(ReadData("ItemsStorage.json"));
        return items;
    }

    // ---- objects as the scenes and prefabs hold them ----

    /// <summary>
    /// A new object with a RectTransform under the parent.
    /// </summary>
    protected static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform);
        return go;
    }

    protected static T Child<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    protected static T Child<T>(Transform parent, string name) where T : Component
    {
        return Child(parent.gameObject, name).AddComponent<T>();
    }

    /// <summary>
    /// Gives each unset GameEvent and NotificationEvent field an asset of its own.
    /// </summary>
    protected static void Events(Component component)
    {
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (field.GetValue(component) == null && (field.FieldType == typeof(GameEvent) || field.FieldType == typeof(NotificationEvent)))
            {
                field.SetValue(component, ScriptableObject.CreateInstance(field.FieldType));
            }
        }
    }

    /// <summary>
    /// The player's bag as the prefab wires it: stats, items, an empty loot and chest storage, and the
    /// model its equipment shows on. A new bag asset unless one is given.
    /// </summary>
    protected static Inventory AddInventory(GameObject player, PlayerStatsSO stats, ItemsStorage items, Transform model, InventorySO inventorySO = null)
    {
        Inventory inventory = player.AddComponent<Inventory>();
        inventory.inventorySO = inventorySO != null ? inventorySO : ScriptableObject.CreateInstance<InventorySO>();
        inventory.playerStats = stats;
        inventory.ItemsStorage = items;
        inventory.playerLoot = ScriptableObject.CreateInstance<PlayerLoot>();
        inventory.playerLoot.itemsStorage = items;
        inventory.playerChestsStorageSO = ScriptableObject.CreateInstance<PlayerChestsStorage>();
        inventory.playerChestsStorageSO.playerChests = new List<OneChest>();
        inventory.equipmentModelsMan = new List<Transform> { model };
        inventory.equipmentModelsWoman = new List<Transform> { model };
        return inventory;
    }

    protected static SpriteAtlas Atlas(params string[] names)
    {
        SpriteAtlas atlas = new SpriteAtlas();
        atlas.sprites.AddRange(names.Select(n => new Sprite(n)));
        return atlas;
    }

    protected static void SetPrivate(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    // ---- game events ----

    /// <summary>
    /// A listener in the scene that answers each raise of the event.
    /// </summary>
    protected static void Listen(GameEvent gameEvent, Action response)
    {
        GameObject go = new GameObject("Listener");
        go.SetActive(false);
        GameEventListener listener = go.AddComponent<GameEventListener>();
        listener.Event = gameEvent;
        listener.Response = new UnityEvent();
        listener.Response.AddListener(() => response());
        go.SetActive(true);
    }

    /// <summary>
    /// Counts the raises of a game event, as a listener in the scene would hear them.
    /// </summary>
    protected static Func<int> Listen(GameEvent gameEvent)
    {
        int count = 0;
        Listen(gameEvent, () => count++);
        return () => count;
    }

    // ---- time ----

    /// <summary>
    /// Runs frames until the condition holds, giving the server stand-in real time to answer.
    /// </summary>
    protected static bool Until(Func<bool> condition, float deltaTime = 1f / 30f, double seconds = 20)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.Elapsed.TotalSeconds > seconds)
            {
                return false;
            }
            Engine.RunFrame(deltaTime);
            Thread.Sleep(1);
        }
        return true;
    }
}
