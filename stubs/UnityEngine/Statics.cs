// Stand-in of the Unity engine: input, clock, screen, application, logging, resources, yield instructions,
// attributes and scene loading. Members a host uses to drive it say so.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The host sets keys, buttons, axes and the mouse for the next frame; ...Down and ...Up hold for one frame.</summary>
    public static class Input
    {
        static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        static bool[] buttons = new bool[3], lastButtons = new bool[3];
        static readonly bool[] nextButtons = new bool[3];
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<string, float> nextAxes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !lastKeys.Contains(key);
        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetMouseButtonDown(int button) => buttons[button] && !lastButtons[button];
        public static bool GetMouseButtonUp(int button) => !buttons[button] && lastButtons[button];
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        /// <summary>Host: holds or releases a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool down) { if (down) nextKeys.Add(key); else nextKeys.Remove(key); }
        /// <summary>Host: holds or releases a mouse button from the next frame on.</summary>
        public static void SetMouseButton(int button, bool down) => nextButtons[button] = down;
        /// <summary>Host: sets an axis from the next frame on.</summary>
        public static void SetAxis(string axisName, float value) => nextAxes[axisName] = value;

        internal static void NextFrame()
        {
            lastKeys = keys;
            keys = new HashSet<KeyCode>(nextKeys);
            lastButtons = buttons;
            buttons = (bool[])nextButtons.Clone();
            axes = new Dictionary<string, float>(nextAxes);
        }

        internal static void Clear()
        {
            nextKeys.Clear();
            nextAxes.Clear();
            Array.Clear(nextButtons, 0, 3);
            NextFrame();
            NextFrame();
        }
    }

    /// <summary>Every frame lasts a fixed sixtieth of a second.</summary>
    public static class Time
    {
        public const float FrameLength = 1f / 60;
        public static float deltaTime => FrameLength;
        public static float time => (float)(EngineLoop.frame * (double)FrameLength);
        public static int frameCount => EngineLoop.frame;
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    /// <summary>A window, 1920 x 1080 at first, on a fixed 2560 x 1440 monitor; SetResolution keeps what it is given.</summary>
    public static class Screen
    {
        public static Resolution currentResolution => new Resolution { width = 2560, height = 1440 };
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        /// <summary>The save folder; the host sets it.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Environment.CurrentDirectory, "persistent");
        public static int targetFrameRate { get; set; } = -1;
        public static event Action quitting;
        public static event Action<string, string, LogType> logMessageReceived;

        public static void Quit() => quitting?.Invoke();

        internal static void Log(string message, string stackTrace, LogType type) => logMessageReceived?.Invoke(message, stackTrace, type);
    }

    /// <summary>Messages go to Application.logMessageReceived and, as lines, to the console.</summary>
    public static class Debug
    {
        public static bool printToConsole = true;

        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception exception) => Write(exception, LogType.Exception);

        /// <summary>A line in the editor's scene view; nothing is drawn by the stand-in.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        static void Write(object message, LogType type)
        {
            string text = message is Exception e ? e.GetType().Name + ": " + e.Message : message?.ToString() ?? "Null";
            if (printToConsole) Console.WriteLine(type == LogType.Log ? text : type + ": " + text + (message is Exception x ? "\n" + x.StackTrace : ""));
            Application.Log(text, message is Exception ex ? ex.StackTrace : "", type);
        }
    }

    /// <summary>Prefabs that the host registers by path, and text files under the Resources folder.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static string folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Host: makes an asset loadable under a path; a GameObject becomes a prefab, outside the scene.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                EngineLoop.roots.Remove(go);
                go.isAsset = true;
            }
            assets[path] = asset;
        }

        public static Object Load(string path)
        {
            if (assets.TryGetValue(path, out var asset)) return asset;
            string dir = Path.Combine(folder, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) => this.type = type;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>A load takes effect at the end of the frame; the scenes are those the host put in EngineLoop.scenes.</summary>
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            EngineLoop.RequestScene(sceneName);
            return new AsyncOperation();
        }
    }
}
