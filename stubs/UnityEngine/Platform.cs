// Stand-in for the Unity engine: time, screen, input, log, application and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Time.deltaTime in this stub is always 1/60 of a second, whereas Unity measures the real time
    /// between frames.
    /// </summary>
    public static class Time
    {
        internal const float s_DeltaTime = 1f / 60f;
        internal static float s_Time;

        public static float deltaTime { get { return s_DeltaTime; } }

        public static float time { get { return s_Time; } }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size in this stub is always 1080 by 1920, whereas Unity reports the real size
        /// of the window or device.
        /// </summary>
        public static int width { get { return 1080; } }

        public static int height { get { return 1920; } }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        Return = 13,
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message)
        {
            EngineHost.Errors.Add(message?.ToString());
            Console.WriteLine("Error: " + message);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
    }

    public static class Application
    {
        internal static bool s_Quit;

        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.WindowsPlayer;

        public static string dataPath { get; internal set; } = "Assets";

        public static string persistentDataPath { get; internal set; } = ".";

        /// <summary>
        /// In this stub Quit only sets a flag and the process keeps running, whereas Unity closes a
        /// built player.
        /// </summary>
        public static void Quit() { s_Quit = true; }
    }

    /// <summary>Int, float and string values kept in a text file in persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, string> s_Values;
        static string s_LoadedFrom;

        static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, FileName);
                if (s_Values == null || s_LoadedFrom != path)
                {
                    s_Values = new Dictionary<string, string>();
                    s_LoadedFrom = path;
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) s_Values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                    }
                }
                return s_Values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in s_Values) sb.Append(kv.Key).Append('\t').Append(kv.Value).Append('\n');
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(s_LoadedFrom, sb.ToString(), new UTF8Encoding(false));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }

        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }

        public static int GetInt(string key)
        {
            int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v);
            return v;
        }

        public static float GetFloat(string key)
        {
            float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float v);
            return v;
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out string v) ? v : string.Empty;
        }
    }
}
