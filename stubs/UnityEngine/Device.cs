// Stand-in for the Unity engine: input, application, screen and device settings, logging, PlayerPrefs, layers, screenshots, gizmos.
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
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static bool held, wasHeld, down, up;
        static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>(), downKeys = new HashSet<KeyCode>(), upKeys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration { get; set; }
        /// <summary>
        /// Only button 0 is tracked: buttons 1 and 2 always read false here, though Unity reports
        /// them.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        /// <summary>
        /// Mouse0 to Mouse2 are set only through SetKey and are not linked to SetMouse, whereas in
        /// Unity GetKey(KeyCode.Mouse0) follows the left button.
        /// </summary>
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => downKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => upKeys.Contains(key);

        // Host feed: the state seen from the next Step on.
        public static void SetMouse(Vector3 screenPosition, bool held) { mousePosition = screenPosition; Input.held = held; }
        public static void SetKey(KeyCode key, bool held) { if (held) keys.Add(key); else keys.Remove(key); }

        internal static void BeginFrame()
        {
            down = held && !wasHeld;
            up = !held && wasHeld;
            wasHeld = held;
            downKeys = new HashSet<KeyCode>(keys.Except(lastKeys));
            upKeys = new HashSet<KeyCode>(lastKeys.Except(keys));
            lastKeys = new HashSet<KeyCode>(keys);
        }
        internal static void Reset()
        {
            held = wasHeld = down = up = false;
            keys.Clear(); lastKeys.Clear(); downKeys.Clear(); upKeys.Clear();
            mousePosition = acceleration = Vector3.zero;
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static bool isEditor { get; set; }
        public static NetworkReachability internetReachability { get; set; }
        /// <summary>
        /// Stored but not acted on: frames run only when the host steps them, whereas Unity paces
        /// its frames to this rate.
        /// </summary>
        public static int targetFrameRate { get; set; }
        public static string persistentDataPath { get; set; }
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName => Engine.SceneName(loadedLevel);
        public static readonly List<string> openedUrls = new List<string>();
        public static bool quitRequested;

        // The load happens at the end of the frame; an unregistered scene is only reported, as in Unity.
        public static void LoadLevel(int index)
        {
            if (Engine.HasScene(index)) Engine.requestedScene = index;
            else Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
        }
        public static void LoadLevel(string name) => LoadLevel(Engine.SceneIndex(name));
        /// <summary>
        /// Only records the address; Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => openedUrls.Add(url);
        /// <summary>
        /// Only raises quitRequested; Unity closes a built player.
        /// </summary>
        public static void Quit() => quitRequested = true;

        internal static void Reset()
        {
            isEditor = false;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
            persistentDataPath = Path.Combine(Path.GetTempPath(), "GamePersistentData");
            loadedLevel = 0;
            openedUrls.Clear();
            quitRequested = false;
            Screen.width = 1080;
            Screen.height = 1920;
            SystemInfo.deviceUniqueIdentifier = "device-1";
            Handheld.vibrations = 0;
        }
        static Application() => Reset();
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "device-1";
    }

    public static class Handheld
    {
        public static int vibrations;
        /// <summary>
        /// Only counts calls; Unity vibrates the device.
        /// </summary>
        public static void Vibrate() => vibrations++;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string path;

        // Host setting: values load from this file when it is set, and every change is written back to it.
        public static string FilePath
        {
            get => path;
            set
            {
                path = value;
                values.Clear();
                if (path == null || !File.Exists(path)) return;
                foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)))
                {
                    string v = kv.Value.Substring(2);
                    values[kv.Key] = kv.Value[0] == 'i' ? int.Parse(v, CultureInfo.InvariantCulture)
                        : kv.Value[0] == 'f' ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                }
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
        public static void DeleteAll() { values.Clear(); Save(); }

        static void Set(string key, object value) { values[key] = value; Save(); }
        public static void Save()
        {
            if (path == null) return;
            var data = values.ToDictionary(kv => kv.Key, kv => kv.Value is int i ? "i:" + i.ToString(CultureInfo.InvariantCulture)
                : kv.Value is float f ? "f:" + f.ToString("R", CultureInfo.InvariantCulture) : "s:" + kv.Value);
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
        }
        internal static void Reset() { path = null; values.Clear(); }
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Balloons" };
        public int value;
        /// <summary>
        /// Names come from this fixed table, not the project's layer settings; an unknown name
        /// gives -1, as in Unity.
        /// </summary>
        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(names, layerName);
    }

    public static class ScreenCapture
    {
        // A 1x1 transparent PNG: there is no renderer. Relative paths go below Application.persistentDataPath, as on a phone.
        public static void CaptureScreenshot(string filename)
        {
            string file = Path.Combine(Application.persistentDataPath, filename);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// Draws nothing, unlike Unity, which shows the sphere in the Scene view.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
