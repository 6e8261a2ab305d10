// Stand-in for the Unity engine's API (not the engine): immediate-mode GUI without drawing. A
// press goes to the first control drawn under it; each control drawn in a frame is recorded for
// the host.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Records each control the scripts draw so the host can inspect it, and answers one mouse
    /// press, with no rendering.
    /// </summary>
    public enum TextAnchor { UpperLeft, MiddleCenter }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public class GUIText : Behaviour
    {
        public string text = string.Empty;
        public Font font;
    }

    public class TextMesh : Component { }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public string name = string.Empty;
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState();
        public TextAnchor alignment;
        public static implicit operator GUIStyle(string name) => new GUIStyle { name = name };
    }

    public class GUISkin : Object
    {
        public GUIStyle[] customStyles = new GUIStyle[0];
    }

    public class GUILayoutOption
    {
        internal bool width;
        internal float value;
    }

    public static class GUI
    {
        /// <summary>What one control drawn in the last frame shows, and its screen rect (GUI coordinates, y down).</summary>
        public struct Control
        {
            public string kind, text;
            public Rect rect;
        }

        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static int depth;
        public static GUISkin skin;
        public static List<Control> controls = new List<Control>();
        static string focused = string.Empty;
        static bool pressUsed;

        internal static void BeginFrame() { controls.Clear(); pressUsed = false; }

        internal static void EndFrame()
        {
            // A press on no control clears the focus.
            if (Input.GetMouseButtonDown(0) && !pressUsed) focused = string.Empty;
        }

        static Vector2 Press() => matrix.inverse.MultiplyPoint3x4(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0));

        static bool Draw(string kind, Rect r, string text, bool interactive)
        {
            Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x, r.y, 0)), b = matrix.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0));
            controls.Add(new Control { kind = kind, text = text, rect = new Rect(a.x, a.y, b.x - a.x, b.y - a.y) });
            // A control answers on the frame the button goes down, while Unity's buttons fire when
            // the press is released over them.
            if (!interactive || pressUsed || !Input.GetMouseButtonDown(0) || !r.Contains(Press())) return false;
            pressUsed = true;
            return true;
        }

        static string Name(Texture t) => t == null ? string.Empty : t.name;

        public static bool Button(Rect r, string text) => Draw("Button", r, text, true);
        public static bool Button(Rect r, string text, GUIStyle style) => Draw("Button", r, text, true);
        public static bool Button(Rect r, Texture image) => Draw("Button", r, Name(image), true);
        public static bool Button(Rect r, Texture image, GUIStyle style) => Draw("Button", r, Name(image), true);
        public static bool Toggle(Rect r, bool value, string text) => Draw("Toggle", r, text + (value ? " [on]" : " [off]"), true) ? !value : value;
        public static void Label(Rect r, string text) => Draw("Label", r, text, false);
        public static void Label(Rect r, string text, GUIStyle style) => Draw("Label", r, text, false);
        public static void Box(Rect r, string text) => Draw("Box", r, text, false);
        public static void Box(Rect r, string text, GUIStyle style) => Draw("Box", r, text, false);
        public static void Box(Rect r, Texture image, GUIStyle style) => Draw("Box", r, Name(image), false);

        /// <summary>A press in its rect takes the value under it.</summary>
        public static float HorizontalScrollbar(Rect r, float value, float size, float leftValue, float rightValue)
        {
            if (!Draw("HorizontalScrollbar", r, value.ToString("F2"), true)) return value;
            return leftValue + Mathf.Clamp01((Press().x - r.x) / r.width) * (rightValue - leftValue);
        }

        public static float VerticalSlider(Rect r, float value, float topValue, float bottomValue)
        {
            if (!Draw("VerticalSlider", r, value.ToString("F2"), true)) return value;
            return topValue + Mathf.Clamp01((Press().y - r.y) / r.height) * (bottomValue - topValue);
        }

        /// <summary>
        /// Ignored here, so the focused name comes only from FocusControl, unlike Unity, which
        /// names the next control.
        /// </summary>
        public static void SetNextControlName(string name) { }
        public static void FocusControl(string name) => focused = name;
        public static string GetNameOfFocusedControl() => focused;
    }

    /// <summary>Areas and scroll views lay their buttons out in rows of one fixed height.</summary>
    public static class GUILayout
    {
        const float rowHeight = 40;
        static Stack<Rect> areas = new Stack<Rect>();
        static float cursor;

        public static GUILayoutOption Width(float w) => new GUILayoutOption { width = true, value = w };
        public static GUILayoutOption Height(float h) => new GUILayoutOption { value = h };
        public static void BeginArea(Rect r) { areas.Push(r); cursor = 0; }
        public static void EndArea() => areas.Pop();
        /// <summary>
        /// Returns the position unchanged, so nothing scrolls, unlike Unity.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 position, params GUILayoutOption[] options) => position;
        public static void EndScrollView() { }

        /// <summary>
        /// Each button fills the area's width in a fixed 40-unit row, ignoring text and style,
        /// where Unity sizes it to its content.
        /// </summary>
        public static bool Button(string text, GUIStyle style)
        {
            Rect a = areas.Peek();
            var r = new Rect(a.x, a.y + cursor, a.width, rowHeight);
            cursor += rowHeight;
            return GUI.Button(r, text, style);
        }
    }
}
