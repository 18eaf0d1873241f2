// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, Event): nothing is rendered. Each frame's
// controls are kept as text lines for the host to print; a control the host clicked, by the text it
// shows, reports the click; the focused text field takes what the host typed.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType { MouseDown = 0, KeyDown = 4, Repaint = 7, Used = 12 }

    public sealed class Event
    {
        public static Event current { get; internal set; } = new Event();

        public EventType type { get; internal set; } = EventType.Repaint;

        public KeyCode keyCode { get; internal set; }

        public void Use() => type = EventType.Used;
    }

    public sealed class GUIContent
    {
        public GUIContent(Texture image, string tooltip) => this.tooltip = tooltip;

        public string tooltip { get; }
    }

    public sealed class GUILayoutOption
    {
        internal float height;
    }

    /// <summary>One control as a frame drew it: Text is what a click matches, Line what the host prints.</summary>
    internal sealed class Drawn
    {
        public string Text, Line, Name;
        public Rect Rect;
        public bool Clickable;
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        internal static List<Drawn> drawn = new List<Drawn>();
        internal static string clicked, typed, focused, nextName;
        internal static readonly Rect screen = new Rect(0, 0, Screen.width, Screen.height);
        internal static Rect area = screen;

        // The open scroll view: how high it is, how far down its controls reach, and how many don't fit.
        internal static float viewHeight = float.NaN, viewFill;
        internal static int hidden;

        public static void SetNextControlName(string name) => nextName = name;

        public static string GetNameOfFocusedControl() => focused ?? "";

        public static bool Button(Rect position, GUIContent content) => Draw(content.tooltip, $"({content.tooltip}) at {position}", position, true, null);

        internal static bool Draw(string text, string line, Rect rect, bool clickable, GUILayoutOption[] options)
        {
            var height = 20f;
            foreach (var option in options ?? new GUILayoutOption[0])
            {
                height = option.height;
            }
            viewFill += height;
            if (viewFill > viewHeight)
            {
                hidden++;
                return false;
            }
            drawn.Add(new Drawn { Text = text, Line = line, Rect = rect, Clickable = clickable, Name = nextName });
            nextName = null;
            if (!clickable || clicked != text)
            {
                return false;
            }
            clicked = null;
            return true;
        }
    }

    /// <summary>Lays nothing out: a control inside a window takes the window's rectangle.</summary>
    public static class GUILayout
    {
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            GUI.drawn.Add(new Drawn { Line = $"== {text} == at {screenRect}", Rect = screenRect });
            GUI.area = screenRect;
            func(id);
            GUI.area = GUI.screen;
            return screenRect;
        }

        public static void Label(string text, params GUILayoutOption[] options) => GUI.Draw(text, "  " + text, GUI.area, false, options);

        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Draw(text, $"  [{text}]", GUI.area, true, options);

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            var name = GUI.nextName;
            if (name != null && name == GUI.focused && GUI.typed != null)
            {
                text += GUI.typed;
                GUI.typed = null;
            }
            GUI.Draw(name, $"  {name}: [{text}]{(name == GUI.focused ? " (focused)" : "")}", GUI.area, true, options);
            return text;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            GUI.viewHeight = options[0].height;
            GUI.viewFill = 0;
            GUI.hidden = 0;
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            GUI.viewHeight = float.NaN;
            if (GUI.hidden > 0)
            {
                Label($"(scrolls: {GUI.hidden} more below)");
            }
        }

        public static GUILayoutOption Height(float height) => new GUILayoutOption { height = height };
    }
}
