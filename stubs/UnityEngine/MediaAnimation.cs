// Stand-in for Unity's Animation, AnimationState and AnimationClip (engine stand-in, not Unity's code): state only; the host may build clips with new AnimationClip(name, length).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Animation keeps named states holding time, speed, weight and fade progress. Play stops the
    /// other states on the same layer. CrossFade fades the enabled ones to zero and stops them
    /// there, while Blend only fades the named state. Advance steps fades, time and wrap for each
    /// state. Setting clip, or looking a state up, adds a state named after the default clip if
    /// none exists yet.
    /// </summary>
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    public sealed class AnimationClip : Object
    {
        float len;
        public AnimationClip() { }
        public AnimationClip(string name, float length) { this.name = name; len = length; }
        public float length { get { return len; } }
    }

    public sealed class AnimationState : TrackedReference
    {
        internal Animation owner;
        internal List<Transform> mixing = new List<Transform>();
        internal float fadeTarget, fadeSpeed;
        internal bool fading, stopAtZero;
        float w;
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float time { get; set; }
        public float speed { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool enabled { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float weight { get { return w; } set { w = value; fading = false; stopAtZero = false; } }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float normalizedTime { get { return length > 0 ? time / length : 0f; } set { time = value * length; } }
        internal AnimationState() { speed = 1f; }
        public void AddMixingTransform(Transform mix) { mixing.Add(mix); }
        /// <summary>
        /// recursive is ignored here; in Unity, passing false mixes only that transform and not its
        /// children.
        /// </summary>
        public void AddMixingTransform(Transform mix, bool recursive) { mixing.Add(mix); }

        internal void StopState() { enabled = false; time = 0f; w = 0f; fading = false; stopAtZero = false; }
        internal void StartState()
        {
            if (!enabled && length > 0f && time >= length) time = 0f;
            enabled = true;
        }
        internal void FadeTo(float target, float fadeLength, bool stop)
        {
            if (fadeLength <= 0f) { w = target; fading = false; if (stop && target <= 0f) StopState(); return; }
            fadeTarget = target; fadeSpeed = 1f / fadeLength; fading = true; stopAtZero = stop;
        }

        internal void Advance(float dt, WrapMode animWrap)
        {
            if (!enabled) return;
            if (fading)
            {
                float step = fadeSpeed * dt;
                if (Mathf.Abs(fadeTarget - w) <= step) { w = fadeTarget; fading = false; if (stopAtZero && w <= 0f) { StopState(); return; } }
                else w += w < fadeTarget ? step : -step;
            }
            time += dt * speed;
            WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : animWrap;
            float len = length;
            if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
            {
                if (len > 0f) { time %= len; if (time < 0f) time += len; }
            }
            else if (mode == WrapMode.ClampForever)
            {
                if (time > len) time = len; else if (time < 0f) time = 0f;
            }
            else if ((speed >= 0f && time >= len) || (speed < 0f && time <= 0f))
            {
                // a finished Once state stops; its time stays at the end until it is played again
                time = speed >= 0f ? len : 0f;
                // Unity rewinds a finished Once clip to its start; here the rewind happens only in
                // StartState, when the state is played again.
                enabled = false; w = 0f; fading = false; stopAtZero = false;
            }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        internal readonly List<AnimationState> states = new List<AnimationState>();
        WrapMode wrap = WrapMode.Default;
        AnimationClip defaultClip;
        public AnimationClip clip { get { return defaultClip; } set { defaultClip = value; EnsureDefault(); } }
        public bool playAutomatically = true;
        public WrapMode wrapMode { get { return wrap; } set { wrap = value; foreach (AnimationState s in states) s.wrapMode = value; } }

        void EnsureDefault()
        {
            if (clip == null) return;
            foreach (AnimationState s in states) if (s.name == clip.name) return;
            AddState(clip, clip.name);
        }
        AnimationState AddState(AnimationClip c, string n)
        {
            AnimationState s = new AnimationState();
            s.owner = this; s.clip = c; s.name = n; s.wrapMode = wrap;
            states.Add(s);
            return s;
        }
        AnimationState Find(string n)
        {
            EnsureDefault();
            foreach (AnimationState s in states) if (s.name == n) return s;
            return null;
        }
        AnimationState Require(string n)
        {
            AnimationState s = Find(n);
            if (s == null) Debug.LogWarning("The animation state " + n + " could not be played because it couldn't be found!");
            return s;
        }

        public AnimationState this[string name] { get { return Find(name); } }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) { Debug.LogError("AddClip: the clip is null"); return; }
            foreach (AnimationState s in states) if (s.name == newName) { s.clip = clip; return; }
            AddState(clip, newName);
        }

        public bool isPlaying { get { EnsureDefault(); foreach (AnimationState s in states) if (s.enabled) return true; return false; } }
        public bool IsPlaying(string name) { AnimationState s = Find(name); return s != null && s.enabled; }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation)
        {
            AnimationState s = Require(animation);
            if (s == null) return false;
            foreach (AnimationState o in states) if (o != s && o.layer == s.layer) o.StopState();
            s.StartState();
            s.weight = 1f;
            return true;
        }

        public void CrossFade(string animation) { CrossFade(animation, 0.3f); }
        public void CrossFade(string animation, float fadeLength)
        {
            AnimationState s = Require(animation);
            if (s == null) return;
            foreach (AnimationState o in states)
                if (o != s && o.layer == s.layer && o.enabled) o.FadeTo(0f, fadeLength, true);
            s.StartState();
            s.FadeTo(1f, fadeLength, false);
        }

        public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
        public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState s = Require(animation);
            if (s == null) return;
            s.StartState();
            s.FadeTo(targetWeight, fadeLength, false);
        }

        public void Stop() { foreach (AnimationState s in states) s.StopState(); }
        public void Stop(string name) { AnimationState s = Find(name); if (s != null) s.StopState(); }
        /// <summary>
        /// Sample does nothing here, while Unity's Sample writes the current animation pose into
        /// the transforms.
        /// </summary>
        public void Sample() { }

        public IEnumerator GetEnumerator() { EnsureDefault(); return new List<AnimationState>(states).GetEnumerator(); }

        internal void Advance(float dt)
        {
            foreach (AnimationState s in states.ToArray()) s.Advance(dt, wrap);
        }

        internal override void OnActivated(bool on)
        {
            if (on && playAutomatically && clip != null) Play();
        }

        internal override void CopyFrom(Component src, System.Func<Object, Object> remap)
        {
            Animation a = (Animation)src;
            clip = a.clip; playAutomatically = a.playAutomatically; wrap = a.wrap;
            states.Clear();
            foreach (AnimationState o in a.states)
            {
                AnimationState s = AddState(o.clip, o.name);
                s.time = o.time; s.speed = o.speed; s.layer = o.layer; s.wrapMode = o.wrapMode; s.enabled = o.enabled;
                s.blendMode = o.blendMode; s.weight = o.weight;
                foreach (Transform t in o.mixing) s.mixing.Add(remap(t) as Transform);
            }
        }
    }
}
