// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): Input, Time,
// Application, Screen, scene loading, PlayerPrefs, Resources and Debug.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Escape = 27, C = 99, W = 119, X = 120, Z = 122,
    }

    public enum TouchPhase { Began, Stationary, Ended }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Fed by the host: keys come from Engine.PressKey; there is no mouse or touch.</summary>
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
    }

    /// <summary>Simulated time: a frame is 1/30 s.</summary>
    public static class Time
    {
        internal const float Frame = 1f / 30f;
        public static float deltaTime => Frame;
        public static float fixedDeltaTime => Frame;
        public static float smoothDeltaTime => Frame;
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>The folder named by GAME_DATA (default data/device under the working directory), created when needed.</summary>
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA");
                dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? Path.Combine("data", "device") : dir);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static NetworkReachability internetReachability =>
            Engine.Reachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        /// <summary>
        /// A fixed identifier, whereas Unity answers the one set in the player settings.
        /// </summary>
        public static string bundleIdentifier => "com.example.baloot";
        /// <summary>
        /// The value is only stored and nothing paces frames by it, whereas Unity caps the frame
        /// rate with it.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Only prints the URL, whereas Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static AsyncOperation LoadLevelAsync(string name) => SceneManagement.SceneManager.LoadSceneAsync(name);
    }

    public static class Screen
    {
        /// <summary>
        /// The value is only stored and has no effect, whereas Unity uses it to keep the screen
        /// awake or let it sleep.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    /// <summary>A scene load: it happens at a frame boundary; progress holds at 0.9 while activation is not allowed.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal readonly string scene;
        internal AsyncOperation(string scene) { this.scene = scene; }
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    /// <summary>Kept in a JSON file (PlayerPrefs.json) in Application.persistentDataPath, read on first use
    /// (again when GAME_DATA names another folder) and written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string file;

        static Dictionary<string, object> Prefs
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (prefs != null && path == file) return prefs;
                file = path;
                prefs = new Dictionary<string, object>();
                if (File.Exists(path))
                    foreach (var p in JsonDocument.Parse(File.ReadAllText(path)).RootElement.EnumerateObject())
                        prefs[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                            : p.Value.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && p.Value.TryGetInt32(out var i) ? i
                            : (object)p.Value.GetSingle();
                return prefs;
            }
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static float GetFloat(string key, float defaultValue = 0) =>
            Prefs.TryGetValue(key, out var v) && v is not string ? Convert.ToSingle(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }

        /// <summary>
        /// Writes the file on every change, whereas Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Prefs[key] = value; Save(); }

        public static void Save()
        {
            var values = Prefs;
            using var stream = File.Create(file);
            using var json = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true });
            json.WriteStartObject();
            foreach (var p in values)
            {
                json.WritePropertyName(p.Key);
                if (p.Value is string s) json.WriteStringValue(s);
                else if (p.Value is int i) json.WriteNumberValue(i);
                else
                {
                    var f = (float)p.Value;
                    var text = float.IsFinite(f) ? f.ToString("R", CultureInfo.InvariantCulture) : "0";
                    json.WriteRawValue(text.IndexOfAny(new[] { '.', 'E' }) < 0 ? text + ".0" : text);
                }
            }
            json.WriteEndObject();
        }
    }

    /// <summary>Answers what the host registered (Engine.RegisterResource), else a TextAsset read from a file
    /// under the output's Resources/ folder (any extension), else null.</summary>
    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));

        /// <summary>A typed load of a component type answers that component of a registered GameObject.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (Engine.resources.TryGetValue(path, out var asset) && asset != null)
            {
                if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
                return asset is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance) ? g.GetComponent(systemTypeInstance) : null;
            }
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            var name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            var found = Directory.GetFiles(dir).OrderBy(f => f)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name);
            return found == null ? null : new TextAsset(File.ReadAllText(found)) { name = name };
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    }

    /// <summary>Writes to standard error, as Unity's console.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(Text(message)); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + Text(message)); }
        static string Text(object message) => message == null ? "Null" : message.ToString();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The load happens at the next frame boundary (Engine.Step), once allowSceneActivation is true.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation(sceneName);
            Engine.loads.Add(op);
            return op;
        }
    }
}
