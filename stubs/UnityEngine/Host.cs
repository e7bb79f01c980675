// Stand-in for Unity's engine (UnityEngine): the frame loop that the host runs, and the input,
// screen, application and time state that the host sets and reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Not an engine API: the host's handle on the engine's loop. Each frame runs Start once before
    /// the first Update, Update, OnPostRender on camera objects and OnGUI, lowest GUI.depth first as
    /// each script set it last; then time advances and the one-frame input clears.
    /// </summary>
    public static class FrameLoop
    {
        public static void RunFrame()
        {
            foreach (var b in Live())
            {
                if (b.started) continue;
                b.started = true;
                Messages.Invoke(b, "Start");
            }
            foreach (var b in Live()) Messages.Invoke(b, "Update");
            foreach (var cam in Camera.AllEnabled())
                foreach (var b in cam.gameObject.components.OfType<MonoBehaviour>().Where(x => x.enabled).ToArray())
                    Messages.Invoke(b, "OnPostRender");
            GUI.BeginFrame();
            foreach (var b in Live().OrderBy(x => x.guiDepth))
            {
                if (!IsLive(b)) continue;
                GUI.depth = b.guiDepth;
                Messages.Invoke(b, "OnGUI");
                b.guiDepth = GUI.depth;
            }
            Time.time += Time.deltaTime;
            Input.EndFrame();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        /// <summary>Empties the scene, as loading a new empty scene does.</summary>
        public static void ClearScene()
        {
            foreach (var go in GameObject.All.ToArray()) Object.DestroyImmediate(go);
        }

        private static IEnumerable<MonoBehaviour> Live()
        {
            foreach (var go in GameObject.All.ToArray())
                foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
                    if (IsLive(b)) yield return b;
        }

        private static bool IsLive(MonoBehaviour b)
        {
            return b.enabled && b.Awoken && b.gameObject.activeInHierarchy && b.gameObject.components.Contains(b);
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        private static readonly bool[] held = new bool[3];
        private static readonly bool[] down = new bool[3];
        private static readonly bool[] up = new bool[3];

        /// <summary>Pixels from the bottom left corner of the screen; the host sets it.</summary>
        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        /// <summary>The wheel's movement this frame, positive when turned up (towards the top of a
        /// scrolled view); the host sets it.</summary>
        public static Vector2 mouseScrollDelta { get; set; }
        /// <summary>The text typed this frame; the host sets it.</summary>
        public static string inputString { get; set; } = "";

        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }

        /// <summary>The host presses or releases a mouse button for the coming frame.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && !held[button]) down[button] = true;
            if (!pressed && held[button]) up[button] = true;
            held[button] = pressed;
        }

        internal static void EndFrame()
        {
            Array.Clear(down, 0, 3);
            Array.Clear(up, 0, 3);
            inputString = "";
            mouseScrollDelta = Vector2.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, WindowsWebPlayer, IPhonePlayer, LinuxPlayer }

    public static class Application
    {
        public static bool isWebPlayer { get; set; }
        public static bool isEditor { get; set; }
        public static bool isPlaying { get; set; } = true;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>Every script handed to the page, in order; the host reads it.</summary>
        public static readonly List<string> EvaluatedScripts = new List<string>();
        /// <summary>Every URL opened, in order; the host reads it.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static void ExternalEval(string script) { EvaluatedScripts.Add(script); }
        public static void OpenURL(string url) { OpenedURLs.Add(url); }
    }

    public static class Time
    {
        public static float time { get; set; }
        public static float deltaTime { get; set; } = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Font : Object
    {
    }

    public static class Resources
    {
        /// <summary>The asset at Resources/&lt;path&gt;.* under the application's folder: a font, named after
        /// the file, for a font file (.ttf, .otf) and a text asset for any other file.</summary>
        public static Object Load(string path)
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault();
            if (file == null) return null;
            var extension = Path.GetExtension(file).ToLowerInvariant();
            if (extension == ".ttf" || extension == ".otf") return new Font { name = Path.GetFileNameWithoutExtension(file) };
            return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }

        /// <summary>The asset at that path when it is of that type; null otherwise.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var asset = Load(path);
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }
    }

    public static class GL
    {
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix() { }
    }
}
