// Stand-in for the Unity engine (UnityEngine): Time, Application, PlayerPrefs, Resources, Debug, Screen,
// Input, Gizmos, GUI and WWW, plainly, for this project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// In Unity this is wall-clock time since startup; here it is only the sum of the unscaled
        /// frame steps the host passes in, so it stands still between frames.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float fixedTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        static float s_FrameTime, s_FrameDelta;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = s_FrameTime = s_FrameDelta = 0;
            fixedDeltaTime = 0.02f; timeScale = 1f; frameCount = 0;
        }

        internal static void BeginFrame(float unscaled)
        {
            frameCount++;
            unscaledDeltaTime = unscaled;
            unscaledTime += unscaled;
            s_FrameDelta = unscaled * timeScale;
            s_FrameTime += s_FrameDelta;
        }

        internal static void BeginFixedStep() { fixedTime += fixedDeltaTime; time = fixedTime; deltaTime = fixedDeltaTime; }

        internal static void EndFixedSteps() { time = s_FrameTime; deltaTime = s_FrameDelta; }
    }

    public static class Application
    {
        internal static string s_LoadedLevelName = "";

        public static string persistentDataPath
        {
            get
            {
                var path = Engine.DataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Environment.CurrentDirectory, "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Unity reads the operating system's language; this stub reads only the LANG
                // environment variable and falls back to English.
                var lang = (Environment.GetEnvironmentVariable("LANG") ?? "").ToLowerInvariant();
                if (lang.StartsWith("ru")) return SystemLanguage.Russian;
                if (lang.StartsWith("uk")) return SystemLanguage.Ukrainian;
                if (lang.StartsWith("be")) return SystemLanguage.Belarusian;
                return SystemLanguage.English;
            }
        }

        /// <summary>
        /// Always true here, even where Unity gives false (in the editor outside play mode).
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string loadedLevelName { get { return s_LoadedLevelName; } }
        public static int loadedLevel { get { return Engine.SceneIndex(s_LoadedLevelName); } }

        public static void LoadLevel(string name) { Engine.RequestScene(name); }
        public static void LoadLevel(int index) { Engine.RequestScene(Engine.SceneName(index)); }

        /// <summary>
        /// Only writes the address to the console; Unity opens it in the system's browser or
        /// handler.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }

        /// <summary>
        /// Unlike Unity, the process keeps running: the prefs are saved and the host is left to see
        /// the flag.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("[Application.Quit]");
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Reload() { s_Values = null; }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return s_Values;
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    var parts = line.Split(new[] { '\t' }, 3);
                    if (parts.Length < 3) continue;
                    var key = Decode(parts[1]);
                    if (parts[0] == "i") s_Values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                    else if (parts[0] == "f") s_Values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
                    else s_Values[key] = Decode(parts[2]);
                }
                return s_Values;
            }
        }

        static string Encode(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }
        static string Decode(string s) { return Encoding.UTF8.GetString(Convert.FromBase64String(s)); }

        public static void Save()
        {
            var lines = Values.Select(p =>
                p.Value is int i ? "i\t" + Encode(p.Key) + "\t" + i.ToString(CultureInfo.InvariantCulture) :
                p.Value is float f ? "f\t" + Encode(p.Key) + "\t" + f.ToString("R", CultureInfo.InvariantCulture) :
                "s\t" + Encode(p.Key) + "\t" + Encode((string)p.Value));
            File.WriteAllLines(FilePath, lines.ToArray());
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        static string Norm(string path) { return path.Trim('/'); }

        static Object As(Object asset, Type type)
        {
            if (asset == null || type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            if (asset is Component c && typeof(Component).IsAssignableFrom(type)) return c.GetComponent(type);
            if (asset is Component c2 && type == typeof(GameObject)) return c2.gameObject;
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type) { return s_Assets.TryGetValue(Norm(path), out var a) ? As(a, type) : null; }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type type)
        {
            var folder = Norm(path);
            return s_Assets.Where(p => folder == "" || p.Key.StartsWith(folder + "/"))
                .Select(p => As(p.Value, type)).Where(a => a != null)
                .OrderBy(a => a.name, StringComparer.Ordinal).ToArray();
        }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        /// <summary>
        /// Unloads nothing and hands back a new operation object, where Unity frees the assets no
        /// longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("[Log] " + message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("[Warning] " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.WriteLine("[Exception] " + exception); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 and writable as plain fields, where Unity's are read-only
        /// properties that follow the real window.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public static class Input
    {
        internal static readonly HashSet<int> s_Buttons = new HashSet<int>();
        public static Vector3 mousePosition;

        public static bool GetMouseButton(int button) { return s_Buttons.Contains(button); }

        /// <summary>Not part of Unity's API: the host presses or releases a mouse button.</summary>
        public static void SetMouseButton(int button, bool down) { if (down) s_Buttons.Add(button); else s_Buttons.Remove(button); }
    }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// These draw nothing, unlike Unity, which draws them in the scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class GUI
    {
        public static Color color;
    }

    /// <summary>An HTTP GET, made when it is created (the player waits for it, so runs stay repeatable).</summary>
    public class WWW
    {
        public string text { get; private set; }
        public bool isDone { get; private set; }

        /// <summary>
        /// The download runs to its end inside the constructor, so isDone is already true on
        /// return; Unity's request runs in the background, and a failure there sets an error, where
        /// here it only leaves text empty.
        /// </summary>
        public WWW(string url)
        {
            try
            {
                using (var client = new WebClient())
                    text = Encoding.UTF8.GetString(client.DownloadData(url));
            }
            catch (Exception) { text = ""; }
            isDone = true;
        }
    }
}
