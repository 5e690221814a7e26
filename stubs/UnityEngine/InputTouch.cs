// Stand-in for Unity's Touch and TouchPhase (engine stand-in, not Unity's code): finger touches that the driver sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        internal int id;
        internal Vector2 pos;
        internal TouchPhase ph;
        public int fingerId { get { return id; } }
        public Vector2 position { get { return pos; } }
        public TouchPhase phase { get { return ph; } }
    }

    // Touches in the order they began: Began on the first frame, Moved or Stationary while held,
    // Ended on the frame after the driver lifts the finger, then gone.
    internal static class Touches
    {
        internal static readonly List<Touch> list = new List<Touch>();

        static int Find(int finger) { return list.FindIndex(t => t.id == finger); }

        internal static void Down(int finger, Vector2 position)
        {
            int i = Find(finger);
            if (i < 0) { list.Add(new Touch { id = finger, pos = position, ph = TouchPhase.Began }); return; }
            Touch t = list[i];
            if (t.ph == TouchPhase.Ended) return;
            if (t.ph != TouchPhase.Began) t.ph = t.pos.x != position.x || t.pos.y != position.y ? TouchPhase.Moved : TouchPhase.Stationary;
            t.pos = position;
            list[i] = t;
        }

        internal static void Up(int finger)
        {
            int i = Find(finger);
            if (i < 0) return;
            Touch t = list[i];
            t.ph = TouchPhase.Ended;
            list[i] = t;
        }

        internal static void EndFrame()
        {
            list.RemoveAll(t => t.ph == TouchPhase.Ended || t.ph == TouchPhase.Canceled);
            for (int i = 0; i < list.Count; i++) { Touch t = list[i]; t.ph = TouchPhase.Stationary; list[i] = t; }
        }
    }
}
