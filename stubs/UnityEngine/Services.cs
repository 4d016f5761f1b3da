// Stand-in for the game engine's services: time, input, screen, application, logging, saved
// preferences, resources, JSON, immediate-mode GUI and the social (leaderboard) service. See README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // The host's step is used whole, whereas Unity caps deltaTime at
            // Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            time += deltaTime;
            // This is the sum of the steps the host gives, not wall-clock time as in Unity.
            realtimeSinceStartup += dt;
        }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        /// <summary>The host presses a key; it reads as down during the next frame.</summary>
        public static void Press(KeyCode key) { pressed.Add(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        /// <summary>The app version, from the player settings that the host gives.</summary>
        public static string version = "1.0";

        /// <summary>The data folder: the GAME_DATA_DIR environment variable, else a folder under the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "arcade-brawler");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// This only logs the address, whereas Unity opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public static class SystemInfo
    {
        /// <summary>Made once and kept in the data folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public static class Debug
    {
        /// <summary>
        /// This stays true unless the host sets it, whereas in Unity it is read-only and reports
        /// whether the player is a development build.
        /// </summary>
        public static bool isDebugBuild = true;
        public static void Log(object message) { EngineLoop.LogHandler(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Log("Warning: " + message); }
        public static void LogError(object message) { Log("Error: " + message); }
    }

    /// <summary>Kept in prefs.json in the data folder, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string File_ { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(File_) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(File_)) : new Dictionary<string, object>();
                return values;
            }
        }

        static void Put(string key, object value)
        {
            Values[key] = value;
            // The file is rewritten on every set, whereas Unity writes preferences at
            // PlayerPrefs.Save or when the application quits.
            File.WriteAllText(File_, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defaultValue; }
        public static void SetInt(string key, int value) { Put(key, value); }
        public static float GetFloat(string key, float defaultValue = 0) { return Values.TryGetValue(key, out var v) ? Convert.ToSingle(v) : defaultValue; }
        public static void SetFloat(string key, float value) { Put(key, value); }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? Convert.ToString(v) : defaultValue; }
        public static void SetString(string key, string value) { Put(key, value); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>The host registers an asset (a prefab, sprite or material) that data names.</summary>
        public static void RegisterAsset(Object asset) { assets[asset.name] = asset; }

        internal static Object FindAsset(string name, Type type)
        {
            if (assets.TryGetValue(name, out var asset) && type.IsInstanceOfType(asset)) return asset;
            // An unknown sprite or material name gives a new blank one, registered for later
            // lookups, whereas Unity's Resources.Load gives null for a missing path.
            if (type == typeof(Sprite) || type == typeof(Material)) // blank art
            {
                var art = (Object)Activator.CreateInstance(type);
                art.name = name;
                RegisterAsset(art);
                return art;
            }
            Debug.LogWarning("No asset named '" + name + "' of type " + type.Name);
            return null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>Reads Resources/PATH.json beside the game into a ScriptableObject; the same object
        /// is returned for the same path. Other types are the assets the host registered by name.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + systemTypeInstance.FullName;
            if (loaded.TryGetValue(key, out var cached)) return cached;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file) || !typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance)) return FindAsset(path, systemTypeInstance);
            var so = ScriptableObject.CreateInstance(systemTypeInstance);
            so.name = Path.GetFileName(path);
            loaded[key] = so;
            JsonConvert.PopulateObject(File.ReadAllText(file), so, Serialization.Json);
            return so;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, Serialization.Json); }
        public static T FromJson<T>(string json)
        {
            var obj = Activator.CreateInstance<T>();
            JsonConvert.PopulateObject(json, obj, Serialization.Json);
            Serialization.ApplyDefaults(obj);
            return obj;
        }
    }

    /// <summary>Immediate-mode GUI: buttons are pressed by their label, as the host asks.</summary>
    public static class GUILayout
    {
        static readonly List<string> pressed = new List<string>(), pressing = new List<string>();
        /// <summary>What the last GUI pass drew: "[label]" for a button, the text for a label.</summary>
        public static readonly List<string> Drawn = new List<string>();

        public static void Press(string label) { pressed.Add(label.Trim()); }

        internal static void BeginFrame()
        {
            pressing.Clear();
            pressing.AddRange(pressed);
            pressed.Clear();
            Drawn.Clear();
        }

        public static bool Button(string text)
        {
            Drawn.Add("[" + text.Trim() + "]");
            return pressing.Remove(text.Trim());
        }

        public static void Label(string text) { Drawn.Add(text.Trim()); }
    }

    /// <summary>Stands in for the platform's games service: scores and achievement progress are kept and logged.</summary>
    public static class Social
    {
        public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
        public static readonly Dictionary<string, double> Progress = new Dictionary<string, double>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Scores[board] = score;
            Debug.Log("Social: score " + score + " reported to " + board);
            callback?.Invoke(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Progress[achievementID] = progress;
            Debug.Log("Social: achievement " + achievementID + " at " + progress);
            callback?.Invoke(true);
        }
    }
}
