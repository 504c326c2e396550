// Stand-in for Unity's UnityEngine.Events: UnityEvent and its generic forms with runtime listeners,
// and the UnityAction delegates. Listeners are called in the order they were added; a listener
// removed is not called again (a removal made while the event is being raised takes effect from
// the next Invoke, as in the engine). Runtime listeners are not copied when an object is cloned.
// Persistent listeners, what the editor saves with a scene or prefab (added through
// UnityEditor.Events.UnityEventTools), hold their target and method name: they are called before the
// runtime ones while their target lives, and a clone's point at the clone's own parts.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private List<Delegate> listeners;

        [Serializable]
        private class PersistentCall
        {
            public Object target;
            public string methodName;
        }

        private List<PersistentCall> persistentCalls;

        private List<Delegate> Listeners
        {
            get
            {
                if (listeners == null)
                {
                    listeners = new List<Delegate>();
                }
                return listeners;
            }
        }

        protected void AddDelegate(Delegate call)
        {
            if (call == null)
            {
                return;
            }
            Listeners.Add(call);
        }

        protected void RemoveDelegate(Delegate call)
        {
            if (call == null || listeners == null)
            {
                return;
            }
            listeners.RemoveAll(d => d.Equals(call));
        }

        internal void AddPersistentCall(UnityAction call)
        {
            if (!(call.Target is Object target))
            {
                throw new ArgumentException("Could not register callback " + call.Method.Name + ": its target is not a UnityEngine.Object");
            }
            if (persistentCalls == null)
            {
                persistentCalls = new List<PersistentCall>();
            }
            persistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name });
        }

        // A snapshot, so that listeners added or removed during a call take effect next time.
        protected Delegate[] PrepareInvoke()
        {
            List<Delegate> calls = new List<Delegate>();
            if (persistentCalls != null)
            {
                foreach (PersistentCall call in persistentCalls)
                {
                    if (call.target != null)
                    {
                        calls.Add(Delegate.CreateDelegate(typeof(UnityAction), call.target, call.methodName));
                    }
                }
            }
            if (listeners != null)
            {
                calls.AddRange(listeners);
            }
            return calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveDelegate(call);
        }

        public void Invoke()
        {
            foreach (Delegate d in PrepareInvoke())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in PrepareInvoke())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in PrepareInvoke())
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0, T1, T2> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate d in PrepareInvoke())
            {
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0, T1, T2, T3> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (Delegate d in PrepareInvoke())
            {
                ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3);
            }
        }
    }
}

namespace UnityEditor.Events
{
    // The editor's tool that adds a listener saved with the scene or prefab; the host's part uses it as
    // the editor would.
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEngine.Events.UnityEvent unityEvent, UnityEngine.Events.UnityAction call)
        {
            unityEvent.AddPersistentCall(call);
        }
    }
}
