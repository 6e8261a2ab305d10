// Stand-in for the Unity engine's API (not the engine): screen, input, time, application,
// player prefs, log, sound, the touch keyboard and the Android bridge, whose activity is a plain
// stand-in that prints what it is asked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's device classes for a headless host, which feeds in mouse, keys and typed
    /// text and reads back quits, errors and the Android calls printed to standard output.
    /// </summary>
    public enum ScreenOrientation { Portrait, LandscapeLeft, AutoRotation, Landscape = LandscapeLeft }
    public enum KeyCode { Space, Return, F2, F3, F5, F6, F7, F10, F11, F12 }
    public enum TouchScreenKeyboardType { Default }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;
        public static int sleepTimeout;
        public static bool autorotateToPortrait, autorotateToLandscapeLeft;
        static ScreenOrientation _orientation = ScreenOrientation.Portrait;

        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }

        /// <summary>Turning the phone swaps width and height when they disagree with a fixed orientation; AutoRotation follows the device, which has not turned.</summary>
        public static ScreenOrientation orientation
        {
            get => _orientation;
            set
            {
                _orientation = value;
                if (value != ScreenOrientation.AutoRotation && (value == ScreenOrientation.Portrait) == (width > height)) SetResolution(height, width, true);
            }
        }
    }

    public struct Touch
    {
        public Vector2 position;
    }

    /// <summary>Input as the host sets it for the next frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        static bool held, down, up;
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static void SetMouse(float x, float y, bool pressed)
        {
            mousePosition = new Vector3(x, y, 0);
            down = pressed && !held;
            up = !pressed && held;
            held = pressed;
        }

        public static void PressKey(KeyCode key) => keys.Add(key);

        internal static void EndFrame() { down = up = false; keys.Clear(); }

        /// <summary>
        /// Only button 0 is tracked here, so the right and middle buttons always read as up, while
        /// Unity reports them.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// Always zero and an empty array here, unlike Unity, which reports the fingers on a touch
        /// screen.
        /// </summary>
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
    }

    public static class Time
    {
        internal static double exact;
        public static float timeScale = 1;
        public static float time => (float)exact;
        public static float deltaTime => PlayerLoop.step * timeScale;
        internal static void Advance() => exact += deltaTime;
    }

    public static class Application
    {
        public static string persistentDataPath = "persistent";
        /// <summary>
        /// Always false here, even where Unity returns true inside the editor.
        /// </summary>
        public static bool isEditor => false;
        public static bool quitRequested { get; private set; }
        /// <summary>
        /// Only sets a flag for the host to read, where Unity closes the player.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    /// <summary>Kept in a file in persistentDataPath, so the state outlives a restart.</summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string file => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Store Data => store ??= File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();

        static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, JsonSerializer.Serialize(Data));
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static string GetString(string key) => Data.strings.TryGetValue(key, out string v) ? v : string.Empty;
        public static void SetInt(string key, int value) { Data.ints[key] = value; Save(); }
        public static void SetString(string key, string value) { Data.strings[key] = value; Save(); }
        public static void DeleteAll() { store = new Store(); Save(); }
    }

    public static class Debug
    {
        /// <summary>Errors and exceptions raised by scripts, as the engine's console would show them.</summary>
        public static List<string> errors = new List<string>();
        public static void Log(object message) => Console.Error.WriteLine("log: " + message);
        public static void LogError(object message) { errors.Add(message.ToString()); Console.Error.WriteLine("error: " + message); }
        public static void LogException(Exception e) => LogError(e);
    }

    public class AudioClip : Object { }

    /// <summary>Plays nothing.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public void PlayOneShot(AudioClip clip) { }
    }

    /// <summary>The host types into the open keyboard.</summary>
    public class TouchScreenKeyboard
    {
        static TouchScreenKeyboard open;
        public string text;
        public bool done;
        bool _active;

        public TouchScreenKeyboard(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure, bool alert, string placeholder) { this.text = text; }

        public static TouchScreenKeyboard Open(string text)
        {
            var k = new TouchScreenKeyboard(text, TouchScreenKeyboardType.Default, true, false, false, false, string.Empty);
            k.active = true;
            return k;
        }

        public bool active
        {
            get => _active;
            set { _active = value; if (value) open = this; else if (open == this) open = null; }
        }

        /// <summary>Finishes the open keyboard with the text; false when none is open.</summary>
        public static bool Type(string text)
        {
            if (open == null) return false;
            open.text = text;
            open.done = true;
            return true;
        }
    }

    /// <summary>The Android activity's stand-in prints each call on standard output.</summary>
    public class AndroidJavaObject
    {
        public void Call(string methodName, params object[] args) =>
            Console.WriteLine("activity: " + methodName + "(" + string.Join(", ", args.Select(a => a.ToString().Replace("\n", "\\n"))) + ")");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
        /// <summary>
        /// Ignores the field name and returns a new object, where Unity reads the named static
        /// field of the Java class.
        /// </summary>
        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new() => new T();
    }
}
