// Stand-in for the Unity engine: Screen, QualitySettings, Application, PlayerPrefs, Resources, TextAsset, Social,
// and AndroidJavaObject/AndroidJavaClass as a stand-in for the Android device. Pages, leaderboards and toasts are written to the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 960;
        public static int height = 540;
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public static class Application
    {
        public static int targetFrameRate;

        // Ends the host.
        public static void Quit()
        {
            Engine.quit = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Open URL: " + url);
        }
    }

    // The values persist from run to run in PlayerPrefs.json in the working directory, as they persist on a phone.
    public static class PlayerPrefs
    {
        public class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static string path = Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.json");
        static Store store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return store.ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return store.strings.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            store.ints[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            store.strings[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }

        static void Save()
        {
            File.WriteAllText(path, JsonSerializer.Serialize(store));
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    // Reads the Resources folder that the build copies beside the program.
    public static class Resources
    {
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }
    }

    // There is no Game Center or Google Play here: each board keeps its best score in Leaderboards.json in the working directory,
    // from run to run as the service keeps it, and showing them writes them to the log.
    public static class Social
    {
        static string path = Path.Combine(Directory.GetCurrentDirectory(), "Leaderboards.json");

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Dictionary<string, long> scores = Load();

            if (!scores.ContainsKey(board) || scores[board] < score)
                scores[board] = score;
            File.WriteAllText(path, JsonSerializer.Serialize(scores));
            callback(true);
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Leaderboards:");

            foreach (KeyValuePair<string, long> board in Load())
                Debug.Log("  " + board.Key + ": " + board.Value);
        }

        static Dictionary<string, long> Load()
        {
            return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, long>>(File.ReadAllText(path)) : new Dictionary<string, long>();
        }
    }

    // Stand-in for the Android device: objects remember their class and arguments; a toast, when shown, writes its text to the log.
    public class AndroidJavaObject
    {
        protected string className;
        object[] args;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            this.args = args;
        }

        public T GetStatic<T>(string fieldName)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default(T);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return (T)(object)new AndroidJavaObject(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return (T)(object)new AndroidJavaObject(className, args);
        }

        public void Call(string methodName, params object[] args)
        {
            if (className == "android.widget.Toast" && methodName == "show")
                Debug.Log("Toast: " + ((AndroidJavaObject)this.args[1]).args[0]);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
