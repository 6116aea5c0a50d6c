// Stand-in for Unity's engine services: Time, Input, Application, Screen, Debug, GUI, PlayerPrefs (kept in a
// file under persistentDataPath), Resources (read from <dataPath>/Resources), TextAsset and SceneManager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)World.clock.Elapsed.TotalSeconds; } }
    }

    public enum KeyCode { None, Escape, Space, Return }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<int> mouseUps = new HashSet<int>();
        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetMouseButtonUp(int button) { return mouseUps.Contains(button); }
    }

    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static class Application
    {
        public static string dataPath { get; set; } = AppContext.BaseDirectory;
        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "persistent");
        public static void Quit() { Host.QuitRequested = true; }
        /// <summary>
        /// Completes at once without asking the user, and whether access counts as granted comes
        /// from Host.MicrophoneAuthorized.
        /// </summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { return new AsyncOperation { progress = 1, isDone = true }; }
        public static bool HasUserAuthorization(UserAuthorization mode) { return Host.MicrophoneAuthorized; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    public static class Screen { public static int sleepTimeout { get; set; } }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
    }

    public static class GUI
    {
        /// <summary>
        /// Draws nothing and only records the text in Host.GuiBoxes.
        /// </summary>
        public static void Box(Rect position, string text) { Host.GuiBoxes.Add(text); }
    }

    public static class PlayerPrefs
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        static Dictionary<string, string> Read()
        {
            if (!File.Exists(FilePath)) return new Dictionary<string, string>();
            return File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]);
        }
        static void Write(Dictionary<string, string> prefs)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }
        /// <summary>
        /// Writes the file on every call, while Unity keeps changes in memory until they are saved.
        /// </summary>
        public static void SetFloat(string key, float value)
        {
            var prefs = Read();
            prefs[key] = value.ToString(CultureInfo.InvariantCulture);
            Write(prefs);
        }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Read().TryGetValue(key, out var value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }
        public static bool HasKey(string key) { return Read().ContainsKey(key); }
        public static void DeleteAll() { Write(new Dictionary<string, string>()); }
    }

    public class TextAsset : Object { public string text { get; internal set; } }

    public static class Resources
    {
        /// <summary>
        /// The type argument is ignored, so any file with that name gives a TextAsset, unlike
        /// Unity, which returns only an asset of the requested type.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(folder)) return null;
            string file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault();
            return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { progress = 1, isDone = true }; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name { get; internal set; } }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { World.pendingScene = sceneName; World.pendingLoad = null; }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            World.pendingScene = sceneName;
            return World.pendingLoad = new AsyncOperation();
        }
        public static Scene GetActiveScene() { return new Scene { name = World.activeScene }; }
    }
}
