// Stand-in host entry point (not part of Unity's API): registers and builds scenes, feeds input, steps frames and reads back state.
using System;
using System.Collections.Generic;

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

        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Scene.Frame(FrameStep); }

        public static void SetAxis(string name, float value) { Input.SetAxis(name, value); }
        public static void Hold(string buttonOrKey, int frames) { Input.Hold(buttonOrKey, frames); }
        public static void Press(string buttonOrKey) { Input.Hold(buttonOrKey, 1); }
        public static void Click(string text) { GUI.pendingClick = text; }
        public static void TouchDown(int finger, float x, float y) { Touches.Down(finger, new Vector2(x, y)); }
        public static void TouchUp(int finger) { Touches.Up(finger); }
        public static string ScreenDump() { return GUI.InternalDump(); }
    }
}
