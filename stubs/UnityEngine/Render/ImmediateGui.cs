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
            get { return new GUIStyle(); }
        }

        public GUIStyleState normal { get; set; }

        public int fontSize { get; set; }

        public bool richText { get; set; }

        public TextAnchor alignment { get; set; }

        public TextClipping clipping { get; set; }
    }

    // Controls draw nothing: a button is never pressed and a field returns its text unchanged.
    public static class GUI
    {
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
            return text;
        }

        public static string TextArea(Rect position, string text, int maxLength, GUIStyle style)
        {
            return text;
        }

        public static string PasswordField(Rect position, string password, char maskChar, GUIStyle style)
        {
            return password;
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
