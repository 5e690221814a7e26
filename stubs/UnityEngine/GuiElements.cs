// Stand-in for Unity's GUIElement, GUIText and GUITexture (engine stand-in, not Unity's code): state only; the screen dump lists the enabled ones.
namespace UnityEngine
{
    public class GUIElement : Behaviour { }

    public sealed class GUIText : GUIElement
    {
        Material mat;
        bool matSet;
        public string text { get; set; }
        public GUIText() { text = ""; }
        // like Unity's default font material when none is assigned
        public Material material
        {
            get { if (!matSet) { matSet = true; mat = new Material(); mat.name = "Font Material"; } return mat; }
            set { mat = value; matSet = true; }
        }
        internal override void CopyFrom(Component src, System.Func<Object, Object> remap)
        {
            GUIText g = (GUIText)src; text = g.text; mat = g.mat; matSet = g.matSet;
        }
    }

    public sealed class GUITexture : GUIElement
    {
        public Texture texture { get; set; }
        public Rect pixelInset { get; set; }
        public Color color { get; set; }
        public GUITexture() { color = new Color(0.5f, 0.5f, 0.5f, 0.5f); }
        internal override void CopyFrom(Component src, System.Func<Object, Object> remap)
        {
            GUITexture g = (GUITexture)src; texture = g.texture; pixelInset = g.pixelInset; color = g.color;
        }
    }
}
