// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI used in OnGUI. Nothing is drawn and nothing is
// clicked: each label (and button caption) adds its text to what the screen shows, one line per label, or one line per
// horizontal group; buttons report no click. Called outside OnGUI these throw, as Unity's do.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public GUIContent() { text = ""; tooltip = ""; }
        public GUIContent(string text) { this.text = text; tooltip = ""; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(Texture image) { this.image = image; text = ""; tooltip = ""; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; tooltip = ""; }
        public GUIContent(GUIContent src) { text = src.text; image = src.image; tooltip = src.tooltip; }
        public string text { get; set; }
        public Texture image { get; set; }
        public string tooltip { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        /// <summary>
        /// Unity's copy constructor copies the whole style, but this one leaves active and padding
        /// at fresh defaults.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
            richText = other.richText; font = other.font; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }
        public string name { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public RectOffset padding { get; set; } = new RectOffset();
        /// <summary>
        /// Unity looks the name up in the current skin. This stub makes a new default style that
        /// only carries the name, so a named style brings none of the skin's settings.
        /// </summary>
        public static implicit operator GUIStyle(string str) => new GUIStyle { name = str };
    }

    /// <summary>A size option of a GUILayout control.</summary>
    public sealed class GUILayoutOption
    {
        internal enum Type { fixedWidth, fixedHeight, minWidth, maxWidth, minHeight, maxHeight, stretchWidth, stretchHeight }
        internal readonly Type type;
        internal readonly object value;
        internal GUILayoutOption(Type type, object value) { this.type = type; this.value = value; }
    }

    /// <summary>What the OnGUI pass shows: the lines go to the screen; a horizontal group makes one line of its labels.</summary>
    internal static class GUIScreen
    {
        static int s_Frame = -1;
        static int s_HorizontalDepth;
        static readonly List<string> s_Row = new List<string>();

        static void Check()
        {
            if (!Engine.s_InGUI) throw new ArgumentException("You can only call GUI functions from inside OnGUI.");
            if (s_Frame != Time.frameCount) { s_Frame = Time.frameCount; s_HorizontalDepth = 0; s_Row.Clear(); }
        }
        internal static void Show(string text)
        {
            Check();
            if (string.IsNullOrEmpty(text)) return;
            if (s_HorizontalDepth > 0) s_Row.Add(text);
            else Engine.s_GuiLines.Add(text);
        }
        internal static void BeginHorizontal() { Check(); s_HorizontalDepth++; }
        internal static void EndHorizontal()
        {
            Check();
            // An EndHorizontal with no open group is ignored here, where Unity reports an error.
            if (s_HorizontalDepth == 0) return;
            if (--s_HorizontalDepth == 0 && s_Row.Count > 0) { Engine.s_GuiLines.Add(string.Join(" ", s_Row)); s_Row.Clear(); }
        }
        internal static void Layout() => Check();
        internal static void Reset() { s_Frame = -1; s_HorizontalDepth = 0; s_Row.Clear(); }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }
        /// <summary>
        /// Nothing in this stub sets changed to true, since no control takes input, whereas Unity
        /// sets it when a control's value changes.
        /// </summary>
        public static bool changed { get; set; }

        public static void Label(Rect position, string text) => GUIScreen.Show(text);
        public static void Label(Rect position, string text, GUIStyle style) => GUIScreen.Show(text);
        public static void Label(Rect position, GUIContent content) => GUIScreen.Show(content?.text);
        public static void Label(Rect position, GUIContent content, GUIStyle style) => GUIScreen.Show(content?.text);
        public static bool Button(Rect position, string text) { GUIScreen.Show(text); return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { GUIScreen.Show(text); return false; }
        public static bool Button(Rect position, GUIContent content) { GUIScreen.Show(content?.text); return false; }
        public static void Box(Rect position, string text) => GUIScreen.Show(text);

        internal static void ResetState() { color = backgroundColor = contentColor = Color.white; enabled = true; depth = 0; changed = false; }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) => GUIScreen.Show(text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUIScreen.Show(text);
        public static void Label(GUIContent content, params GUILayoutOption[] options) => GUIScreen.Show(content?.text);
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUIScreen.Show(content?.text);
        public static void Label(Texture image, params GUILayoutOption[] options) => GUIScreen.Layout();
        public static void Box(string text, params GUILayoutOption[] options) => GUIScreen.Show(text);
        /// <summary>Shows the caption; nothing clicks an immediate-mode button here.</summary>
        public static bool Button(string text, params GUILayoutOption[] options) { GUIScreen.Show(text); return false; }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { GUIScreen.Show(text); return false; }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { GUIScreen.Show(content?.text); return false; }

        public static void BeginHorizontal(params GUILayoutOption[] options) => GUIScreen.BeginHorizontal();
        public static void EndHorizontal() => GUIScreen.EndHorizontal();
        public static void Space(float pixels) => GUIScreen.Layout();

        public static GUILayoutOption Width(float width) => new GUILayoutOption(GUILayoutOption.Type.fixedWidth, width);
    }
}
