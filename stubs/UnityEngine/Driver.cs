// Stand-in host entry point (not part of Unity's API): registers and builds scenes, feeds input, steps frames and reads back state.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Driver
    {
        public static float FrameStep { get; set; } = 0.02f;
        public static bool EchoLog { get; set; }
        public static bool QuitRequested { get; set; }
        public static List<string> Log { get { return Debug.lines; } }
        public static List<string> Played { get { return AudioSource.InternalPlayed; } }
        public static string PrefsPath { get { return PlayerPrefs.Path; } set { PlayerPrefs.Path = value; } }
        public static int ScreenWidth { get { return Screen.width; } set { Screen.width = value; } }
        public static int ScreenHeight { get { return Screen.height; } set { Screen.height = value; } }

        public static void Reset()
        {
            Scene.Wipe();
            Time.Reset();
            FrameStep = 0.02f;
            Input.Clear();
            Debug.lines.Clear();
            PlayerPrefs.Path = null;
            Random.Seed(0);
            // Screen.width and Screen.height are plain settable numbers here, reset to 1024 by
            // 768, whereas in Unity they are read-only and report the actual window or display
            // size.
            Screen.width = 1024; Screen.height = 768; Screen.lockCursor = false; Screen.fullScreen = false; Shader.globalMaximumLOD = int.MaxValue;
            Application.loadedLevelName = "";
            QuitRequested = false;
            Physics.InternalReset();
            MediaClock.Reset();
            GUI.InternalReset();
            AudioSource.InternalPlayed.Clear();
        }

        public static void RegisterScene(string name, Action build) { Scene.scenes[name] = build; }

        public static void LoadScene(string name)
        {
            Action b;
            if (!Scene.scenes.TryGetValue(name, out b)) throw new ArgumentException("Scene '" + name + "' is not registered");
            Scene.pendingLevel = null;
            Scene.LoadNow(name, b);
        }

        public static void BuildScene(Action build) { Scene.LoadNow("", build); }

        public static void MarkPrefab(GameObject go)
        {
            Mark(go.transform);
            Scene.RefreshTree(go);
        }
        static void Mark(Transform t)
        {
            t.go.isPrefab = true;
            foreach (var c in t.children) Mark(c);
        }

        public static void Seed(int seed) { Random.Seed(seed); }

        /// <summary>
        /// Each frame is handed the fixed FrameStep, 0.02 seconds unless changed, whereas Unity's
        /// frame time follows real elapsed time.
        /// </summary>
        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Scene.Frame(FrameStep); }

        public static void SetAxis(string name, float value) { Input.SetAxis(name, value); }
        public static void Hold(string buttonOrKey, int frames) { Input.Hold(buttonOrKey, frames); }
        public static void Press(string buttonOrKey) { Input.Hold(buttonOrKey, 1); }
        public static void Click(string text) { GUI.pendingClick = text; }
        public static void TouchDown(int finger, float x, float y) { Touches.Down(finger, new Vector2(x, y)); }
        public static void TouchUp(int finger) { Touches.Up(finger); }
        public static string ScreenDump() { return GUI.InternalDump() + View(); }

        // The view: the active camera (the main one, else the last enabled), its enabled behaviours, fog, cursor and time scale.
        static string View()
        {
            Camera cam = Camera.main;
            if (cam == null) foreach (Camera c in Scene.LiveComponents<Camera>()) if (c.enabled) cam = c;
            StringBuilder sb = new StringBuilder("view ");
            if (cam == null) sb.Append("no camera");
            else sb.Append('"').Append(cam.name).Append("\" at ").Append(cam.transform.position).Append(" rot ").Append(cam.transform.eulerAngles)
                .Append(" fov ").Append(GUI.N(cam.fieldOfView)).Append(" behaviours [").Append(Behaviours(cam.gameObject)).Append(']');
            sb.Append(RenderSettings.fog ? " fog on " : " fog off ").Append(GUI.N(RenderSettings.fogDensity));
            sb.Append(Screen.lockCursor ? " cursor locked" : " cursor free").Append(" timeScale ").Append(GUI.N(Time.timeScale)).Append('\n');
            return sb.ToString();
        }

        // The editor's scene view: a block for each active object whose name contains text (its renderers, projector and lights too).
        public static string Look(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in Scene.Live())
            {
                if (!go.activeInHierarchy || !go.name.Contains(text)) continue;
                Transform t = go.transform;
                sb.Append('"').Append(go.name).Append("\"\n  position ").Append(t.position).Append(" rotation ").Append(t.eulerAngles).Append('\n');
                List<string> children = new List<string>();
                foreach (Transform c in t.children) if (c.go.activeSelf) children.Add(c.name);
                if (children.Count > 0) sb.Append("  children ").Append(string.Join(", ", children)).Append('\n');
                string behaviours = Behaviours(go);
                if (behaviours != "") sb.Append("  behaviours ").Append(behaviours).Append('\n');
                foreach (Component c in go.components)
                {
                    Animation anim = c as Animation;
                    if (anim != null)
                        foreach (AnimationState s in anim.states)
                            if (s.enabled) sb.Append("  animation ").Append(s.name).Append(" weight ").Append(GUI.N(s.weight)).Append('\n');
                    Renderer renderer = c as Renderer;
                    if (renderer != null)
                    {
                        sb.Append("  renderer ").Append(c.GetType().Name).Append(renderer.enabled ? "" : " off");
                        if (renderer.sharedMaterial != null && renderer.sharedMaterial.name != "") sb.Append(" material ").Append(renderer.sharedMaterial.name);
                        LineRenderer line = c as LineRenderer;
                        if (line != null && line.positions.Length > 0) sb.Append(" from ").Append(line.positions[0]).Append(" to ").Append(line.positions[line.positions.Length - 1]);
                        sb.Append('\n');
                    }
                    Projector projector = c as Projector;
                    if (projector != null) sb.Append("  projector size ").Append(GUI.N(projector.orthographicSize)).Append('\n');
                    Light light = c as Light;
                    if (light != null) sb.Append("  light ").Append(light.enabled ? "intensity " + GUI.N(light.intensity) + " color (" + GUI.N(light.color.r) + ", " + GUI.N(light.color.g) + ", " + GUI.N(light.color.b) + ")" : "off").Append('\n');
                    AudioSource source = c as AudioSource;
                    if (source != null && source.isPlaying) sb.Append("  audio ").Append(source.clip.name).Append('\n');
                }
            }
            return sb.Length > 0 ? sb.ToString() : "nothing named " + text + "\n";
        }

        // The inspector's context menu: calls the methods marked [ContextMenu(text)] on the loaded scene's components.
        public static int Menu(string text)
        {
            int called = 0;
            // Unity runs a context-menu item only on the component selected in the inspector; here
            // every live MonoBehaviour is searched, each method whose ContextMenu text matches
            // exactly is called, and the number of calls is returned.
            foreach (MonoBehaviour mb in Scene.LiveComponents<MonoBehaviour>())
                foreach (MethodInfo mi in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ContextMenu menu = (ContextMenu)Attribute.GetCustomAttribute(mi, typeof(ContextMenu));
                    if (menu != null && menu.name == text) { Scene.Call(mb, mi, null); called++; }
                }
            return called;
        }

        static string Behaviours(GameObject go)
        {
            List<string> names = new List<string>();
            foreach (Component c in go.components)
                if (c is MonoBehaviour && ((Behaviour)c).enabled && !c.destroyed) names.Add(c.GetType().Name);
            return string.Join(", ", names);
        }
    }
}
