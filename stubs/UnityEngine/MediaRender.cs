// Stand-in for Unity's rendering types (Light, Renderer, Material, Texture, Projector, ParticleEmitter, RenderSettings, Gizmos; engine stand-in, not Unity's code): state only, nothing is drawn. The host may build a MovieTexture with new MovieTexture(name, duration, audioClip).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; }
        public float intensity { get; set; }
        public float range { get; set; }
        public Light() { color = new Color(1f, 1f, 1f, 1f); intensity = 1f; range = 10f; }
        internal override void CopyFrom(Component src, System.Func<Object, Object> remap)
        {
            Light l = (Light)src; color = l.color; intensity = l.intensity; range = l.range;
        }
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Texture mainTexture { get; set; }
        public Material() { colors["_Color"] = new Color(1f, 1f, 1f, 1f); }
        public Material(Material source) { name = source.name; mainTexture = source.mainTexture; colors = new Dictionary<string, Color>(source.colors); }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        /// <summary>
        /// Colours that have been set, the "_Color" made by the constructor and "_MainTex" count as
        /// present. Unity answers from the properties of the material's shader.
        /// </summary>
        public bool HasProperty(string propertyName) { return colors.ContainsKey(propertyName) || propertyName == "_MainTex"; }
        public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f); }
        public void SetColor(string propertyName, Color color) { colors = new Dictionary<string, Color>(colors); colors[propertyName] = color; }
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        bool instanced;
        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { if (mats.Length == 0) mats = new Material[1]; else mats = (Material[])mats.Clone(); mats[0] = value; }
        }
        public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = value != null ? (Material[])value.Clone() : new Material[0]; instanced = false; } }
        public Material material
        {
            get { MakeInstances(); return sharedMaterial; }
            set { sharedMaterial = value; }
        }
        public Material[] materials { get { MakeInstances(); return (Material[])mats.Clone(); } set { sharedMaterials = value; instanced = true; } }

        void MakeInstances()
        {
            if (instanced) return;
            instanced = true;
            mats = (Material[])mats.Clone();
            for (int i = 0; i < mats.Length; i++)
                if (mats[i] != null) { Material m = new Material(mats[i]); m.name = mats[i].name + " (Instance)"; mats[i] = m; }
        }

        internal override void CopyFrom(Component src, System.Func<Object, Object> remap)
        {
            Renderer r = (Renderer)src;
            enabled = r.enabled; mats = (Material[])r.mats.Clone(); instanced = false;
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[2];
        public bool useWorldSpace { get; set; } = true;
        public void SetVertexCount(int count)
        {
            Vector3[] p = new Vector3[count < 0 ? 0 : count];
            for (int i = 0; i < p.Length && i < positions.Length; i++) p[i] = positions[i];
            positions = p;
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            positions[index] = position;
        }
        internal override void CopyFrom(Component src, System.Func<Object, Object> remap)
        {
            base.CopyFrom(src, remap);
            LineRenderer l = (LineRenderer)src; positions = (Vector3[])l.positions.Clone(); useWorldSpace = l.useWorldSpace;
        }
    }

    public sealed class Shader : Object
    {
        public static int globalMaximumLOD { get; set; } = int.MaxValue;
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            if (pixels == null) pixels = new Color[width * height];
            pixels[y * width + x] = color;
        }
        public Color GetPixel(int x, int y)
        {
            if (pixels == null || width <= 0 || height <= 0) return new Color(0f, 0f, 0f, 0f);
            // Out-of-range coordinates are always clamped here. Unity clamps or repeats them
            // according to the texture's wrap mode.
            x = x < 0 ? 0 : (x >= width ? width - 1 : x); y = y < 0 ? 0 : (y >= height ? height - 1 : y);
            return pixels[y * width + x];
        }
        public void Apply() { }
    }

    public sealed class MovieTexture : Texture
    {
        internal static List<MovieTexture> Playing = new List<MovieTexture>();
        float dur, t;
        AudioClip audio;
        bool playing;
        public MovieTexture() { }
        public MovieTexture(string name, float duration, AudioClip audioClip) { this.name = name; dur = duration; audio = audioClip; }
        public float duration { get { return dur; } }
        public AudioClip audioClip { get { return audio; } }
        public bool isPlaying { get { return playing; } }
        public void Play() { if (!playing) { playing = true; if (!Playing.Contains(this)) Playing.Add(this); } }
        public void Stop() { playing = false; t = 0f; Playing.Remove(this); }
        internal void Advance(float realDt)
        {
            t += realDt;
            if (dur > 0f && t >= dur) Stop();
        }
    }

    public sealed class Projector : Behaviour
    {
        public Material material { get; set; }
        public float orthographicSize { get; set; }
        public float orthoGraphicSize { get { return orthographicSize; } set { orthographicSize = value; } }
        public Projector() { orthographicSize = 2f; }
        internal override void CopyFrom(Component src, System.Func<Object, Object> remap)
        {
            Projector p = (Projector)src; material = p.material; orthographicSize = p.orthographicSize;
        }
    }

    public class ParticleEmitter : Component
    {
        internal int emitCalls;
        public bool emit { get; set; }
        public ParticleEmitter() { emit = true; }
        /// <summary>
        /// Only the number of calls is counted, and no particles are made. Unity's Emit spawns
        /// particles.
        /// </summary>
        public void Emit() { emitCalls++; }
        internal override void CopyFrom(Component src, System.Func<Object, Object> remap) { emit = ((ParticleEmitter)src).emit; }
    }

    public sealed class RenderSettings : Object
    {
        RenderSettings() { }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static Color ambientLight { get; set; }
        internal static void InternalReset()
        {
            fog = false; fogColor = new Color(0.5f, 0.5f, 0.5f, 1f); fogDensity = 0.01f; ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        }
        static RenderSettings() { InternalReset(); }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
