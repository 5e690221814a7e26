// Stand-in for Unity's Camera (engine stand-in, not Unity's code): a plain perspective projection from the transform; nothing is rendered.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// The near plane is fixed at 0.3, and there is no far plane or orthographic mode. Unity's
        /// Camera lets nearClipPlane, farClipPlane and orthographic be set.
        /// </summary>
        const float Near = 0.3f;
        public float fieldOfView { get; set; }
        public Camera() { fieldOfView = 60f; }

        public static Camera main
        {
            get
            {
                foreach (Camera c in Scene.LiveComponents<Camera>())
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        float Aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }
        float TanHalf { get { return (float)System.Math.Tan(fieldOfView * 0.5 * System.Math.PI / 180.0); } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = l.z;
            float d = System.Math.Abs(z) < 1e-6f ? 1e-6f : z;
            return new Vector3(0.5f + 0.5f * l.x / (d * TanHalf * Aspect), 0.5f + 0.5f * l.y / (d * TanHalf), z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float z = position.z;
            Vector3 l = new Vector3((position.x - 0.5f) * 2f * TanHalf * Aspect * z, (position.y - 0.5f) * 2f * TanHalf * z, z);
            return transform.position + transform.rotation * l;
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 p = ViewportToWorldPoint(new Vector3(position.x, position.y, Near));
            return new Ray(p, (p - transform.position).normalized);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0f));
        }

        internal bool InView(Vector3 world)
        {
            Vector3 v = WorldToViewportPoint(world);
            return v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
        }

        internal override void CopyFrom(Component src, System.Func<Object, Object> remap)
        {
            fieldOfView = ((Camera)src).fieldOfView;
        }
    }
}
