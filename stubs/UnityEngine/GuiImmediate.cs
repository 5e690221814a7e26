// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIContent, GUIStyle, GUISkin; engine stand-in, not Unity's code): nothing is drawn; each call is recorded per frame with its screen rectangle, and the driver's click makes the matching button return true.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    internal sealed class GuiItem
    {
        internal string kind, text, texture, style;
        internal Rect rect;
    }

    public class GUIContent
    {
        public string text = "";
        public Texture image;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
    }

    public sealed class GUIStyle
    {
        public string name = "";
        public GUIStyle() { }
        /// <summary>
        /// In Unity this conversion looks the name up in the current GUI skin; here it only makes a
        /// new style carrying the name, which the screen dump prints.
        /// </summary>
        public static implicit operator GUIStyle(string str) { GUIStyle s = new GUIStyle(); s.name = str; return s; }
    }

    /// <summary>
    /// Holds no styles in this stub, unlike Unity's GUISkin.
    /// </summary>
    public sealed class GUISkin : ScriptableObject { }

    public sealed class GUILayoutOption { internal GUILayoutOption() { } }

    public class GUI
    {
        internal static string pendingClick;
        internal static List<GuiItem> frame = new List<GuiItem>(), last = new List<GuiItem>();
        static readonly Matrix4x4 Identity = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);

        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static GUISkin skin { get; set; }

        static GUI() { InternalReset(); }

        internal static void InternalReset()
        {
            frame = new List<GuiItem>(); last = new List<GuiItem>(); pendingClick = null;
            ResetState();
        }
        static void ResetState() { matrix = Identity; color = new Color(1f, 1f, 1f, 1f); skin = null; GUILayout.areas.Clear(); }
        internal static void InternalBeginFrame() { frame = new List<GuiItem>(); ResetState(); }
        internal static void InternalEndFrame() { last = frame; pendingClick = null; }

        internal static void Record(string kind, Rect r, string text, Texture tex, GUIStyle style)
        {
            Matrix4x4 m = matrix;
            float x0 = m.m00 * r.x + m.m01 * r.y + m.m03, y0 = m.m10 * r.x + m.m11 * r.y + m.m13;
            float x1 = m.m00 * (r.x + r.width) + m.m01 * (r.y + r.height) + m.m03, y1 = m.m10 * (r.x + r.width) + m.m11 * (r.y + r.height) + m.m13;
            GuiItem i = new GuiItem();
            i.kind = kind; i.text = text; i.texture = tex != null ? tex.name : null; i.style = style != null ? style.name : null;
            i.rect = new Rect(x0, y0, x1 - x0, y1 - y0);
            frame.Add(i);
        }

        internal static bool Clicked(string text, Texture tex)
        {
            if (pendingClick == null) return false;
            // Unity's button returns true when the mouse is released over it; here a control
            // returns true only when the driver's pending click equals its nonempty text or its
            // texture name, and the first match clears the click, so one click fires at most one
            // control.
            if ((text != null && text != "" && pendingClick == text) || (tex != null && pendingClick == tex.name)) { pendingClick = null; return true; }
            return false;
        }

        public static void Label(Rect position, string text) { Label(position, text, null); }
        public static void Label(Rect position, string text, GUIStyle style) { Record("label", position, text, null, style); }
        public static void Box(Rect position, string text) { Box(position, text, null); }
        public static void Box(Rect position, string text, GUIStyle style) { Record("box", position, text, null, style); }

        public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), null); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
        public static bool Button(Rect position, GUIContent content) { return Button(position, content, null); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            Record("button", position, content.text, content.image, style);
            return Clicked(content.text, content.image);
        }

        public static bool Toggle(Rect position, bool value, string text) { return Toggle(position, value, text, null); }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
        {
            Record("toggle", position, text, null, style);
            return Clicked(text, null) ? !value : value;
        }

        public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill, true, 0f); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image, scaleMode, true, 0f); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(position, image, scaleMode, alphaBlend, 0f); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
        {
            // The scaleMode, alphaBlend and imageAspect arguments are ignored here, while Unity
            // uses them to fit and blend the image.
            Record("texture", position, null, image, null);
        }

        internal static string N(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }
        static string R(Rect r) { return "(" + N(r.x) + "," + N(r.y) + "," + N(r.width) + "," + N(r.height) + ")"; }

        internal static string InternalDump()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GuiItem i in last)
            {
                sb.Append(i.kind).Append(' ');
                if (i.kind == "texture" || (i.texture != null && string.IsNullOrEmpty(i.text))) sb.Append('<').Append(i.texture ?? "none").Append('>');
                else { sb.Append('"').Append(i.text).Append('"'); if (i.texture != null) sb.Append(" <").Append(i.texture).Append('>'); }
                sb.Append(' ').Append(R(i.rect));
                if (!string.IsNullOrEmpty(i.style)) sb.Append(" style=").Append(i.style);
                sb.Append('\n');
            }
            foreach (GUIText t in Scene.LiveComponents<GUIText>())
                if (t.enabled) sb.Append("guitext \"").Append(t.text).Append("\"\n");
            foreach (GUITexture t in Scene.LiveComponents<GUITexture>())
                if (t.enabled)
                {
                    // on screen as Unity places it: the object's position and scale in screen fractions, plus the pixel inset
                    Vector3 p = t.transform.position, s = t.transform.localScale;
                    Rect i = t.pixelInset;
                    Rect r = new Rect(p.x * Screen.width - s.x * Screen.width * 0.5f + i.x, p.y * Screen.height - s.y * Screen.height * 0.5f + i.y, s.x * Screen.width + i.width, s.y * Screen.height + i.height);
                    sb.Append("guitexture <").Append(t.texture != null ? t.texture.name : "none").Append("> ").Append(R(r));
                    if (N(t.color.a) != "1") sb.Append(" alpha=").Append(N(t.color.a));
                    sb.Append('\n');
                }
            return sb.ToString();
        }
    }

    public class GUILayout
    {
        internal sealed class Area { internal float x, w, cursor; }
        internal static readonly List<Area> areas = new List<Area>();
        const float Line = 20f;

        static Area Current()
        {
            if (areas.Count == 0) { Area a = new Area(); a.w = Screen.width; areas.Add(a); }
            return areas[areas.Count - 1];
        }
        /// <summary>
        /// Every layout control takes a full-width row 20 pixels high directly below the previous
        /// one, and layout options are ignored, whereas Unity sizes controls to their content and
        /// options.
        /// </summary>
        static Rect Next()
        {
            Area a = Current();
            Rect r = new Rect(a.x, a.cursor, a.w, Line);
            a.cursor += Line;
            return r;
        }

        public static void BeginArea(Rect screenRect)
        {
            Area a = new Area(); a.x = screenRect.x; a.cursor = screenRect.y; a.w = screenRect.width;
            Current();
            areas.Add(a);
        }
        public static void EndArea() { if (areas.Count > 1) areas.RemoveAt(areas.Count - 1); }
        /// <summary>
        /// Groups do nothing here, so controls inside a horizontal group still stack downward,
        /// unlike Unity, which places them side by side.
        /// </summary>
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void Space(float pixels) { Current().cursor += pixels; }
        /// <summary>
        /// Adds no space here, unlike Unity, where it expands to fill the leftover room.
        /// </summary>
        public static void FlexibleSpace() { }

        public static void Label(string text, params GUILayoutOption[] options) { Label(text, null, options); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("label", Next(), text, null, style); }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("label", Next(), content.text, content.image, style); }
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Record("button", Next(), content.text, content.image, style);
            return GUI.Clicked(content.text, content.image);
        }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            GUI.Record("toggle", Next(), text + (value ? " [x]" : " [ ]"), null, null);
            return GUI.Clicked(text, null) ? !value : value;
        }
        public static bool Button(string text, params GUILayoutOption[] options) { return Button(text, null, options); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Record("button", Next(), text, null, style);
            return GUI.Clicked(text, null);
        }
    }
}
