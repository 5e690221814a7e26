// Stand-in for Unity's AudioClip and AudioSource (engine stand-in, not Unity's code): nothing is heard; playback state advances in real (unscaled) frame time and played clip names are recorded. The host may build clips with new AudioClip(name, length).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioClip : Object
    {
        float len;
        public AudioClip() { }
        public AudioClip(string name, float length) { this.name = name; len = length; }
        public float length { get { return len; } }
    }

    public sealed class AudioSource : Behaviour
    {
        internal static List<string> InternalPlayed = new List<string>();
        bool playing, paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; }
        public float pitch { get; set; }
        public bool loop { get; set; }
        public float time { get; set; }
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public bool playOnAwake { get; set; }

        public AudioSource() { volume = 1f; pitch = 1f; minDistance = 1f; maxDistance = 500f; playOnAwake = true; }

        public bool isPlaying { get { return playing && !paused && clip != null; } }

        bool CanPlay()
        {
            if (enabled && gameObject != null && gameObject.activeInHierarchy && !gameObject.isPrefab) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        public void Play()
        {
            if (!CanPlay()) return;
            if (clip == null) { playing = false; return; }
            if (!(playing && paused)) time = 0f;
            playing = true; paused = false;
            InternalPlayed.Add(clip.name);
        }
        public void Stop() { playing = false; paused = false; time = 0f; }
        public void Pause() { if (playing) paused = true; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        /// <summary>
        /// volumeScale is ignored here, and the clip is only recorded by name. Unity plays the
        /// one-shot at the source's volume scaled by volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !CanPlay()) return;
            InternalPlayed.Add(clip.name);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource s = go.AddComponent<AudioSource>();
            s.playOnAwake = false; s.clip = clip; s.volume = volume;
            s.Play();
            Object.Destroy(go, clip.length);
        }

        internal void Advance(float realDt)
        {
            if (!isPlaying) return;
            time += realDt * Mathf.Abs(pitch);
            float len = clip.length;
            if (time < len) return;
            if (loop && len > 0f) time %= len;
            else Stop();
        }

        internal override void OnActivated(bool on)
        {
            if (on) { if (playOnAwake && clip != null) Play(); }
            else Stop();
        }

        internal override void CopyFrom(Component src, System.Func<Object, Object> remap)
        {
            AudioSource a = (AudioSource)src;
            clip = a.clip; volume = a.volume; pitch = a.pitch; loop = a.loop; minDistance = a.minDistance;
            maxDistance = a.maxDistance; rolloffMode = a.rolloffMode; playOnAwake = a.playOnAwake;
        }
    }
}
