// Stands in for the Unity engine's static services: application, time, player prefs (in memory),
// logging to standard output, input fed by the host, screen, and resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        internal static int level = -1;
        internal static string levelName = "";
        internal static bool quitRequested;
        internal static string openedUrl;

        public static int loadedLevel => level;
        public static string loadedLevelName => levelName;

        /// <summary>Asks for the scene; it replaces this one at the end of the frame.</summary>
        public static void LoadLevel(string name) => Host.pendingLevel = name;

        public static void LoadLevel(int index) =>
            Host.pendingLevel = index >= 0 && index < Host.scenes.Count ? Host.scenes[index] : "#" + index;

        /// <summary>Sends OnApplicationQuit to every active object, then records the request.</summary>
        public static void Quit()
        {
            foreach (var o in Host.objects.ToArray()) Host.Send(o, "OnApplicationQuit", null, false, false);
            quitRequested = true;
            Host.report?.Invoke("quit");
        }

        public static void OpenURL(string url)
        {
            openedUrl = url;
            Host.report?.Invoke("open " + url);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static void Set(string key, object value)
        {
            values[key] = value;
            Host.report?.Invoke("prefs " + key + "=" + Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static int GetInt(string key) => values.TryGetValue(key, out var v) && v is int i ? i : 0;
        public static float GetFloat(string key) => values.TryGetValue(key, out var v) && v is float f ? f : 0f;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);

        public static void DeleteAll()
        {
            values.Clear();
            Host.report?.Invoke("prefs deleted");
        }
    }

    public static class Debug
    {
        /// <summary>Every error logged since the host last cleared it.</summary>
        internal static readonly List<string> errors = new List<string>();

        internal static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message)
        {
            errors.Add(Convert.ToString(message));
            Console.WriteLine("Error: " + message);
        }
    }

    public enum DeviceOrientation
    {
        LandscapeLeft = 3,
        LandscapeRight = 4
    }

    public enum ScreenOrientation
    {
        LandscapeLeft = 3,
        LandscapeRight = 4
    }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
    }

    public static class Input
    {
        internal static readonly List<Touch> touches = new List<Touch>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<string> buttons = new HashSet<string>();
        internal static Vector3 mouse;
        internal static Vector3 accel;
        internal static DeviceOrientation orientation;

        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static Vector3 mousePosition => mouse;
        public static Vector3 acceleration => accel;
        public static DeviceOrientation deviceOrientation => orientation;
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static bool GetButton(string buttonName) => buttons.Contains(buttonName);

        /// <summary>The host puts fingers down at these screen points; each one's move is measured from where it was.</summary>
        internal static void SetTouches(params Vector2[] points)
        {
            var before = touches.ToList();
            touches.Clear();
            for (var i = 0; i < points.Length; i++)
                touches.Add(new Touch { position = points[i], deltaPosition = i < before.Count ? points[i] - before[i].position : Vector2.zero });
        }

        internal static void Reset()
        {
            touches.Clear();
            axes.Clear();
            buttons.Clear();
            mouse = Vector3.zero;
            accel = new Vector3(0, 0, -1);
            orientation = 0;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 960;
        public static int height { get; internal set; } = 640;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public static class Resources
    {
        /// <summary>The Resources/ folder beside the program, copied there by the build.</summary>
        static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));

        /// <summary>A prefab the host registered for the path, else the placeholder file of that name, typed by its extension; null when neither exists.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (Host.resources.TryGetValue(path, out var registered)) return systemTypeInstance.IsInstanceOfType(registered) ? registered : null;
            var dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            if (file == null) return null;
            Object asset;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".ttf": asset = new Font(); break;
                case ".mat": asset = new Material(); break;
                case ".wav": asset = new AudioClip(0); break;
                default: return null;
            }
            asset.name = Path.GetFileName(path);
            Host.resources[path] = asset;
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }
    }
}
