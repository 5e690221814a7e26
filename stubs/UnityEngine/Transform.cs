// Stand-in for Unity's Transform (engine stand-in, not Unity's code): keeps the pose and the hierarchy for the scripts.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp;
        internal Quaternion lr;
        internal Vector3 ls;
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        internal Transform() { lr = Quaternion.identity; ls = Vector3.one; }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }

        public Vector3 position
        {
            get { return (object)parentT == null ? lp : parentT.TransformPoint(lp); }
            set { lp = (object)parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return (object)parentT == null ? lr : Mul(parentT.rotation, lr); }
            set { lr = (object)parentT == null ? value : Mul(Quaternion.Inverse(parentT.rotation), value); }
        }
        /// <summary>
        /// Internal here, whereas Unity exposes lossyScale as a public read-only property.
        /// </summary>
        internal Vector3 lossyScale { get { return (object)parentT == null ? ls : Scale(parentT.lossyScale, ls); } }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Transform parent { get { return parentT; } set { SetParent(value); } }
        public Transform root { get { var t = this; while ((object)t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        /// <summary>
        /// Internal here. Unity's public SetParent also takes a worldPositionStays flag, while this
        /// one always keeps the world position, rotation and scale, as Unity's parent setter does.
        /// </summary>
        internal void SetParent(Transform p)
        {
            if (ReferenceEquals(p, parentT)) return;
            for (var t = p; (object)t != null; t = t.parentT) if (ReferenceEquals(t, this)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if ((object)parentT != null) parentT.children.Remove(this);
            parentT = p;
            if ((object)p != null) p.children.Add(this);
            position = wp;
            rotation = wr;
            ls = (object)p == null ? ws : Div(ws, p.lossyScale);
            if ((object)go != null) Scene.RefreshTree(go);
        }

        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null); }

        public Transform Find(string name)
        {
            if (name == null) return null;
            var t = this;
            foreach (var part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.children) if (c.go.name == part) { next = c; break; }
                if ((object)next == null) return null;
                t = next;
            }
            return t;
        }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return Div(Quaternion.Inverse(rotation) * (p - position), lossyScale); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 TransformDirection(float x, float y, float z) { return rotation * new Vector3(x, y, z); }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void Translate(Vector3 translation) { position = position + TransformDirection(translation); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { lr = Mul(lr, Quaternion.Euler(xAngle, yAngle, zAngle)); }
        public void Rotate(Vector3 axis, float angle) { lr = Mul(lr, Quaternion.AngleAxis(angle, axis)); }
        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
        internal static Quaternion Mul(Quaternion a, Quaternion b)
        {
            var q = new Quaternion();
            q.w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z;
            q.x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y;
            q.y = a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z;
            q.z = a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x;
            return q;
        }
    }
}
