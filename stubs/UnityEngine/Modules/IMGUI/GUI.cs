// Stand-in for Unity (IMGUI module): GUI, GUILayout, GUIStyle, GUISkin, GUIContent, GUIUtility, TextAnchor; draws nothing, records what was drawn. Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public class GUIContent
    {
        /// <summary>
        /// A new instance on each read, where Unity's none is one shared object.
        /// </summary>
        public static GUIContent none => new GUIContent("");
        public GUIContent() : this("") { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public GUIContent(GUIContent src) { text = src?.text; tooltip = src?.tooltip; image = src?.image; }
        public string text { get; set; }
        public string tooltip { get; set; }
        public Texture image { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.white;
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; alignment = other.alignment; fontSize = other.fontSize; fontStyle = other.fontStyle;
            wordWrap = other.wordWrap; richText = other.richText; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
            fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }
        public static GUIStyle none => new GUIStyle { name = "none" };
        public string name { get; set; } = "";
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        public bool stretchWidth { get; set; } = true;
        public bool stretchHeight { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();

        /// <summary>A style by name from the current skin (a new empty style of that name if the skin has none).</summary>
        public static implicit operator GUIStyle(string str) => GUI.skin.FindStyle(str) ?? new GUIStyle { name = str };
        public override string ToString() => name;
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label", wordWrap = true };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter };
        public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };
        public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
        public GUIStyle textArea { get; set; } = new GUIStyle { name = "textarea", wordWrap = true };
        public GUIStyle window { get; set; } = new GUIStyle { name = "window" };
        public GUIStyle horizontalSlider { get; set; } = new GUIStyle { name = "horizontalslider" };
        public GUIStyle scrollView { get; set; } = new GUIStyle { name = "scrollview" };

        public GUIStyle FindStyle(string styleName)
        {
            // Only these nine styles are searched; a Unity skin also looks through its
            // customStyles.
            foreach (var s in new[] { box, label, button, toggle, textField, textArea, window, horizontalSlider, scrollView })
                if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
            return null;
        }
        public GUIStyle GetStyle(string styleName) => FindStyle(styleName) ?? new GUIStyle { name = styleName };
    }

    public static class GUIUtility
    {
        /// <summary>The clipboard, kept in memory.</summary>
        public static string systemCopyBuffer { get; set; } = "";
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }
        /// <summary>
        /// Does nothing here, while Unity throws ExitGUIException to leave the rest of the OnGUI
        /// call.
        /// </summary>
        public static void ExitGUI() { }
    }

    public static class GUI
    {
        static GUISkin _skin;
        public static GUISkin skin { get => _skin ??= new GUISkin { name = "Stand-in Skin" }; set => _skin = value; }
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        /// <summary>
        /// Position and style are ignored; these GUI calls feed the same records and queued clicks
        /// as GUILayout.
        /// </summary>
        public static void Label(Rect position, string text) => GUILayout.Record("Label", text);
        public static void Label(Rect position, string text, GUIStyle style) => GUILayout.Record("Label", text);
        public static void Box(Rect position, string text) => GUILayout.Record("Box", text);
        public static bool Button(Rect position, string text) => GUILayout.Button(text);
        public static bool Button(Rect position, string text, GUIStyle style) => GUILayout.Button(text);
        public static bool Toggle(Rect position, bool value, string text) => GUILayout.Toggle(value, text);
        public static string TextField(Rect position, string text) => GUILayout.TextField(text);
        /// <summary>
        /// Draws and records nothing.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) { }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        public static void FocusControl(string name) { }
        public static void SetNextControlName(string name) { }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption(string kind, float value) { Kind = kind; Value = value; }
        /// <summary>
        /// Kind and Value are public here; Unity's GUILayoutOption has no public members.
        /// </summary>
        public string Kind { get; }
        public float Value { get; }
    }

    /// <summary>
    /// Layout calls draw nothing. Stand-in: what the current OnGUI pass drew is in Drawn (kind, text), DrawnLabels and DrawnButtons
    /// (cleared when a new frame's pass starts); QueueClick(label) makes the next Button (or Toggle) with that text report a click.
    /// </summary>
    public static class GUILayout
    {
        static readonly List<string> Clicks = new List<string>();
        static int _passFrame = int.MinValue;

        public static List<(string Kind, string Text)> Drawn { get; } = new List<(string, string)>();
        public static List<string> DrawnLabels { get; } = new List<string>();
        public static List<string> DrawnButtons { get; } = new List<string>();

        /// <summary>Stand-in: the next Button or Toggle drawn with exactly this text is clicked once.</summary>
        public static void QueueClick(string label) { Hook(); lock (Clicks) Clicks.Add(label); }
        /// <summary>Stand-in: forgets queued clicks and what was drawn.</summary>
        public static void ResetStandIn() { lock (Clicks) Clicks.Clear(); Drawn.Clear(); DrawnLabels.Clear(); DrawnButtons.Clear(); }

        /// <summary>A pass starts after LateUpdate (the hook is renewed on every GUI call, so it survives EngineLoop.Reset).</summary>
        static void Hook()
        {
            EngineLoop.LateUpdated -= NewPass;
            EngineLoop.LateUpdated += NewPass;
        }

        static void NewPass() { _passFrame = EngineLoop.FrameCount; Drawn.Clear(); DrawnLabels.Clear(); DrawnButtons.Clear(); }

        internal static void Record(string kind, string text)
        {
            Hook();
            if (EngineLoop.FrameCount != _passFrame) NewPass();
            Drawn.Add((kind, text ?? ""));
            if (kind == "Label") DrawnLabels.Add(text ?? "");
            else if (kind == "Button" || kind == "Toggle") DrawnButtons.Add(text ?? "");
        }

        static bool Consume(string text)
        {
            lock (Clicks)
            {
                int i = Clicks.IndexOf(text ?? "");
                // While GUI.enabled is false the click stays queued, so it fires on the first
                // later draw of that text with the GUI enabled.
                if (i < 0 || !GUI.enabled) return false;
                Clicks.RemoveAt(i);
                return true;
            }
        }

        public static void Label(string text, params GUILayoutOption[] options) => Record("Label", text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => Record("Label", text);
        public static void Label(GUIContent content, params GUILayoutOption[] options) => Record("Label", content?.text);
        public static void Label(Texture image, params GUILayoutOption[] options) => Record("Label", "");
        public static void Box(string text, params GUILayoutOption[] options) => Record("Box", text);
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) => Record("Box", text);

        public static bool Button(string text, params GUILayoutOption[] options) { Record("Button", text); return Consume(text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => Button(text, options);
        public static bool Button(GUIContent content, params GUILayoutOption[] options) => Button(content?.text, options);
        public static bool RepeatButton(string text, params GUILayoutOption[] options) => Button(text, options);

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { Record("Toggle", text); return Consume(text) ? !value : value; }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) => Toggle(value, text, options);
        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options)
        {
            // Each button checks the queue, so when clicks are queued for several buttons the last
            // one sets the result; e.g. clicks on "A" and "C" of A, B, C give 2, where Unity
            // handles one click per event.
            for (int i = 0; i < (texts?.Length ?? 0); i++) { Record("Button", texts[i]); if (Consume(texts[i])) selected = i; }
            return selected;
        }
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) => Toolbar(selected, texts, options);

        /// <summary>
        /// Returns the text unchanged: no typing reaches the field, unlike Unity where key events
        /// edit it.
        /// </summary>
        public static string TextField(string text, params GUILayoutOption[] options) { Record("TextField", text); return text; }
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) => TextField(text, options);
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => TextField(text, options);
        public static string TextArea(string text, params GUILayoutOption[] options) { Record("TextArea", text); return text; }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            Record("Slider", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return Math.Clamp(value, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
        }
        public static float VerticalSlider(float value, float topValue, float bottomValue, params GUILayoutOption[] options) => HorizontalSlider(value, topValue, bottomValue, options);

        /// <summary>
        /// Spacing and layout groups are no-ops, so nothing is measured or placed.
        /// </summary>
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        /// <summary>
        /// Returns the position as given; nothing scrolls here, unlike Unity.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }

        public static GUILayoutOption Width(float width) => new GUILayoutOption("Width", width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption("Height", height);
        public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption("MinWidth", minWidth);
        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption("MaxWidth", maxWidth);
        public static GUILayoutOption MinHeight(float minHeight) => new GUILayoutOption("MinHeight", minHeight);
        public static GUILayoutOption MaxHeight(float maxHeight) => new GUILayoutOption("MaxHeight", maxHeight);
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption("ExpandWidth", expand ? 1 : 0);
        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption("ExpandHeight", expand ? 1 : 0);
    }
}
