// Stand-in for the Unity engine's platform services: Time, Input and Screen (set by the host),
// Application, PlayerPrefs (a file under persistentDataPath), Debug, Social and Analytics (recorded).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static bool mouseHeld, mouseUp;
        static Touch[] current = new Touch[0];

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// Only the left button is modelled, so any other button number gives false, where Unity
        /// also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches => (Touch[])current.Clone();
        public static int touchCount => current.Length;
        public static Touch GetTouch(int index) => current[index];

        /// <summary>Host: the key goes down this frame.</summary>
        public static void Press(KeyCode key) => down.Add(key);
        /// <summary>Host: the left mouse button held (or released) at a position.</summary>
        public static void SetMouse(bool held, Vector3 position)
        {
            mouseUp |= mouseHeld && !held;
            mouseHeld = held;
            mousePosition = position;
        }
        /// <summary>Host: the touches of this frame.</summary>
        public static void SetTouches(params Touch[] touches) => current = touches;
        internal static void EndFrame() { down.Clear(); mouseUp = false; current = new Touch[0]; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static Resolution currentResolution { get; private set; }
        public static int width => currentResolution.width;
        public static int height => currentResolution.height;
        public static ScreenOrientation orientation { get; set; }
        /// <summary>
        /// The fullscreen flag and refresh rate are ignored. Screen.width and height here only read
        /// currentResolution, whereas in Unity currentResolution is the display's mode and width
        /// and height are those of the game window.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 60) =>
            currentResolution = new Resolution { width = width, height = height };
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = ".";
        /// <summary>
        /// Always false in this stub, where Unity gives true when running inside the editor.
        /// </summary>
        public static bool isEditor => false;
        /// <summary>Every address opened, in order, for the host and tests to read.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();
        public static void OpenURL(string url) => OpenedURLs.Add(url);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                    {
                        string key = Uri.UnescapeDataString(line[1]), v = Uri.UnescapeDataString(line[2]);
                        values[key] = line[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
                            : line[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                return values;
            }
        }
        internal static void Unload() => values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" +
                Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Social
    {
        static ISocialPlatform active;
        /// <summary>Until a platform is activated, a local one on which nobody is signed in.</summary>
        public static ISocialPlatform Active { get => active ?? (active = new Local()); set => active = value; }
        public static ILocalUser localUser => Active.localUser;
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();

        class Local : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser => this;
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) => callback(false);
            public void ShowAchievementsUI() { }
            public void ShowLeaderboardUI() { }
        }
    }

    public static class GUI
    {
        /// <summary>The labels drawn in the last OnGUI, for the host and tests to read.</summary>
        public static readonly List<string> Labels = new List<string>();
        /// <summary>
        /// Nothing is drawn and the rectangle is ignored, so only the text is recorded, unlike
        /// Unity's GUI.Label, which draws it.
        /// </summary>
        public static void Label(Rect position, string text) => Labels.Add(text);
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>Every custom event sent, in order, for the host and tests to read.</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();
        /// <summary>
        /// Always gives Ok and sends nothing, while Unity's CustomEvent can also return other
        /// results, such as NotInitialized or TooManyItems.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData ?? new Dictionary<string, object>()));
            return AnalyticsResult.Ok;
        }
    }
}
