// Stand-in for the Unity engine: the device and player services (Screen, Time, Input, Application, PlayerPrefs, Debug).
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor, OSXEditor, LinuxEditor, Android, IPhonePlayer }

    public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32 }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
        public static float dpi = 420;
    }

    public static class Time
    {
        public static float time, deltaTime;
    }

    public static class Input
    {
        static Vector3 pointer;
        static bool down;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition => pointer;
        /// <summary>
        /// Only button 0 can read as held in this stub, while Unity also reports the right and
        /// middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && down;
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static void SetPointer(Vector2 screenPosition, bool isDown) { pointer = screenPosition; down = isDown; }
        public static void SetKey(KeyCode key, bool isDown) { if (isDown) keys.Add(key); else keys.Remove(key); }
        internal static void Reset() { pointer = Vector3.zero; down = false; keys.Clear(); }
    }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static string persistentDataPath = "save";
        /// <summary>
        /// Only writes a log line in this stub, while Unity opens the address with the system's
        /// handler.
        /// </summary>
        public static void OpenURL(string url) => Engine.Log("OpenURL: " + url);

        public static void Quit()
        {
            Engine.SendApplicationQuit();
            Engine.quitRequested = true;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, int> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, int>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int eq = line.LastIndexOf('=');
                        if (eq > 0 && int.TryParse(line.Substring(eq + 1), out var v)) values[line.Substring(0, eq)] = v;
                    }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;

        public static void Save()
        {
            if (values == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
        }

        internal static void Reset() => values = null;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log(message?.ToString() ?? "Null");
        public static void LogError(object message) => Engine.Log("Error: " + message);
    }
}
