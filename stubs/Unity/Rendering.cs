// Stand-in for the engine's rendering parts (sprites, textures, materials, renderers, cameras, lights,
// projectors, render settings, screen, handheld movie playback). Nothing is drawn: these hold what is set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }

        public Texture()
        {
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            // Only the size is kept. Unity's constructor also allocates pixel storage, and none
            // exists here.
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }

        public Sprite()
        {
        }

        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        public Shader()
        {
        }

        // The stand-in has no shader assets, so any name gives one shared shader of that name.
        public static Shader Find(string name)
        {
            // Unlike Unity, where Find gives null when no shader of that name is included in the
            // build, no name fails here. Each call with the same name gives back the same object.
            lock (found)
            {
                if (!found.TryGetValue(name, out Shader shader))
                {
                    shader = new Shader();
                    shader.name = name;
                    found[name] = shader;
                }
                return shader;
            }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Shader shader;

        // The renderer that made this material as its own instance (see Renderer.material).
        internal Renderer owner;

        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            if (source == null)
            {
                return;
            }
            name = source.name;
            shader = source.shader;
            foreach (KeyValuePair<string, Color> pair in source.colors)
            {
                colors[pair.Key] = pair.Value;
            }
            foreach (KeyValuePair<string, float> pair in source.floats)
            {
                floats[pair.Key] = pair.Value;
            }
            foreach (KeyValuePair<string, Texture> pair in source.textures)
            {
                textures[pair.Key] = pair.Value;
            }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return colors.TryGetValue(name, out Color value) ? value : Color.white;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float value) ? value : 0f;
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return textures.TryGetValue(name, out Texture value) ? value : null;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;

        public Material[] sharedMaterials = new Material[0];

        // Nothing is drawn, so no camera sees a renderer unless the host says so.
        public bool isVisible { get; set; }

        public Material sharedMaterial
        {
            get { return Shared().Length > 0 ? sharedMaterials[0] : null; }
            set
            {
                Material[] updated = Shared().Length == 0 ? new Material[1] : (Material[])sharedMaterials.Clone();
                updated[0] = value;
                sharedMaterials = updated;
            }
        }

        // As in the engine, reading gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (Shared().Length == 0 || sharedMaterials[0] == null)
                {
                    return null;
                }
                Material own = OwnCopy(sharedMaterials[0]);
                if (!ReferenceEquals(own, sharedMaterials[0]))
                {
                    sharedMaterial = own;
                }
                return own;
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                // A new array each time, so a copy made by Instantiate never shares it with the original.
                Material[] own = new Material[Shared().Length];
                for (int i = 0; i < sharedMaterials.Length; i++)
                {
                    own[i] = sharedMaterials[i] == null ? null : OwnCopy(sharedMaterials[i]);
                }
                sharedMaterials = own;
                return (Material[])own.Clone();
            }
            set { sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        private Material[] Shared()
        {
            if (sharedMaterials == null)
            {
                sharedMaterials = new Material[0];
            }
            return sharedMaterials;
        }

        private Material OwnCopy(Material source)
        {
            if (ReferenceEquals(source.owner, this))
            {
                return source;
            }
            Material copy = new Material(source);
            copy.name = source.name + " (Instance)";
            copy.owner = this;
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public float widthMultiplier = 1f;
    }

    [System.Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
        MotionVectors = 4
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic;
        public int cullingMask = -1;
        public float depth;
        public DepthTextureMode depthTextureMode = DepthTextureMode.None;

        // The enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                GameObject[] tagged = GameObject.FindGameObjectsWithTag("MainCamera");
                if (tagged == null)
                {
                    return null;
                }
                foreach (GameObject go in tagged)
                {
                    if (go == null)
                    {
                        continue;
                    }
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled)
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        // Set only while a camera renders; nothing renders here.
        public static Camera current
        {
            get { return null; }
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class Projector : Behaviour
    {
        public Material material;
        public float orthographicSize = 10f;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        // A fixed screen; the host may change it.
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    // Sorting layers are project settings; any name asked for gets an id, "Default" is 0.
    public static class SortingLayer
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int> { { "Default", 0 } };

        public static int NameToID(string name)
        {
            if (name == null)
            {
                return 0;
            }
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id))
                {
                    // A name not yet known is added with the current count as its id. The first
                    // new name gets 1 and the next gets 2. In Unity, the layers and their ids are
                    // fixed by the project settings, and asking for a name does not add a layer.
                    id = ids.Count;
                    ids[name] = id;
                }
                return id;
            }
        }

        public static string IDToName(int id)
        {
            lock (ids)
            {
                foreach (KeyValuePair<string, int> pair in ids)
                {
                    if (pair.Value == id)
                    {
                        return pair.Key;
                    }
                }
            }
            return "<unknown layer>";
        }
    }

    // Editor-only drawing: nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }
    }

    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3
    }

    public enum FullScreenMovieScalingMode
    {
        None = 0,
        AspectFit = 1,
        AspectFill = 2,
        Fill = 3
    }

    public static class Handheld
    {
        // Nothing is played: the call returns at once, as when the movie was cancelled.
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            return true;
        }
    }
}
