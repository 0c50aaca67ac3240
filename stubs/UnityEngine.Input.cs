// Stand-in for the Unity engine's screen, time, cursor and input, and for its player loop: Frame.Run
// runs one frame for every live, enabled MonoBehaviour as the engine does.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Time
    {
        public static float unscaledTime { get; internal set; }
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> Pressed = new HashSet<KeyCode>();
        internal static bool LeftButtonPressed;

        /// <summary>The OS mouse in pixels, y from the bottom of the screen.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => Held.Contains(key) || Pressed.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Pressed.Contains(key);
        /// <summary>The stand-in's mouse has the left button (0) only.</summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && LeftButtonPressed;
    }

    public sealed class Event
    {
        public static Event current { get; internal set; }

        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public bool control { get; set; }
        public bool command { get; set; }
        /// <summary>GUI points, y from the top; Frame.Run sets it for mouse events.</summary>
        public Vector2 mousePosition { get; set; }

        public void Use() => type = EventType.Used;
    }

    public static class Frame
    {
        private const float FrameSeconds = 1f / 60f;

        /// <summary>One frame with these input events: Update, LateUpdate, then OnGUI for Layout, for each event and for Repaint.</summary>
        public static void Run(params Event[] events)
        {
            Input.Held.Clear();
            Input.Pressed.Clear();
            Input.LeftButtonPressed = false;
            foreach (var e in events)
            {
                if (e.type == EventType.MouseDown)
                {
                    Input.LeftButtonPressed = true;
                    e.mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                }
                if (e.type == EventType.KeyDown && e.keyCode != KeyCode.None) Input.Pressed.Add(e.keyCode);
                if (e.control) Input.Held.Add(KeyCode.LeftControl);
            }
            var running = Object.Live.OfType<MonoBehaviour>().Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList();
            Send(running, "Update");
            Send(running, "LateUpdate");
            foreach (var e in events.Prepend(new Event { type = EventType.Layout }))
            {
                Event.current = e;
                Send(running, "OnGUI");
            }
            GUI.Painted.Clear();
            Event.current = new Event { type = EventType.Repaint };
            Send(running, "OnGUI");
            Event.current = null;
            Time.unscaledTime += FrameSeconds;
        }

        private static void Send(List<MonoBehaviour> behaviours, string message)
        {
            foreach (var b in behaviours)
                b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
        }
    }
}
