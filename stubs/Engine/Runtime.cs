// Stand-in of the Unity engine: Time, Debug, Application, Screen, Input, Gizmos, Handheld.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; } = EngineHost.FrameTime;
        public static float timeScale { get; set; } = 1f;
        public static float time => (float)EngineHost.time;
        public static float unscaledTime => (float)EngineHost.unscaledTime;
        public static float unscaledDeltaTime => EngineHost.FrameTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message ?? "Null");
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + (message ?? "Null"));
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + (message ?? "Null"));
        public static void LogFormat(string format, params object[] args) => Console.Out.WriteLine(string.Format(format, args));
    }

    public static class Application
    {
        public static string persistentDataPath => EngineHost.PersistentDataPath;
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width => EngineHost.screenWidth;
        public static int height => EngineHost.screenHeight;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    // Input given by the host for one frame (EngineHost.PressKey, ReleaseMouse, SetPointerWorld).
    public static class Input
    {
        public static Vector3 mousePosition => EngineHost.mousePosition;
        /// <summary>
        /// Only button 0 can report a release in this stub, unlike Unity, which also reports the
        /// other mouse buttons.
        /// </summary>
        public static bool GetMouseButtonUp(int button) => button == 0 && EngineHost.mouseUp;
        public static bool GetKeyDown(KeyCode key) => EngineHost.keysDown.Contains(key);
    }

    // No drawing.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Handheld
    {
        /// <summary>
        /// Only a log line is written here, unlike Unity, which vibrates a handheld device.
        /// </summary>
        public static void Vibrate() => Debug.Log("Vibrate");
    }
}
