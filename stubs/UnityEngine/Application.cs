// Stand-in for Unity's application, console, preferences and device calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor,
        WindowsPlayer,
        Android,
        IPhonePlayer
    }

    public enum FullScreenMovieControlMode
    {
        Full,
        Minimal,
        CancelOnInput,
        Hidden
    }

    public static class Application
    {
        // The stand-in plays the editor.
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.WindowsEditor; }
        }

        // UNITY_PERSISTENT_DATA_PATH, else the user's local data folder's "launcher"; made when missing.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "launcher");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            // Only prints, where Unity opens the address.
            Console.WriteLine("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            // Stops Engine.Run even though platform reports the editor, where Unity ignores Quit.
            Engine.quit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class Mathf
    {
        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }
    }

    // A device: says which movie it would play.
    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            Console.WriteLine("Handheld.PlayFullScreenMovie: " + path);
            return true;
        }
    }

    // Kept as JSON in PlayerPrefs.json in persistentDataPath, so that they last from one run to the next.
    public static class PlayerPrefs
    {
        static string file
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, string> Read()
        {
            return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Read().TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = Read();
            prefs[key] = value;
            File.WriteAllText(file, JsonSerializer.Serialize(prefs));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return int.TryParse(GetString(key, null), out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }
    }
}
