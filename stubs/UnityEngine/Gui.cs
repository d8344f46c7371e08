// Stand-in for Unity 3's immediate-mode GUI (GUI, GUILayout and their styles): each widget drawn is a
// line of the text screen, and the text screen's click and type commands answer the next frame's widgets.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// Unlike Unity, which reports a click in the same pass that handles it, a button here answers
    /// true only if its label was drawn in the frame before. Click accepts only labels in
    /// clickable, Clicked adds each label drawn in this frame to nextClickable, and End swaps the
    /// two lists and drops any pending click and typed text. Text fields are numbered in drawing
    /// order, and typed text goes to the field with that number.
    /// </summary>
    public class GUIContent {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }
    public class RectOffset { public int left, top = 4; }
    public class GUIStyleState { public Color textColor; }
    public class GUIStyle {
        public RectOffset overflow = new RectOffset(), padding = new RectOffset(), margin = new RectOffset();
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyle() { }
        /// <summary>
        /// Only normal.textColor is copied here, while Unity's copy constructor copies every
        /// setting of the style.
        /// </summary>
        public GUIStyle(GUIStyle other) { normal.textColor = other.normal.textColor; }
        /// <summary>
        /// The size is fixed at 8 per character plus 8 wide and 20 high, whatever the style, while
        /// Unity measures the text with the style's font.
        /// </summary>
        public Vector2 CalcSize(GUIContent content) { return new Vector2(content.text.Length * 8 + 8, 20); }
    }
    public class GUISkin { public GUIStyle box = new GUIStyle(), toggle = new GUIStyle(), label = new GUIStyle(); }
    public class GUILayoutOption { }
    public class Event {
        public static Event current { get { return new Event(); } }
        public Vector2 mousePosition { get { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); } }
    }
    public static class GUILayoutUtility {
        public static Rect GetLastRect() { return GUI.last; }
    }

    public static class GUI {
        class Area { public Rect rect; public float x, y; public int horizontal; }
        static Stack<Area> areas = new Stack<Area>();
        static List<string> clickable = new List<string>(), nextClickable = new List<string>();
        static string click;
        static int fields;
        internal static Dictionary<int, string> typed = new Dictionary<int, string>();
        internal static Rect last;
        public static GUISkin skin = new GUISkin();

        internal static void Reset() { clickable.Clear(); typed.Clear(); click = null; }
        internal static void Begin() {
            areas.Clear();
            Push(new Rect(0, 0, Screen.width, Screen.height));
            StandIn.screen.Clear();
            nextClickable.Clear();
            fields = 0;
        }
        internal static void End() {
            click = null;
            typed.Clear();
            List<string> t = clickable; clickable = nextClickable; nextClickable = t;
        }
        internal static bool Click(string text) {
            if (!clickable.Contains(text)) return false;
            click = text;
            return true;
        }
        internal static void Push(Rect r) { areas.Push(new Area { rect = r, x = r.x, y = r.y }); }
        internal static void Pop() { if (areas.Count > 1) areas.Pop(); }
        internal static void Horizontal(int change) {
            Area a = areas.Peek();
            a.horizontal += change;
            if (change < 0 && a.horizontal == 0) { a.y += 20; a.x = a.rect.x; }
        }
        internal static Rect Place(string text, float space) {
            Area a = areas.Peek();
            bool across = a.horizontal > 0;
            float w = across ? Mathf.Max(space, text.Length * 8 + 8) : a.rect.width;
            last = new Rect(a.x, a.y, w, across ? 20 : space);
            if (across) a.x += w; else a.y += space;
            return last;
        }
        internal static void Show(string kind, string text) {
            Place(text, 20);
            StandIn.screen.Add("[" + kind + "] " + text);
        }
        internal static bool Clicked(string text) {
            nextClickable.Add(text);
            if (click != text) return false;
            click = null;
            return true;
        }
        internal static string Field(string text) {
            fields++;
            Show("field " + fields, text);
            string value;
            return typed.TryGetValue(fields, out value) ? value : text;
        }

        public static void Box(Rect position, string text) { StandIn.screen.Add("[box] " + text); }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        public static void DrawTexture(Rect position, Texture image) { StandIn.screen.Add("[texture]"); }
    }

    public static class GUILayout {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static void BeginArea(Rect screenRect) { GUI.Push(screenRect); }
        public static void BeginArea(Rect screenRect, GUIStyle style) { GUI.Push(screenRect); }
        public static void EndArea() { GUI.Pop(); }
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void BeginHorizontal() { GUI.Horizontal(1); }
        public static void EndHorizontal() { GUI.Horizontal(-1); }
        public static void FlexibleSpace() { }
        public static void Space(float pixels) { GUI.Place(string.Empty, pixels); }
        public static Vector2 BeginScrollView(Vector2 scrollPosition) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Label(string text) { GUI.Show("label", text); }
        public static void Label(string text, GUIStyle style) { GUI.Show("label", text); }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.Show("box", text); }
        public static bool Button(string text) {
            GUI.Show("button", text);
            return GUI.Clicked(text);
        }
        public static bool Toggle(bool value, string text, GUIStyle style) {
            GUI.Show(value ? "toggle on" : "toggle off", text);
            return GUI.Clicked(text) ? !value : value;
        }
        public static string TextField(string text) { return GUI.Field(text); }
        public static int SelectionGrid(int selected, string[] texts, int xCount) {
            string[] cells = new string[texts.Length];
            for (int i = 0; i < texts.Length; i++) {
                cells[i] = i == selected ? "*" + texts[i] + "*" : texts[i];
                if (GUI.Clicked(texts[i])) selected = i;
            }
            GUI.Show("grid", string.Join(" | ", cells));
            return selected;
        }
    }
}
