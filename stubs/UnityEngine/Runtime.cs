// A stand-in for the Unity engine's static services: time, application, input, screen, log,
// player preferences, GUI buttons, gizmos and the Android bridge.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;
        static float elapsed;

        public static float timeScale
        {
            get { return scale; }
            set { scale = value; }
        }

        public static float deltaTime { get { return Engine.FrameTime * scale; } }
        public static float time { get { return elapsed; } }

        internal static void Advance() { elapsed += deltaTime; }
        internal static void Restart() { elapsed = 0f; }
    }

    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        Android = 11
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        // The stand-in is the phone the game is made for.
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static string loadedLevelName { get { return Engine.sceneName; } }

        // The frame loop ends after the current frame.
        public static void Quit()
        {
            Engine.quitRequested = true;
        }

        // Switches the scene at the end of the frame.
        public static void LoadLevel(string name)
        {
            Engine.RequestLoad(name);
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        // True only in the frame that follows the key going down.
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }

        // Pressed or released by the host or a test.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) { if (held.Add(key)) pressed.Add(key); } else held.Remove(key);
        }

        internal static void EndFrame() { pressed.Clear(); }

        internal static void Clear() { held.Clear(); pressed.Clear(); }
    }

    public static class Screen
    {
        static int screenWidth = 1280;
        static int screenHeight = 720;

        public static int width { get { return screenWidth; } }
        public static int height { get { return screenHeight; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            screenWidth = width;
            screenHeight = height;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message == null ? "Null" : message.ToString());
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message == null ? "Null" : message.ToString());
        }
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) { ints[key] = value; }
        public static void DeleteAll() { ints.Clear(); }
    }

    public static class GUI
    {
        internal static readonly List<string> clicks = new List<string>();

        // True once, in the OnGUI after the host or a test clicked the button with that text.
        public static bool Button(Rect position, string text)
        {
            return clicks.Remove(text);
        }

        public static void Click(string text)
        {
            clicks.Add(text);
        }
    }

    // Nothing is drawn.
    public static class Gizmos
    {
        public static Color color;

        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    // The phone's activity: each call is written to standard output and does nothing else. The
    // package name it answers is never the game's.
    public class AndroidJavaObject
    {
        public const string PackageName = "org.standin.phone";

        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string methodName, params object[] args)
        {
            Console.WriteLine("Android: " + methodName + "(" + string.Join(", ", args) + ")");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            object answer = null;
            if (methodName == "getPackageName")
            {
                answer = PackageName;
            }
            else if (methodName == "getPackageManager")
            {
                answer = new AndroidJavaObject("android.content.pm.PackageManager");
            }
            return answer is T ? (T)answer : default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            object answer = fieldName == "currentActivity" ? new AndroidJavaObject("android.app.Activity") : null;
            return answer is T ? (T)answer : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SceneManagement
{
    // Imported by the transition scripts, which use nothing from it.
    public static class SceneManager
    {
    }
}
