// Stand-in for the Unity engine's immediate-mode GUI. Each Repaint records what it draws in
// GUI.Painted, the screen that the example prints and the tests read.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One thing drawn: its kind (texture, box, label, textarea, button), rect, text and colour.</summary>
    public record Drawn(string Kind, Rect Rect, string Text, Color Color);

    public sealed class GUIStyleState
    {
        public Texture2D background { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other) { normal.background = other.normal.background; }

        public GUIStyleState normal { get; } = new GUIStyleState();
    }

    public sealed class GUISkin
    {
        public GUIStyle box { get; } = new GUIStyle();
    }

    public static class GUI
    {
        private static string _nextName;
        private static string _focused;

        /// <summary>What the last Repaint drew, in order.</summary>
        public static readonly List<Drawn> Painted = new List<Drawn>();

        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; } = new GUISkin();

        public static void Box(Rect rect, string text, GUIStyle style) => Record("box", rect, text);
        public static void Label(Rect rect, string text) => Record("label", rect, text);
        public static void DrawTexture(Rect rect, Texture texture) => Record("texture", rect, "");
        public static void SetNextControlName(string name) => _nextName = name;
        public static void FocusControl(string name) => _focused = name;

        /// <summary>True when the current mouse event falls inside the button.</summary>
        public static bool Button(Rect rect, string text)
        {
            Record("button", rect, text);
            var e = Event.current;
            if (e.type != EventType.MouseDown || !rect.Contains(e.mousePosition)) return false;
            e.Use();
            return true;
        }

        /// <summary>While it holds focus, takes the characters of key events (Backspace removes one), up to maxLength.</summary>
        public static string TextArea(Rect rect, string text, int maxLength)
        {
            var e = Event.current;
            bool focused = _nextName != null && _nextName == _focused;
            _nextName = null;
            if (focused && e.type == EventType.KeyDown)
            {
                if (e.keyCode == KeyCode.Backspace)
                {
                    if (text.Length > 0) text = text[..^1];
                    e.Use();
                }
                else if (e.character != '\0')
                {
                    if (text.Length < maxLength) text += e.character;
                    e.Use();
                }
            }
            Record("textarea", rect, text);
            return text;
        }

        private static void Record(string kind, Rect rect, string text)
        {
            if (Event.current.type == EventType.Repaint) Painted.Add(new Drawn(kind, rect, text, color));
        }
    }
}
