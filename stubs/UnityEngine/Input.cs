// Stand-in for Unity's Input and KeyCode (engine stand-in, not Unity's code): axes, buttons and keys set by the driver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps driver-set axes, buttons held for a count of frames, and this frame's presses;
    /// EndFrame clears the presses and the reset flag and counts the holds down.
    /// </summary>
    public enum KeyCode { Return = 13, Escape = 27 }

    public sealed class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<string, int> held = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> down = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static bool reset;

        public static float GetAxis(string axisName)
        {
            float v;
            // An axis that was never set gives 0 here, while Unity throws ArgumentException for an
            // axis missing from its input settings.
            return !reset && axisName != null && axes.TryGetValue(axisName, out v) ? v : 0f;
        }
        public static bool GetButton(string buttonName) { return !reset && buttonName != null && held.ContainsKey(buttonName); }
        public static bool GetButtonDown(string buttonName) { return !reset && buttonName != null && down.Contains(buttonName); }
        public static bool GetKey(string name) { return GetButton(name); }
        public static bool GetKeyDown(string name) { return GetButtonDown(name); }
        public static bool GetKeyDown(KeyCode key) { return GetButtonDown(KeyName(key)); }
        public static bool anyKeyDown { get { return !reset && down.Count > 0; } }
        public static int touchCount { get { return Touches.list.Count; } }
        public static Touch GetTouch(int index) { return Touches.list[index]; }
        public static void ResetInputAxes() { reset = true; }

        static string KeyName(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.Return: return "return";
                case KeyCode.Escape: return "escape";
                default: return key.ToString().ToLowerInvariant();
            }
        }

        internal static void SetAxis(string name, float value) { axes[name] = value; }
        internal static void Hold(string name, int frames)
        {
            if (frames <= 0) { held.Remove(name); return; }
            if (!held.ContainsKey(name)) down.Add(name);
            held[name] = frames;
        }
        internal static void EndFrame()
        {
            down.Clear();
            reset = false;
            Touches.EndFrame();
            foreach (var k in new List<string>(held.Keys)) { if (--held[k] <= 0) held.Remove(k); }
        }
        internal static void Clear() { axes.Clear(); held.Clear(); down.Clear(); reset = false; Touches.list.Clear(); }
    }
}
