// Stand-in for the engine's particle effects (ParticleSystem) and for the melee weapon trail
// component the scripts use. Nothing is simulated or drawn: these hold what is set.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField]
        private bool shapeEnabled = true;
        [SerializeField]
        private float shapeRadius = 1f;

        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }

        public bool isStopped
        {
            get { return !isPlaying && !isPaused; }
        }

        // How many particles were emitted by Emit since the last Clear.
        public int particleCount { get; private set; }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Affected(withChildren))
            {
                system.isPlaying = true;
                system.isPaused = false;
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem system in Affected(withChildren))
            {
                system.isPlaying = false;
                system.isPaused = false;
            }
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem system in Affected(withChildren))
            {
                if (system.isPlaying)
                {
                    system.isPlaying = false;
                    system.isPaused = true;
                }
            }
        }

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem system in Affected(withChildren))
            {
                system.particleCount = 0;
            }
        }

        /// <summary>
        /// Here particleCount only grows with Emit and drops to zero with Clear. Unity's particles
        /// die after their lifetime, and the count cannot go past the system's maximum particles.
        /// </summary>
        public void Emit(int count)
        {
            if (count > 0)
            {
                particleCount += count;
            }
        }

        /// <summary>
        /// The emit parameters are ignored here. In Unity, the position and rotation they set
        /// override those of the emitted particles.
        /// </summary>
        public void Emit(EmitParams emitParams, int count)
        {
            Emit(count);
        }

        private ParticleSystem[] Affected(bool withChildren)
        {
            if (!withChildren)
            {
                return new ParticleSystem[] { this };
            }
            ParticleSystem[] all = GetComponentsInChildren<ParticleSystem>();
            return all != null && all.Length > 0 ? all : new ParticleSystem[] { this };
        }

        // As in the engine, the module is a handle: setting its values changes the system.
        public struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.shapeEnabled; }
                set { system.shapeEnabled = value; }
            }

            public float radius
            {
                get { return system.shapeRadius; }
                set { system.shapeRadius = value; }
            }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 rotation3D { get; set; }
        }
    }
}

// The weapon trail effect the player's weapons carry: it only records whether it emits.
public class MeleeWeaponTrail : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private bool emit;

    public bool Emit
    {
        get { return emit; }
        set { emit = value; }
    }

    public void Clear()
    {
    }
}
