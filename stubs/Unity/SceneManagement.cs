// Stand-in for Unity's scene management: single and additive loads as AsyncOperations, unloads and the
// active scene. A scene is the set of root objects made while it was active (or while it was loading).
// Scenes are not written here: a scene loads empty unless the host's part registered what it holds
// with SceneManager.RegisterScene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        static int nextHandle = 1;

        internal readonly int handle = nextHandle++;
        internal readonly string name;
        internal readonly int buildIndex;
        internal bool isLoaded;

        internal SceneData(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        internal GameObject[] Roots()
        {
            return Engine.AllGameObjects().Where(g => g.transform.parent == null && g.ownerScene == this).ToArray();
        }
    }

    internal static class SceneRegistry
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<string> buildOrder = new List<string>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active;
        internal static SceneData building;
        internal static SceneData dontDestroy;
        static readonly List<Action> pending = new List<Action>();

        static SceneRegistry()
        {
            Reset();
        }

        internal static SceneData DontDestroyScene
        {
            get { return dontDestroy; }
        }

        internal static SceneData SceneForNewObjects
        {
            get { return building ?? active; }
        }

        internal static void Reset()
        {
            loaded.Clear();
            pending.Clear();
            building = null;
            dontDestroy = new SceneData("DontDestroyOnLoad", -1) { isLoaded = true };
            active = new SceneData(string.Empty, -1) { isLoaded = true };
            loaded.Add(active);
        }

        internal static void Enqueue(Action action)
        {
            pending.Add(action);
        }

        internal static void ProcessPending()
        {
            Action[] due = pending.ToArray();
            pending.Clear();
            foreach (Action action in due)
            {
                action();
            }
        }

        internal static SceneData Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData scene in loaded.ToArray())
                {
                    Unload(scene);
                }
            }
            // A name that was never registered still loads here, as an empty scene whose build
            // index is -1 because IndexOf finds nothing; Unity instead logs an error and loads
            // nothing for a scene that is not in the build settings.
            SceneData data = new SceneData(name, buildOrder.IndexOf(name));
            loaded.Add(data);
            if (mode == LoadSceneMode.Single)
            {
                // The active scene is switched here without raising activeSceneChanged, unlike
                // Unity, which raises that event when a single-mode load replaces the active
                // scene.
                active = data;
                Time.timeSinceLevelLoad = 0f;
            }
            SceneData previous = building;
            building = data;
            try
            {
                if (builders.TryGetValue(name, out Action build))
                {
                    build();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                building = previous;
            }
            data.isLoaded = true;
            Debug.Log("[Scene] loaded " + name + (mode == LoadSceneMode.Additive ? " (additive)" : string.Empty));
            SceneManager.RaiseLoaded(new Scene(data), mode);
            return data;
        }

        internal static void Unload(SceneData data)
        {
            foreach (GameObject root in data.Roots())
            {
                Engine.DestroyNow(root);
            }
            data.isLoaded = false;
            loaded.Remove(data);
            if (active == data)
            {
                active = loaded.FirstOrDefault();
                // When no loaded scene is left, a new empty unnamed scene becomes active and
                // activeSceneChanged is not raised; Unity does not unload the last loaded scene at
                // all and logs an error instead.
                if (active == null)
                {
                    active = new SceneData(string.Empty, -1) { isLoaded = true };
                    loaded.Add(active);
                }
            }
            SceneManager.RaiseUnloaded(new Scene(data));
        }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data?.name; }
        }

        public int buildIndex
        {
            get { return data?.buildIndex ?? -1; }
        }

        public bool isLoaded
        {
            get { return data != null && data.isLoaded; }
        }

        public int handle
        {
            get { return data?.handle ?? 0; }
        }

        public bool IsValid()
        {
            return data != null;
        }

        public bool Equals(Scene other)
        {
            return data == other.data;
        }

        public override bool Equals(object obj)
        {
            return obj is Scene other && Equals(other);
        }

        public override int GetHashCode()
        {
            return handle;
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.data == b.data;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.data != b.data;
        }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>
        /// Stand-in hook for the host: what a scene holds. The action makes the scene's objects when the
        /// scene loads; they belong to that scene. The order of registration gives the build indexes.
        /// </summary>
        public static void RegisterScene(string name, Action build)
        {
            SceneRegistry.builders[name] = build;
            if (!SceneRegistry.buildOrder.Contains(name))
            {
                SceneRegistry.buildOrder.Add(name);
            }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(SceneRegistry.active);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.isLoaded)
            {
                throw new ArgumentException("SceneManager.SetActiveScene failed; scene is not loaded and therefore cannot be set active");
            }
            Scene previous = GetActiveScene();
            SceneRegistry.active = scene.data;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(SceneRegistry.loaded.FirstOrDefault(s => s.name == name));
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            SceneRegistry.Enqueue(() => SceneRegistry.Load(sceneName, mode));
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(SceneRegistry.buildOrder[sceneBuildIndex]);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            void Attempt()
            {
                if (!op.allowSceneActivation)
                {
                    op.progress = 0.9f;
                    SceneRegistry.Enqueue(Attempt);
                    return;
                }
                SceneRegistry.Load(sceneName, mode);
                op.Finish();
            }
            SceneRegistry.Enqueue(Attempt);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return LoadSceneAsync(SceneRegistry.buildOrder[sceneBuildIndex]);
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            AsyncOperation op = new AsyncOperation();
            if (scene.data == null || !scene.data.isLoaded)
            {
                return null;
            }
            SceneRegistry.Enqueue(() =>
            {
                SceneRegistry.Unload(scene.data);
                op.Finish();
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void RaiseUnloaded(Scene scene)
        {
            sceneUnloaded?.Invoke(scene);
        }
    }
}
