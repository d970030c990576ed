// Stand-in for UnityEngine's runtime services (plain, headless): Time, Random, Debug, Application, Screen,
// PlayerPrefs, Input, KeyCode, LayerMask, SystemLanguage, SendMessageOptions. No wall clock: time is the Engine's.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at 1 with no setter, so deltaTime is always Engine.FrameStep. Unity lets scripts
        /// set timeScale.
        /// </summary>
        public static float timeScale { get; } = 1f;
        public static float deltaTime => Engine.FrameStep * timeScale;
        public static float unscaledTime => (float)Engine.unscaledTime;
        public static int frameCount { get; internal set; }
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 0, so every start repeats one sequence unless InitState is called. Unity
        /// seeds differently on each run.
        /// </summary>
        static System.Random s_Rng = new System.Random(0);
        public static void InitState(int seed) => s_Rng = new System.Random(seed);
        public static float value => (float)s_Rng.NextDouble();
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : s_Rng.Next(minInclusive, maxExclusive);
        public static Vector2 insideUnitCircle
        {
            get { while (true) { var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1) return v; } }
        }
        public static Color ColorHSV() => ColorHSV(0, 1, 0, 1, 0, 1);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax) =>
            Color.HSVToRGB(Range(hueMin, hueMax), Range(saturationMin, saturationMax), Range(valueMin, valueMax));
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
        public static void LogError(object message) => Console.WriteLine("Error: " + (message?.ToString() ?? "Null"));
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin");
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Only prints the address, while Unity opens it in a browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only zh and ja are mapped, and every other culture gives English. Unity reports
                // the device's own language.
                var c = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                return c == "zh" ? SystemLanguage.ChineseSimplified : c == "ja" ? SystemLanguage.Japanese : SystemLanguage.English;
            }
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Empty here, so nothing is written, unlike Unity, which writes the preferences to disk.
        /// </summary>
        public static void Save() { }
    }

    public static class Input
    {
        static bool s_Held, s_HeldLastFrame, s_Down, s_Up;
        static Vector3 s_MousePosition;
        static HashSet<KeyCode> s_Queued = new(), s_Pressed = new();

        // Host: the mouse state from now on (button 0 held or not, pointer position in screen pixels).
        public static void SetMouse(bool held, Vector3 position) { s_Held = held; s_MousePosition = position; }
        // Host: GetKeyDown(k) is true during the next frame only.
        public static void PressKey(KeyCode k) => s_Queued.Add(k);

        internal static void BeginFrame()
        {
            s_Down = s_Held && !s_HeldLastFrame;
            s_Up = !s_Held && s_HeldLastFrame;
            s_HeldLastFrame = s_Held;
            (s_Pressed, s_Queued) = (s_Queued, s_Pressed);
            s_Queued.Clear();
        }

        public static bool backButtonLeavesApp { get; set; }
        public static Vector3 mousePosition => s_MousePosition;
        /// <summary>
        /// Only button 0 is tracked here, while Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_Held;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_Up;
        public static bool GetKeyDown(KeyCode key) => s_Pressed.Contains(key);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public struct LayerMask
    {
        static readonly string[] s_Names = new string[32];
        static LayerMask() { s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI"; }

        // Host: names a layer (the scene's layer table).
        public static void SetLayerName(int layer, string name) => s_Names[layer] = name;
        public static int NameToLayer(string layerName) => Array.IndexOf(s_Names, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public enum SendMessageOptions { DontRequireReceiver }

    public enum SystemLanguage
    {
        English = 10, Japanese = 22, ChineseSimplified = 40,
    }
}
