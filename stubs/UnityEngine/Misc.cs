// Stands in for Unity's small services: Time, Debug, Application, Screen, PlayerPrefs, JsonUtility, Resources, SceneManager, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    // Frame time is fixed, so waits count frames.
    public static class Time
    {
        /// <summary>
        /// Internal here, while Unity's Time.frameCount is public.
        /// </summary>
        internal static int frameCount;
        /// <summary>
        /// Unity reports the measured length of the last frame; here every frame lasts one
        /// thirtieth of a second.
        /// </summary>
        public static float deltaTime { get { return 1f / 30f; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// The context is ignored, and the message goes to standard output like Log; Unity marks it
        /// as an error tied to that object.
        /// </summary>
        public static void LogError(object message, Object context)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        internal static string persistentPath = "appdata";
        internal static string streamingPath = "StreamingAssets";

        public static string persistentDataPath { get { return persistentPath; } }
        public static string streamingAssetsPath { get { return streamingPath; } }
        /// <summary>
        /// Unity returns the project's version setting; here it is always 1.0.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; }

        public static void OpenURL(string url)
        {
            // Unity hands the URL to the system to open; this stub only prints it.
            Console.WriteLine("[url] " + url);
        }
    }

    // A fixed portrait phone screen.
    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    // Nothing is loaded, so there is nothing to unload.
    public class AsyncOperation : YieldInstruction { }

    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    // Kept in a JSON file (PlayerHost.PlayerPrefsPath, default persistentDataPath/playerprefs.json).
    public static class PlayerPrefs
    {
        internal static string path;
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                string p = path ?? Path.Combine(Application.persistentDataPath, "playerprefs.json");
                values = File.Exists(p) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(p)) : new Dictionary<string, object>();
                return values;
            }
        }

        internal static void Reload()
        {
            values = null;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void SetInt(string key, int value) { Values[key] = (long)value; }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is long ? (int)(long)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void Save()
        {
            string p = path ?? Path.Combine(Application.persistentDataPath, "playerprefs.json");
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(p)));
            File.WriteAllText(p, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    // Unity's JsonUtility maps public and [SerializeField] fields by name; properties are ignored.
    public static class JsonUtility
    {
        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                foreach (FieldInfo f in Object.SerializedFields(objectType)) list.Add(f);
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };

        public static T FromJson<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json, settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped; Unity shows it above the field in the Inspector.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    // Like Unity, the load happens at the end of the frame; PlayerHost.LoadScene does the building.
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            PlayerHost.pendingScene = sceneBuildIndex;
        }
    }
}
