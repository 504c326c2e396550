// Stand-in for the data and platform side of the Unity engine: PlayerPrefs (kept in a JSON file),
// JsonUtility (handing on to Newtonsoft.Json with Unity's serialization rules), Resources (assets the
// host registers, else blank placeholders), SystemInfo, Input (state set by the host or tests) and
// GUIUtility's clipboard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Key/value store kept in a JSON file. The file is UNITY_STANDIN_PREFS if set, else
    /// playerprefs.json in Application.persistentDataPath. Loaded on first use, written on every
    /// change. A key holds one type: reading it as another type gives the default.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly object sync = new object();
        private static Dictionary<string, object> values;
        private static string filePath;

        /// <summary>
        /// Points the store at another file and loads it (for the host and tests).
        /// </summary>
        public static void UseFile(string path)
        {
            lock (sync)
            {
                filePath = path;
                values = null;
                Load();
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (sync)
            {
                object value;
                if (Values.TryGetValue(key, out value) && value is int)
                {
                    return (int)value;
                }
                return defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (sync)
            {
                object value;
                if (Values.TryGetValue(key, out value) && value is float)
                {
                    return (float)value;
                }
                return defaultValue;
            }
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (sync)
            {
                object value;
                if (Values.TryGetValue(key, out value) && value is string)
                {
                    return (string)value;
                }
                return defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static bool HasKey(string key)
        {
            lock (sync)
            {
                return Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (sync)
            {
                if (Values.Remove(key))
                {
                    Write();
                }
            }
        }

        public static void DeleteAll()
        {
            lock (sync)
            {
                Values.Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (sync)
            {
                Write();
            }
        }

        private static void Set(string key, object value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock (sync)
            {
                Values[key] = value;
                // Every call rewrites the file through a .tmp copy before it returns, whereas
                // Unity keeps PlayerPrefs changes in memory until Save is called or the
                // application quits.
                Write();
            }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    Load();
                }
                return values;
            }
        }

        private static string FilePath
        {
            get
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    string fromEnvironment = Environment.GetEnvironmentVariable("UNITY_STANDIN_PREFS");
                    filePath = !string.IsNullOrEmpty(fromEnvironment)
                        ? fromEnvironment
                        : Path.Combine(Application.persistentDataPath, "playerprefs.json");
                }
                return filePath;
            }
        }

        // File layout: { "key": { "type": "int" | "float" | "string", "value": ... }, ... }
        private static void Load()
        {
            values = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path))
            {
                return;
            }
            JObject root;
            try
            {
                root = JObject.Parse(File.ReadAllText(path));
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
                return;
            }
            foreach (JProperty entry in root.Properties())
            {
                JObject record = entry.Value as JObject;
                if (record == null)
                {
                    continue;
                }
                string type = (string)record["type"];
                JToken value = record["value"];
                if (value == null)
                {
                    continue;
                }
                switch (type)
                {
                    case "int":
                        values[entry.Name] = value.Value<int>();
                        break;
                    case "float":
                        values[entry.Name] = value.Value<float>();
                        break;
                    case "string":
                        values[entry.Name] = value.Value<string>() ?? "";
                        break;
                }
            }
        }

        private static void Write()
        {
            JObject root = new JObject();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                root[pair.Key] = new JObject(new JProperty("type", type), new JProperty("value", JToken.FromObject(pair.Value)));
            }
            string path = FilePath;
            string directory = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            string temporary = path + ".tmp";
            File.WriteAllText(temporary, root.ToString(Formatting.Indented));
            File.Move(temporary, path, true);
        }
    }

    /// <summary>
    /// JSON of serializable objects with Unity's rules: fields only (public, or marked
    /// SerializeField), not static, readonly or NonSerialized; nested Serializable classes and
    /// structs, List and arrays; enums as numbers; engine object references written as
    /// {"instanceID":N} and not read back; dictionaries and other types skipped.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly UnityContractResolver resolver = new UnityContractResolver();

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            Type type = obj.GetType();
            if (!UnityContractResolver.IsObjectLike(type))
            {
                return "{}";
            }
            StringBuilder builder = new StringBuilder();
            using (StringWriter stringWriter = new StringWriter(builder, CultureInfo.InvariantCulture))
            using (JsonTextWriter writer = new JsonTextWriter(stringWriter))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                CreateSerializer().Serialize(writer, obj, type);
            }
            return builder.ToString();
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (type.IsAbstract || type.IsInterface || typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            if (!UnityContractResolver.IsObjectLike(type))
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            object target = UnityContractResolver.CreateInstance(type);
            Populate(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            if (objectToOverwrite is Object && (Object)objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            if (objectToOverwrite.GetType().IsValueType)
            {
                throw new ArgumentException("FromJsonOverwrite needs a class instance, not a struct.");
            }
            Populate(json, objectToOverwrite);
        }

        private static void Populate(string json, object target)
        {
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
                    {
                        throw new ArgumentException("JSON must represent an object type.");
                    }
                    CreateSerializer().Populate(reader, target);
                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.Comment)
                        {
                            throw new ArgumentException("JSON parse error: extra text after the root object.");
                        }
                    }
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        private static JsonSerializer CreateSerializer()
        {
            return JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = resolver,
                Culture = CultureInfo.InvariantCulture,
                DateParseHandling = DateParseHandling.None,
                FloatParseHandling = FloatParseHandling.Double,
                MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
                TypeNameHandling = TypeNameHandling.None,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                PreserveReferencesHandling = PreserveReferencesHandling.None,
                MaxDepth = 64,
            });
        }
    }

    /// <summary>
    /// Newtonsoft contract resolver applying Unity's serialization rules.
    /// </summary>
    internal sealed class UnityContractResolver : DefaultContractResolver
    {
        private static readonly ObjectReferenceConverter objectReferenceConverter = new ObjectReferenceConverter();
        private static readonly ConditionalWeakTable<Type, object> cyclicTypes = new ConditionalWeakTable<Type, object>();

        public UnityContractResolver()
        {
            IgnoreSerializableAttribute = true;
            IgnoreSerializableInterface = true;
            IgnoreIsSpecifiedMembers = true;
            IgnoreShouldSerializeMembers = true;
        }

        /// <summary>
        /// A class or struct written as a JSON object (not a primitive, string, enum or collection).
        /// </summary>
        public static bool IsObjectLike(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsArray || type.IsPointer)
            {
                return false;
            }
            if (typeof(Delegate).IsAssignableFrom(type) || IsList(type))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Makes an object the way the engine does: through its parameterless constructor if it has
        /// one (public or not), else without running a constructor.
        /// </summary>
        public static object CreateInstance(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (constructor != null)
            {
                return constructor.Invoke(null);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            if (IsObjectLike(objectType) && Nullable.GetUnderlyingType(objectType) == null)
            {
                return CreateObjectContract(objectType);
            }
            return base.CreateContract(objectType);
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            contract.Converter = null;
            contract.OverrideCreator = null;
            contract.CreatorParameters.Clear();
            contract.ExtensionDataGetter = null;
            contract.ExtensionDataSetter = null;
            contract.DefaultCreator = () => CreateInstance(objectType);
            contract.DefaultCreatorNonPublic = false;
            return contract;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            List<JsonProperty> properties = new List<JsonProperty>();
            foreach (FieldInfo field in SerializedFields(type))
            {
                properties.Add(CreateProperty(field, memberSerialization));
            }
            return properties;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            FieldInfo field = (FieldInfo)member;
            Type fieldType = field.FieldType;

            property.PropertyName = field.Name;
            property.UnderlyingName = field.Name;
            property.Ignored = false;
            property.Readable = true;
            property.Writable = true;
            property.ShouldSerialize = null;
            property.GetIsSpecified = null;
            property.SetIsSpecified = null;
            property.DefaultValueHandling = DefaultValueHandling.Include;
            property.TypeNameHandling = TypeNameHandling.None;
            property.ObjectCreationHandling = ObjectCreationHandling.Replace;
            property.IsReference = false;

            if (IsEngineObject(fieldType) || IsEngineObject(ElementType(fieldType)))
            {
                // Engine objects are written by reference and never read back.
                property.Converter = objectReferenceConverter;
                property.ItemConverter = null;
                property.ValueProvider = new UnityValueProvider(property.ValueProvider, fieldType);
                property.NullValueHandling = NullValueHandling.Include;
                property.ShouldDeserialize = _ => false;
            }
            else
            {
                property.Converter = null;
                property.ItemConverter = null;
                property.NullValueHandling = NullValueHandling.Ignore;
                property.ShouldDeserialize = null;
                property.ValueProvider = new UnityValueProvider(property.ValueProvider, fieldType);
            }
            return property;
        }

        /// <summary>
        /// The fields the engine saves, base classes first; fields declared by the engine's own
        /// object classes are left out.
        /// </summary>
        private static List<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type current = type; current != null && current != typeof(object) && current != typeof(ValueType); current = current.BaseType)
            {
                chain.Insert(0, current);
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            HashSet<string> names = new HashSet<string>();
            foreach (Type current in chain)
            {
                if (current.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(current))
                {
                    continue;
                }
                foreach (FieldInfo field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerializedField(field) && names.Add(field.Name))
                    {
                        fields.Add(field);
                    }
                }
            }
            return fields;
        }

        private static bool IsSerializedField(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
            {
                return false;
            }
            return IsSerializableType(field.FieldType, true);
        }

        public static bool IsSerializableType(Type type, bool allowCollection)
        {
            if (type == null || type.IsPointer || type.IsByRef || type.IsGenericParameter)
            {
                return false;
            }
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            if (type == typeof(string) || type.IsEnum)
            {
                return true;
            }
            if (type.IsPrimitive)
            {
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            }
            if (IsEngineObject(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return allowCollection && type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), false);
            }
            if (IsList(type))
            {
                return allowCollection && IsSerializableType(type.GetGenericArguments()[0], false);
            }
            if (type.IsAbstract || type.IsInterface)
            {
                return false;
            }
            if (type.Assembly == typeof(Object).Assembly && type.IsValueType)
            {
                return true;
            }
            if (type.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            Type definition = type.IsGenericType ? type.GetGenericTypeDefinition() : type;
            return definition.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static bool IsEngineObject(Type type)
        {
            return type != null && typeof(Object).IsAssignableFrom(type);
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            if (IsList(type))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        /// <summary>
        /// True when a serializable class can hold itself through its fields; a null field of such
        /// a type is not written as a fresh object (that would never end).
        /// </summary>
        private static bool IsCyclic(Type type)
        {
            object cached;
            if (cyclicTypes.TryGetValue(type, out cached))
            {
                return (bool)cached;
            }
            bool result = Reaches(type, type, new HashSet<Type>());
            cyclicTypes.AddOrUpdate(type, result);
            return result;
        }

        private static bool Reaches(Type from, Type target, HashSet<Type> seen)
        {
            if (!seen.Add(from))
            {
                return false;
            }
            foreach (FieldInfo field in SerializedFields(from))
            {
                Type fieldType = ElementType(field.FieldType) ?? field.FieldType;
                if (fieldType == typeof(string) || fieldType.IsPrimitive || fieldType.IsEnum || IsEngineObject(fieldType))
                {
                    continue;
                }
                if (fieldType == target || Reaches(fieldType, target, seen))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes what the engine writes for empty fields: "" for a null string, an empty list or
        /// array for a null one, a fresh object for a null serializable class.
        /// </summary>
        private sealed class UnityValueProvider : IValueProvider
        {
            // Stands for a null engine object reference, written as {"instanceID":0}.
            private static readonly object NoObject = new object();

            private readonly IValueProvider inner;
            private readonly Type fieldType;

            public UnityValueProvider(IValueProvider inner, Type fieldType)
            {
                this.inner = inner;
                this.fieldType = fieldType;
            }

            public object GetValue(object target)
            {
                object value = inner.GetValue(target);
                if (value != null)
                {
                    return value;
                }
                if (fieldType == typeof(string))
                {
                    return "";
                }
                if (IsEngineObject(fieldType))
                {
                    return NoObject;
                }
                if (fieldType.IsArray)
                {
                    return Array.CreateInstance(fieldType.GetElementType(), 0);
                }
                if (IsList(fieldType))
                {
                    return Activator.CreateInstance(fieldType);
                }
                if (fieldType.IsClass && !IsEngineObject(fieldType) && !IsCyclic(fieldType))
                {
                    return CreateInstance(fieldType);
                }
                return null;
            }

            public void SetValue(object target, object value)
            {
                inner.SetValue(target, value);
            }
        }

        /// <summary>
        /// Writes an engine object reference as {"instanceID":N} (0 for none) and skips it on reading.
        /// </summary>
        private sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return IsEngineObject(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                IEnumerable collection = value as IEnumerable;
                if (collection != null && !(value is Object))
                {
                    writer.WriteStartArray();
                    foreach (object item in collection)
                    {
                        WriteReference(writer, item as Object);
                    }
                    writer.WriteEndArray();
                }
                else
                {
                    WriteReference(writer, value as Object);
                }
            }

            private static void WriteReference(JsonWriter writer, Object obj)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(obj == null ? 0 : obj.GetInstanceID());
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                reader.Skip();
                return existingValue;
            }
        }
    }

    /// <summary>
    /// Assets by path. The host and tests register what a path holds; an unregistered path gives a
    /// blank engine asset (sprite, texture, clip, material ...) named after the path's last part,
    /// or null with a warning for prefabs and the game's own asset types.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Makes Load return asset for path (null removes the entry).
        /// </summary>
        public static void Register(string path, Object asset)
        {
            string key = Normalize(path);
            if (asset == null)
            {
                assets.Remove(key);
            }
            else
            {
                assets[key] = asset;
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = Normalize(path);
            Type type = systemTypeInstance ?? typeof(Object);
            Object asset;
            if (assets.TryGetValue(key, out asset) && asset != null)
            {
                if (type.IsInstanceOfType(asset))
                {
                    return asset;
                }
                GameObject prefab = asset as GameObject;
                if (prefab != null && typeof(Component).IsAssignableFrom(type))
                {
                    return prefab.GetComponent(type);
                }
            }
            if (placeholders.TryGetValue(key + "|" + type.FullName, out asset) && asset != null)
            {
                return asset;
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)
                || type.Assembly != typeof(Object).Assembly || type.IsAbstract)
            {
                Debug.LogWarning("Resources.Load: nothing registered at \"" + path + "\" for " + type.Name);
                return null;
            }
            // An unregistered path gives a new blank asset here, cached per path and type. Unity's
            // Resources.Load instead returns null when nothing is stored at the path.
            asset = CreatePlaceholder(type);
            if (asset == null)
            {
                Debug.LogWarning("Resources.Load: nothing registered at \"" + path + "\" for " + type.Name);
                return null;
            }
            int slash = key.LastIndexOf('/');
            asset.name = slash >= 0 ? key.Substring(slash + 1) : key;
            placeholders[key + "|" + type.FullName] = asset;
            return asset;
        }

        private static Object CreatePlaceholder(Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return ScriptableObject.CreateInstance(type);
            }
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null ? (Object)constructor.Invoke(null) : null;
        }

        private static string Normalize(string path)
        {
            return (path ?? "").Replace('\\', '/').Trim().Trim('/');
        }
    }

    /// <summary>
    /// Device facts. The identifier is a hash of this machine's id, the same on every run.
    /// </summary>
    public static class SystemInfo
    {
        private static string uniqueIdentifier;

        /// <summary>
        /// Only this member exists in this stub. Unity's SystemInfo also reports the device model,
        /// operating system, processor, memory and graphics details.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (uniqueIdentifier == null)
                {
                    string source = null;
                    try
                    {
                        if (File.Exists("/etc/machine-id"))
                        {
                            source = File.ReadAllText("/etc/machine-id").Trim();
                        }
                    }
                    catch (IOException)
                    {
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                    if (string.IsNullOrEmpty(source))
                    {
                        source = Environment.MachineName;
                    }
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes("device:" + source));
                    uniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return uniqueIdentifier;
            }
        }
    }

    /// <summary>
    /// One finger on the screen.
    /// </summary>
    public struct Touch
    {
        /// <summary>
        /// Only these two settable members exist in this stub. Unity's Touch also carries fingerId,
        /// phase, tapCount, deltaTime and more.
        /// </summary>
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public enum KeyCode
    {
        /// <summary>
        /// This stub defines only these two keys, with Escape at 27 as in Unity. Unity's KeyCode
        /// lists every keyboard, mouse and joystick button.
        /// </summary>
        None = 0,
        Escape = 27,
    }

    /// <summary>
    /// Input state. Nothing reads a device: no finger is on the screen; the host and tests set held keys.
    /// </summary>
    public static class Input
    {
        private static Touch[] currentTouches = new Touch[0];
        private static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();

        public static int touchCount
        {
            // This is always 0 here, because no shown code ever fills currentTouches, whereas
            // Unity counts the fingers on a touch screen.
            get { return currentTouches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= currentTouches.Length)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return currentTouches[index];
        }

        /// <summary>
        /// Only GetKey and the extra SetKey exist in this stub. Unity reads the real keyboard and
        /// also offers GetKeyDown, GetKeyUp, axes and mouse input.
        /// </summary>
        public static bool GetKey(KeyCode key)
        {
            return heldKeys.Contains(key);
        }

        /// <summary>
        /// Holds or releases a key.
        /// </summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                heldKeys.Add(key);
            }
            else
            {
                heldKeys.Remove(key);
            }
        }
    }

    /// <summary>
    /// The clipboard, held in memory.
    /// </summary>
    public class GUIUtility
    {
        /// <summary>
        /// This stub reads and writes only an in-memory string that starts empty, whereas Unity's
        /// systemCopyBuffer reads and writes the operating system clipboard.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
}
