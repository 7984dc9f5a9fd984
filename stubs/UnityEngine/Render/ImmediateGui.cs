// Part of the engine stand-in: immediate-mode GUI, GL, Gizmos, Event and full-screen movie calls; nothing is drawn or played.

namespace UnityEngine
{
    public enum TextClipping
    {
        Overflow = 0,
        Clip = 1,
    }

    public enum ScaleMode
    {
        StretchToFill = 0,
        ScaleAndCrop = 1,
        ScaleToFit = 2,
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        ScrollWheel = 6,
        Repaint = 7,
        Layout = 8,
    }

    public class Event
    {
        /// <summary>
        /// This stub always has a current event, a Repaint one until something sets another; in
        /// Unity, Event.current is null outside OnGUI.
        /// </summary>
        private static Event currentEvent = new Event { type = EventType.Repaint };

        public Event()
        {
        }

        public static Event current
        {
            get { return currentEvent; }
            set { currentEvent = value; }
        }

        public EventType type { get; set; }
    }

    public class GUIStyleState
    {
        public GUIStyleState()
        {
        }

        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
            normal = new GUIStyleState();
        }

        public GUIStyle(GUIStyle other)
            : this()
        {
            if (other == null) return;
            normal.textColor = other.normal.textColor;
            fontSize = other.fontSize;
            richText = other.richText;
            alignment = other.alignment;
            clipping = other.clipping;
        }

        public static GUIStyle none
        {
            // Each read gives a fresh style here, so changes made through it do not last; Unity
            // hands back one shared instance.
            get { return new GUIStyle(); }
        }

        public GUIStyleState normal { get; set; }

        public int fontSize { get; set; }

        public bool richText { get; set; }

        public TextAnchor alignment { get; set; }

        public TextClipping clipping { get; set; }
    }

    // Controls draw nothing: a button is never pressed; a field returns its text unchanged, or the text a person
    // typed into it (the field drawn at that screen rect) since the last frame.
    public static class GUI
    {
        static readonly System.Collections.Generic.List<(Rect position, string text)> typed = new System.Collections.Generic.List<(Rect, string)>();

        internal static void Type(Rect position, string text)
        {
            typed.Add((position, text));
        }

        // Typing that no field drawn this frame took is lost, as keys nobody reads are.
        internal static void EndFrame()
        {
            typed.Clear();
        }

        static string Typed(Rect position, string text)
        {
            for (int i = 0; i < typed.Count; i++)
            {
                if (!typed[i].position.Equals(position)) continue;
                text = typed[i].text;
                typed.RemoveAt(i);
                break;
            }
            return text;
        }

        public static Matrix4x4 matrix { get; set; }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            return Limit(Typed(position, text), maxLength);
        }

        public static string TextArea(Rect position, string text, int maxLength, GUIStyle style)
        {
            return Limit(Typed(position, text), maxLength);
        }

        public static string PasswordField(Rect position, string password, char maskChar, GUIStyle style)
        {
            return Typed(position, password);
        }

        static string Limit(string text, int maxLength)
        {
            return text != null && maxLength > 0 && text.Length > maxLength ? text.Substring(0, maxLength) : text;
        }
    }

    namespace StandIn
    {
        public static partial class Host
        {
            /// <summary>A person types into the immediate-mode field drawn over that screen rect; the next OnGUI's field takes it.</summary>
            public static void TypeIntoGui(Rect position, string text)
            {
                GUI.Type(position, text);
            }
        }
    }

    public static class GL
    {
        public static void InvalidateState()
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3,
    }

    public enum FullScreenMovieScalingMode
    {
        None = 0,
        AspectFit = 1,
        AspectFill = 2,
        Fill = 3,
    }

    public static class Handheld
    {
        // The movie is over at once.
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            return true;
        }
    }
}
