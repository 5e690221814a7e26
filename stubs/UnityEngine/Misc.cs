// Stand-in for Unity's Debug, Random, Screen, Resolution, Application, SendMessageOptions and script attributes
// (engine stand-in, not Unity's code).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute { internal readonly string name; public ContextMenu(string name) { this.name = name; } }

    public sealed class Debug
    {
        internal static readonly List<string> lines = new List<string>();
        internal static void Write(string s)
        {
            lines.Add(s);
            if (Driver.EchoLog) Console.WriteLine(s);
        }
        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Write("Warning: " + (message == null ? "Null" : message.ToString())); }
        public static void LogError(object message) { Write("Error: " + (message == null ? "Null" : message.ToString())); }
        /// <summary>
        /// These draw nothing. Unity shows the line or ray in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public sealed class Random
    {
        /// <summary>
        /// The generator starts from the fixed seed 0, so values repeat from run to run unless Seed
        /// is called. Unity seeds its generator differently on each start.
        /// </summary>
        static System.Random rng = new System.Random(0);
        internal static void Seed(int seed) { rng = new System.Random(seed); }
        static float Unit() { return rng.Next(0, 16777217) / 16777216f; }

        public static float value { get { return Unit(); } }
        public static float Range(float min, float max) { return min + (max - min) * Unit(); }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    float m = v.sqrMagnitude;
                    if (m > 1e-4f && m <= 1f) return v / (float)Math.Sqrt(m);
                }
            }
        }
    }

    public struct Resolution { public int width, height, refreshRate; }

    public sealed class Screen
    {
        public static int width { get; internal set; } = 1024;
        public static int height { get; internal set; } = 768;
        public static bool lockCursor { get; set; }
        public static bool fullScreen { get; set; }
        // The desktop's resolution (fixed in the stand-in).
        public static Resolution currentResolution { get { Resolution r; r.width = 1920; r.height = 1080; r.refreshRate = 60; return r; } }
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
    }

    public sealed class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static bool isLoadingLevel { get { return Scene.pendingLevel != null; } }
        public static void LoadLevel(string name)
        {
            if (name == null || !Scene.scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it is not registered"); return; }
            Scene.pendingLevel = name;
        }
        public static float GetStreamProgressForLevel(string levelName) { return levelName != null && Scene.scenes.ContainsKey(levelName) ? 1f : 0f; }
        public static bool CanStreamedLevelBeLoaded(string levelName) { return levelName != null && Scene.scenes.ContainsKey(levelName); }
        public static void Quit() { Driver.QuitRequested = true; }
    }
}
