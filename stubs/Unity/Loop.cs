// Stand-in for the Unity engine's player loop: the registry of live objects, the messages the engine
// sends (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, application and
// trigger messages), coroutines, Invoke, end-of-frame destruction and Instantiate's cloning.
// `Engine` is the stand-in's entry: the host's part and the tests run frames through it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static float fixedAccumulator;

        public static bool HasQuit { get; private set; }

        /// <summary>Raised once per frame after LateUpdate (tweens and motion of the stand-in use it).</summary>
        public static event Action FrameUpdate;

        internal static IEnumerable<Coroutine> Coroutines
        {
            get { return coroutines.ToArray(); }
        }

        class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float time;
        }

        // ---- registry ----

        internal static void Register(GameObject go)
        {
            lock (gameObjects)
            {
                gameObjects.Add(go);
            }
        }

        internal static void RegisterAsset(ScriptableObject so)
        {
            lock (assets)
            {
                assets.Add(so);
            }
        }

        internal static GameObject[] AllGameObjects()
        {
            lock (gameObjects)
            {
                return gameObjects.Where(g => !g.isDestroyed).ToArray();
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(GameObject) == type)
            {
                return AllGameObjects().Where(g => includeInactive || g.activeInHierarchy);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                lock (assets)
                {
                    return assets.Where(a => !a.isDestroyed && type.IsInstanceOfType(a)).ToArray();
                }
            }
            return AllGameObjects().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components)
                .Where(c => !c.isDestroyed && type.IsInstanceOfType(c))
                .Cast<Object>().ToArray();
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b && c.gameObject.activeInHierarchy && !SuspendActivation)
            {
                Awake(b);
                if (b.isEnabled && !b.isDestroyed && b.gameObject.activeInHierarchy)
                {
                    CallEnable(b);
                }
            }
        }

        internal static bool SuspendActivation;

        // ---- active state and messages ----

        internal static void PropagateActive(GameObject go, bool active)
        {
            if (SuspendActivation)
            {
                return;
            }
            if (active)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b && !b.isDestroyed && go.activeInHierarchy)
                    {
                        Awake(b);
                        if (b.isEnabled && !b.isDestroyed && go.activeInHierarchy)
                        {
                            CallEnable(b);
                        }
                    }
                }
            }
            else
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b && !b.isDestroyed)
                    {
                        CallDisable(b);
                        if (b is MonoBehaviour mb)
                        {
                            StopCoroutines(mb);
                        }
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.selfActive)
                {
                    PropagateActive(child.gameObject, active);
                }
            }
        }

        static void Awake(Behaviour b)
        {
            if (b.awoken)
            {
                return;
            }
            b.awoken = true;
            Messages.Call(b, "Awake", null, false);
        }

        internal static void CallEnable(Behaviour b)
        {
            if (b.enabledCalled)
            {
                return;
            }
            b.enabledCalled = true;
            Messages.Call(b, "OnEnable", null, false);
        }

        internal static void CallDisable(Behaviour b)
        {
            if (!b.enabledCalled)
            {
                return;
            }
            b.enabledCalled = false;
            Messages.Call(b, "OnDisable", null, false);
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            lock (destroyQueue)
            {
                destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                obj.isDestroyed = true;
                if (obj is ScriptableObject so)
                {
                    Messages.Call(so, "OnDisable", null, false);
                    Messages.Call(so, "OnDestroy", null, false);
                }
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                PropagateActive(go, false);
            }
            MarkDestroyed(go);
            if (go.transform.parentTransform != null)
            {
                go.transform.parentTransform.children.Remove(go.transform);
            }
            lock (gameObjects)
            {
                gameObjects.RemoveAll(g => g.isDestroyed);
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                MarkDestroyed(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && b.awoken)
                {
                    Messages.Call(b, "OnDestroy", null, false);
                }
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    CancelInvokes(mb, null);
                }
                c.isDestroyed = true;
            }
            go.isDestroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                throw new InvalidOperationException("Can't destroy Transform component");
            }
            if (c is Behaviour b)
            {
                if (c.gameObject.activeInHierarchy)
                {
                    CallDisable(b);
                }
                if (b.awoken)
                {
                    Messages.Call(b, "OnDestroy", null, false);
                }
            }
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                CancelInvokes(mb, null);
            }
            c.isDestroyed = true;
            c.gameObject.components.Remove(c);
        }

        // ---- coroutines and invokes ----

        internal static void StartCoroutine(Coroutine c)
        {
            coroutines.Add(c);
            Step(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner).ToArray())
            {
                c.Stop();
            }
        }

        static bool Ready(Coroutine c, Coroutine.Phase phase)
        {
            if (c.finished || c.phase != phase)
            {
                return false;
            }
            switch (c.waitFor)
            {
                case null:
                    return true;
                case WaitForSeconds _:
                    return Time.time >= c.resumeTime;
                case Coroutine other:
                    return other.finished;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }

        static void Step(Coroutine c)
        {
            c.waitFor = null;
            c.phase = Coroutine.Phase.Update;
            while (!c.finished)
            {
                if (c.owner.isDestroyed)
                {
                    c.Stop();
                    break;
                }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Stop();
                    break;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.Stop();
                    }
                    continue;
                }
                object current = top.Current;
                switch (current)
                {
                    case null:
                        return;
                    case WaitForSeconds w:
                        c.waitFor = w;
                        c.resumeTime = Time.time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.phase = Coroutine.Phase.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        c.phase = Coroutine.Phase.FixedUpdate;
                        return;
                    case Coroutine other:
                        if (!other.finished)
                        {
                            c.waitFor = other;
                            return;
                        }
                        continue;
                    case AsyncOperation op:
                        if (!op.isDone)
                        {
                            c.waitFor = op;
                            return;
                        }
                        continue;
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
            coroutines.Remove(c);
        }

        static void RunCoroutines(Coroutine.Phase phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.finished)
                {
                    coroutines.Remove(c);
                    continue;
                }
                if (Ready(c, phase))
                {
                    Step(c);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Any(i => i.target == (object)target && i.method == method);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry entry in invokes.ToArray())
            {
                if (entry.target.isDestroyed)
                {
                    invokes.Remove(entry);
                    continue;
                }
                if (Time.time < entry.time || !entry.target.isActiveAndEnabled && !entry.target.gameObject.activeInHierarchy)
                {
                    continue;
                }
                invokes.Remove(entry);
                Messages.Call(entry.target, entry.method, null, false);
            }
        }

        // ---- the frame ----

        static IEnumerable<Behaviour> LiveBehaviours()
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b && !b.isDestroyed && b.isEnabled && b.awoken)
                    {
                        yield return b;
                    }
                }
            }
        }

        static void Send(string message)
        {
            foreach (Behaviour b in LiveBehaviours().ToArray())
            {
                if (!b.isDestroyed && b.isActiveAndEnabled)
                {
                    Messages.Call(b, message, null, false);
                }
            }
        }

        /// <summary>Runs one frame of the game, advancing Time by deltaTime (scaled by Time.timeScale).</summary>
        public static void RunFrame(float deltaTime = 1f / 30f)
        {
            if (HasQuit)
            {
                return;
            }
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            // Time.deltaTime here is only scaled by Time.timeScale and never clamped, so a long
            // frame passes its full length into Time.time and the fixed-step accumulator. Unity
            // clamps Time.deltaTime to Time.maximumDeltaTime.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;

            while (posted.TryDequeue(out Action action))
            {
                Guard(action);
            }
            SceneRegistry.ProcessPending();

            foreach (Behaviour b in LiveBehaviours().Where(b => !b.started).ToArray())
            {
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    object result = Messages.CallWithResult(b, "Start");
                    if (result is IEnumerator routine && b is MonoBehaviour mb)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }

            fixedAccumulator += Time.deltaTime;
            int fixedSteps = 0;
            // At most five fixed steps run per frame, and any time left over stays in
            // fixedAccumulator for later frames. For example, with fixedDeltaTime 0.02 and a frame
            // of 0.5, five steps use 0.1 and 0.4 carries over. Unity instead limits this catch-up
            // through Time.maximumDeltaTime rather than through a step count.
            while (fixedAccumulator >= Time.fixedDeltaTime && fixedSteps < 5)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                fixedSteps++;
                Time.fixedTime += Time.fixedDeltaTime;
                Send("FixedUpdate");
                RunCoroutines(Coroutine.Phase.FixedUpdate);
            }
            // When no fixed step ran this frame, coroutines that yielded WaitForFixedUpdate still
            // resume here. In Unity they wait until a physics step actually runs.
            if (fixedSteps == 0)
            {
                RunCoroutines(Coroutine.Phase.FixedUpdate);
            }

            Send("Update");
            RunInvokes();
            RunCoroutines(Coroutine.Phase.Update);
            Send("LateUpdate");
            Guard(() => FrameUpdate?.Invoke());

            RunCoroutines(Coroutine.Phase.EndOfFrame);
            ProcessDestroyQueue();
        }

        static void ProcessDestroyQueue()
        {
            KeyValuePair<Object, float>[] due;
            lock (destroyQueue)
            {
                due = destroyQueue.Where(p => p.Value <= Time.time).ToArray();
                foreach (var p in due)
                {
                    destroyQueue.Remove(p);
                }
            }
            foreach (var p in due)
            {
                DestroyNow(p.Key);
            }
        }

        public static void RunFrames(int count, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < count && !HasQuit; i++)
            {
                RunFrame(deltaTime);
            }
        }

        /// <summary>
        /// Runs frames until the condition holds (true) or maxFrames have run (false). Between frames it
        /// yields a moment to background work such as HTTP calls, whose results come back through Post.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                if (HasQuit)
                {
                    return false;
                }
                if (posted.IsEmpty)
                {
                    System.Threading.Thread.Sleep(1);
                }
                RunFrame(deltaTime);
            }
            return condition();
        }

        /// <summary>Hands an action to the loop; it runs at the start of the next frame. Safe from any thread.</summary>
        public static void Post(Action action)
        {
            posted.Enqueue(action);
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- what the engine sends from outside the loop ----

        public static void SendApplicationPause(bool paused)
        {
            foreach (Behaviour b in LiveBehaviours().ToArray())
            {
                Messages.Call(b, "OnApplicationPause", new object[] { paused }, true);
            }
        }

        public static void SendApplicationFocus(bool focused)
        {
            Application.isFocused = focused;
            foreach (Behaviour b in LiveBehaviours().ToArray())
            {
                Messages.Call(b, "OnApplicationFocus", new object[] { focused }, true);
            }
        }

        /// <summary>Sends OnTriggerEnter to the behaviours on both objects, as the physics engine does on contact.</summary>
        public static void SendTriggerEnter(Collider a, Collider b)
        {
            SendContact(a, b, "OnTriggerEnter");
        }

        public static void SendTriggerExit(Collider a, Collider b)
        {
            SendContact(a, b, "OnTriggerExit");
        }

        /// <summary>
        /// Only active and enabled MonoBehaviours get the message here, and neither collider needs
        /// a Rigidbody. Unity also sends trigger messages to disabled MonoBehaviours, and it raises
        /// them only when one of the colliders has a Rigidbody.
        /// </summary>
        static void SendContact(Collider a, Collider b, string message)
        {
            foreach (Component c in a.gameObject.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled)
                {
                    Messages.Call(mb, message, new object[] { b }, true);
                }
            }
            foreach (Component c in b.gameObject.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled)
                {
                    Messages.Call(mb, message, new object[] { a }, true);
                }
            }
        }

        internal static void Quit()
        {
            if (HasQuit)
            {
                return;
            }
            Application.RaiseQuitting();
            foreach (Behaviour b in LiveBehaviours().ToArray())
            {
                Messages.Call(b, "OnApplicationQuit", null, false);
            }
            HasQuit = true;
        }

        /// <summary>Destroys every object and asset and clears the loop, for a fresh start (tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in AllGameObjects().Where(g => g.transform.parent == null))
            {
                DestroyNow(go);
            }
            lock (gameObjects)
            {
                gameObjects.Clear();
            }
            lock (assets)
            {
                assets.Clear();
            }
            coroutines.Clear();
            invokes.Clear();
            lock (destroyQueue)
            {
                destroyQueue.Clear();
            }
            while (posted.TryDequeue(out _))
            {
            }
            HasQuit = false;
            Time.time = 0f;
            Time.unscaledTime = 0f;
            Time.fixedTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            fixedAccumulator = 0f;
            SceneRegistry.Reset();
        }
    }

    /// <summary>Calls the engine's messages by name through reflection, logging exceptions as Unity does.</summary>
    internal static class Messages
    {
        static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            return cache.GetOrAdd((type, name, parameterCount), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(Object); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(mi => mi.Name == key.Item2 && mi.GetParameters().Length == key.Item3 && !mi.IsAbstract);
                    if (m != null)
                    {
                        return m;
                    }
                }
                return null;
            });
        }

        internal static bool Call(Object target, string name, object[] args, bool withArgs)
        {
            MethodInfo m = Find(target.GetType(), name, withArgs && args != null ? args.Length : 0);
            if (m == null && withArgs)
            {
                m = Find(target.GetType(), name, 0);
                args = null;
            }
            if (m == null)
            {
                return false;
            }
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb && name != "Start")
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        internal static object CallWithResult(Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }

    /// <summary>Instantiate: clones objects with their children and components, as the engine's serializer would.</summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                var assetMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [so] = copy };
                CopyFields(so, copy, assetMap);
                copy.name = so.name + "(Clone)";
                Engine.RegisterAsset(copy);
                Messages.Call(copy, "Awake", null, false);
                Messages.Call(copy, "OnEnable", null, false);
                return copy;
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object plain = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, plain, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                plain.name = original.name + "(Clone)";
                return plain;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool wasSuspended = Engine.SuspendActivation;
            Engine.SuspendActivation = true;
            GameObject clone;
            try
            {
                clone = CloneHierarchy(source, map);
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyFields(from, pair.Value, map);
                    }
                }
                clone.name = source.name + "(Clone)";
                if (parent != null)
                {
                    clone.transform.SetParent(parent, worldSpace);
                }
                if (position.HasValue)
                {
                    clone.transform.position = position.Value;
                }
                if (rotation.HasValue)
                {
                    clone.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                Engine.SuspendActivation = wasSuspended;
            }
            if (clone.activeInHierarchy)
            {
                Engine.PropagateActive(clone, true);
            }
            return original is Component c ? (Object)map[c] : clone;
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform, SceneRegistry.SceneForNewObjects);
            map[source] = copy;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.selfActive = source.selfActive;
            map[source.transform] = copy.transform;
            CopyFields(source.transform, copy.transform, map);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.isDestroyed)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b)
                {
                    ((Behaviour)cc).isEnabled = b.isEnabled;
                }
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneHierarchy(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        static bool IsStandIn(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            return fieldCache.GetOrAdd(type, t =>
            {
                List<FieldInfo> fields = new List<FieldInfo>();
                for (Type cur = t; cur != null && cur != typeof(object) && cur != typeof(Object) && cur != typeof(Component)
                    && cur != typeof(Behaviour) && cur != typeof(MonoBehaviour) && cur != typeof(ScriptableObject); cur = cur.BaseType)
                {
                    foreach (FieldInfo f in cur.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsInitOnly && !IsStandIn(cur) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        {
                            continue;
                        }
                        if (f.IsPublic || IsStandIn(cur) || f.GetCustomAttribute<SerializeField>() != null)
                        {
                            fields.Add(f);
                        }
                    }
                }
                return fields.ToArray();
            });
        }

        static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.IsSerializable && !type.IsGenericType && !typeof(Delegate).IsAssignableFrom(type)
                && !typeof(Object).IsAssignableFrom(type) && (type.Namespace == null || !type.Namespace.StartsWith("System"));
        }

        /// <summary>
        /// As the engine's serializer does for a new component or asset: serialized fields left null get
        /// an empty string, list, array or serializable object, so scripts never see them null.
        /// </summary>
        internal static void FillSerializedDefaults(object target, int depth = 0)
        {
            // Filling stops once nesting passes six levels below the target. Unity's serializer
            // allows nesting down to a depth of ten.
            if (depth > 6 || IsStandIn(target.GetType()))
            {
                return;
            }
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                object current = f.GetValue(target);
                if (current != null)
                {
                    if (IsSerializableClass(current.GetType()))
                    {
                        FillSerializedDefaults(current, depth + 1);
                    }
                    continue;
                }
                Type t = f.FieldType;
                object value = null;
                if (t == typeof(string))
                {
                    value = string.Empty;
                }
                else if (t.IsArray && t.GetArrayRank() == 1)
                {
                    value = Array.CreateInstance(t.GetElementType(), 0);
                }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    value = Activator.CreateInstance(t);
                }
                else if (IsSerializableClass(t) && !(depth > 0 && t == target.GetType()))
                {
                    try
                    {
                        value = Activator.CreateInstance(t, true);
                    }
                    catch (MissingMethodException)
                    {
                        value = RuntimeHelpers.GetUninitializedObject(t);
                    }
                    FillSerializedDefaults(value, depth + 1);
                }
                if (value != null)
                {
                    f.SetValue(target, value);
                }
            }
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                if (CloneValue(f.GetValue(from), f.FieldType, map, out object value))
                {
                    f.SetValue(to, value);
                }
            }
        }

        static bool CloneValue(object value, Type declared, Dictionary<object, object> map, out object result)
        {
            result = null;
            if (value == null)
            {
                return !typeof(Delegate).IsAssignableFrom(declared);
            }
            Type type = value.GetType();
            if (value is Object o)
            {
                result = map.TryGetValue(o, out object mapped) ? mapped : o;
                return true;
            }
            if (value is string || type.IsPrimitive || type.IsEnum || value is decimal)
            {
                result = value;
                return true;
            }
            if (value is Delegate)
            {
                return false;
            }
            if (type.IsArray)
            {
                Array source = (Array)value;
                Type element = type.GetElementType();
                Array copy = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    if (CloneValue(source.GetValue(i), element, map, out object item))
                    {
                        copy.SetValue(item, i);
                    }
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(type);
                if (!typeof(Delegate).IsAssignableFrom(element))
                {
                    foreach (object item in (IList)value)
                    {
                        if (CloneValue(item, element, map, out object cloned))
                        {
                            copy.Add(cloned);
                        }
                    }
                }
                result = copy;
                return true;
            }
            if (type.IsValueType)
            {
                result = value;
                return true;
            }
            if (!IsSerializableClass(type) && !IsStandIn(type))
            {
                return false;
            }
            // A plain serializable object that is reached twice is cloned once, and the copy is
            // shared, because the map remembers it. Unity's serializer stores such objects inline,
            // so each field that refers to one gets its own copy.
            if (map.TryGetValue(value, out object done))
            {
                result = done;
                return true;
            }
            object instance;
            try
            {
                instance = Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                instance = RuntimeHelpers.GetUninitializedObject(type);
            }
            map[value] = instance;
            CopyFields(value, instance, map);
            result = instance;
            return true;
        }
    }
}
