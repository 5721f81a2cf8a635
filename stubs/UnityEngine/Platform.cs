// Stand-in for Unity's platform services: Time, Input (keys the host holds and lets go of), Screen
// (a 6.1-inch phone), Application, Debug (to the console) and PlayerPrefs, kept in a plain text
// file (PlayerPrefs.txt in the working folder, or the path in the environment variable PLAYERPREFS)
// that is written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode
    {
        A = 97,
        Z = 122
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        /// <summary>
        /// True during the frame after the key was pressed.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        /// <summary>
        /// Stand-in only: the host holds (down) or lets go of a key.
        /// </summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (!down)
            {
                held.Remove(key);
            }
            else if (held.Add(key))
            {
                pressed.Add(key);
            }
        }

        internal static void EndFrame()
        {
            pressed.Clear();
        }
    }

    public static class Screen
    {
        public static int width { get { return 2532; } }
        public static int height { get { return 1170; } }
        public static float dpi { get { return 460; } }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>
        /// LinuxPlayer unless the host sets another.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("ERROR: " + message);
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedPath;

        private static Dictionary<string, object> Values
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.txt";

                if (values == null || path != loadedPath)
                {
                    values = new Dictionary<string, object>();
                    loadedPath = path;

                    // One entry a line: the key, i or s, the value; key and text escaped.
                    foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
                    {
                        string[] parts = line.Split(' ');

                        if (parts.Length == 3)
                        {
                            values[Uri.UnescapeDataString(parts[0])] = parts[1] == "i" ? (object)int.Parse(parts[2]) : Uri.UnescapeDataString(parts[2]);
                        }
                    }
                }

                return values;
            }
        }

        private static void Save()
        {
            File.WriteAllLines(loadedPath, values.Select(entry => Uri.EscapeDataString(entry.Key)
                + (entry.Value is int number ? " i " + number : " s " + Uri.EscapeDataString((string)entry.Value))));
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object value) && value is int number ? number : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }
}
