// Stand-in for Unity's per-frame animation, audio and visibility update (engine stand-in, not Unity's code): called by the driver after LateUpdate.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class MediaClock
    {
        static List<Renderer> visible = new List<Renderer>();

        internal static void Advance(float dt)
        {
            float real = Driver.FrameStep;
            foreach (Animation a in new List<Animation>(Scene.LiveComponents<Animation>()))
                if (a.enabled) a.Advance(dt);
            foreach (AudioSource s in new List<AudioSource>(Scene.LiveComponents<AudioSource>()))
                if (s.enabled) s.Advance(real);
            foreach (MovieTexture m in MovieTexture.Playing.ToArray()) m.Advance(real);
            UpdateVisibility();
        }

        static void UpdateVisibility()
        {
            // Visibility here is judged only from Camera.main and from each renderer's transform
            // position. Unity sends OnBecameVisible and OnBecameInvisible when a renderer's bounds
            // come into or leave the view of any camera.
            Camera cam = Camera.main;
            List<Renderer> now = new List<Renderer>();
            foreach (Renderer r in Scene.LiveComponents<Renderer>())
                if (r.enabled && cam != null && cam.InView(r.transform.position)) now.Add(r);
            List<Renderer> before = visible;
            visible = now;
            HashSet<Renderer> nowSet = new HashSet<Renderer>(now), beforeSet = new HashSet<Renderer>(before);
            foreach (Renderer r in before)
                if (!nowSet.Contains(r) && r && r.gameObject.activeInHierarchy)
                    Messages.Send(r.gameObject, "OnBecameInvisible", null, false);
            foreach (Renderer r in now)
                if (!beforeSet.Contains(r) && r && r.gameObject.activeInHierarchy)
                    Messages.Send(r.gameObject, "OnBecameVisible", null, false);
        }

        internal static void Reset()
        {
            AudioSource.InternalPlayed.Clear();
            MovieTexture.Playing.Clear();
            visible = new List<Renderer>();
            RenderSettings.InternalReset();
            Gizmos.color = new Color(1f, 1f, 1f, 1f);
        }
    }
}
