// Stand-in for the engine's animation parts (Animator, its state info and state machine behaviours,
// animation curves). Nothing is animated: the Animator holds the parameters and state it is given.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Unity knows only the parameters defined in the controller and warns on any other name;
        /// here any id is stored on set, and an unknown one silently reads as false or zero.
        /// </summary>
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> integers = new Dictionary<int, int>();
        private readonly Dictionary<int, int> currentStates = new Dictionary<int, int>();

        public float speed = 1f;

        // Any deterministic hash serves: the scripts only compare hashes made by this method.
        public static int StringToHash(string name)
        {
            if (name == null)
            {
                return 0;
            }
            unchecked
            {
                // This gives different numbers from Unity's own hash, so a hash value taken from
                // the real engine will not match here.
                uint hash = 2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            bools[id] = value;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            return bools.TryGetValue(id, out bool value) && value;
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            // Unity clears a trigger once a transition uses it; here it stays set until
            // ResetTrigger is called.
            bools[id] = true;
        }

        public void ResetTrigger(string name)
        {
            ResetTrigger(StringToHash(name));
        }

        public void ResetTrigger(int id)
        {
            bools[id] = false;
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value)
        {
            floats[id] = value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            return floats.TryGetValue(id, out float value) ? value : 0f;
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public void SetInteger(int id, int value)
        {
            integers[id] = value;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            return integers.TryGetValue(id, out int value) ? value : 0;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            // In Unity, layer -1 picks the first layer that holds a state of that name; here it
            // always means layer 0.
            currentStates[layer < 0 ? 0 : layer] = stateNameHash;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f)
        {
            // There is no blend: the state switches at once.
            Play(stateName, layer, normalizedTimeOffset);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f)
        {
            Play(stateHashName, layer, normalizedTimeOffset);
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    // Keys are kept sorted by time; Evaluate interpolates linearly and holds the end values outside them.
    public class AnimationCurve
    {
        [SerializeField]
        private Keyframe[] m_Keys;

        public AnimationCurve()
        {
            m_Keys = new Keyframe[0];
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set
            {
                m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                System.Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length
        {
            get { return m_Keys.Length; }
        }

        public Keyframe this[int index]
        {
            get { return m_Keys[index]; }
        }

        public int AddKey(float time, float value)
        {
            return AddKey(new Keyframe(time, value));
        }

        public int AddKey(Keyframe key)
        {
            List<Keyframe> list = new List<Keyframe>(m_Keys);
            int index = 0;
            while (index < list.Count && list[index].time < key.time)
            {
                index++;
            }
            if (index < list.Count && list[index].time == key.time)
            {
                return -1;
            }
            list.Insert(index, key);
            m_Keys = list.ToArray();
            return index;
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0)
            {
                return 0f;
            }
            if (time <= m_Keys[0].time)
            {
                return m_Keys[0].value;
            }
            int last = m_Keys.Length - 1;
            if (time >= m_Keys[last].time)
            {
                return m_Keys[last].value;
            }
            for (int i = 0; i < last; i++)
            {
                Keyframe a = m_Keys[i];
                Keyframe b = m_Keys[i + 1];
                if (time <= b.time)
                {
                    float span = b.time - a.time;
                    if (span <= 0f)
                    {
                        return b.value;
                    }
                    // The keys' tangents are ignored here, whereas Unity interpolates with them.
                    return a.value + (b.value - a.value) * ((time - a.time) / span);
                }
            }
            return m_Keys[last].value;
        }
    }
}
