// Stand-in for Unity's static services: Time (driven by the host's frames, not the wall clock),
// Input (set by the host for one frame), Screen, Display and SystemInfo (a plain portrait phone),
// Application (OpenURL and Quit recorded, the system language read from the process's UI culture),
// Debug (recorded) and Resources.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Q = 113,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<int> buttonsDown = new HashSet<int>();
        private static readonly HashSet<int> buttonsUp = new HashSet<int>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return buttonsDown.Contains(button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return buttonsUp.Contains(button);
        }

        internal static void SetKeyDown(KeyCode key)
        {
            keysDown.Add(key);
        }

        internal static void SetMouseButton(int button, bool down, Vector3 position)
        {
            mousePosition = position;
            (down ? buttonsDown : buttonsUp).Add(button);
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            buttonsDown.Clear();
            buttonsUp.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
    }

    public static class SleepTimeout
    {
        public const int SystemSetting = -2;
    }

    /// <summary>
    /// Unlike Unity's Screen, whose width, height, dpi, orientation and sleepTimeout are properties
    /// tied to the device, these are plain fields fixed at a 1080 × 1920 portrait screen; writing
    /// orientation or sleepTimeout only stores the value and changes nothing else.
    /// </summary>
    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static float dpi = 420f;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public class Display
    {
        public static Display main { get; } = new Display();

        /// <summary>The whole panel, taller than the game's screen by the system bars.</summary>
        public int systemHeight
        {
            get { return Screen.height + 96; }
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "StandIn Phone"; }
        }

        public static string operatingSystem
        {
            get { return "Android OS 13 / API-33"; }
        }

        public static int graphicsMemorySize
        {
            get { return 2048; }
        }

        public static int systemMemorySize
        {
            get { return 4096; }
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Turkish = 37,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
    }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static string identifier = "com.example.standin";

        /// <summary>The machine's UI language (LANG on Linux); one the enum lacks, or none, is Unknown.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (culture.TwoLetterISOLanguageName == "zh")
                    return culture.Name.Contains("Hant") || culture.Name is "zh-TW" or "zh-HK" or "zh-MO" ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                string name = culture.EnglishName.Split(" (")[0];
                return Enum.TryParse(name, out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }

        public static void OpenURL(string url)
        {
            Engine.Record("url", url);
        }

        /// <summary>Recorded; the example ends when it sees it.</summary>
        public static void Quit()
        {
            Engine.Record("quit", "Application.Quit");
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Record("log", Convert.ToString(message));
        }

        public static void LogWarning(object message)
        {
            Engine.Record("warning", Convert.ToString(message));
        }

        public static void LogError(object message)
        {
            Engine.Record("error", Convert.ToString(message));
        }

        public static void LogException(Exception exception)
        {
            Engine.Record("error", exception.ToString());
        }
    }

    public class AsyncOperation : YieldInstruction
    {
    }

    public static class Resources
    {
        /// <summary>
        /// Starts no unloading and returns an operation with nothing behind it; Unity's call begins
        /// freeing assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }
}
