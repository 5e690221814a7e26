// Stand-in for Unity's physics (engine stand-in, not Unity's code): colliders and the character controller.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collider : Component
    {
        static int nextPid;
        internal readonly int pid = ++nextPid;
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal virtual Shape GetShape() { return Geo.Box(transform, Vector3.zero, Vector3.one); }

        internal bool Live { get { return this != null && enabled && gameObject.activeInHierarchy && !gameObject.isPrefab; } }

        /// <summary>
        /// The bounds are always built from the shape, even when the collider is disabled or its
        /// object is inactive; Unity gives an empty box in that case.
        /// </summary>
        public Bounds bounds { get { return Geo.BoundsOf(GetShape()); } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent) { Rigidbody rb = t.GetComponent<Rigidbody>(); if (rb != null) return rb; }
                return null;
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Bounds b = bounds; Vector3 lo = b.center - b.extents, hi = b.center + b.extents;
            return new Vector3(Math.Max(lo.x, Math.Min(hi.x, position.x)), Math.Max(lo.y, Math.Min(hi.y, position.y)), Math.Max(lo.z, Math.Min(hi.z, position.z)));
        }

        internal override void CopyFrom(Component src, Func<Object, Object> remap)
        {
            Collider c = (Collider)src;
            enabled = c.enabled; isTrigger = c.isTrigger;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Shape GetShape() { return Geo.Box(transform, center, size); }
        internal override void CopyFrom(Component src, Func<Object, Object> remap)
        { base.CopyFrom(src, remap); BoxCollider c = (BoxCollider)src; center = c.center; size = c.size; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Shape GetShape()
        {
            Vector3 s = Geo.Abs(Geo.LossyScale(transform));
            Vector3 c = transform.position + transform.rotation * Geo.Mul(center, Geo.LossyScale(transform));
            return Geo.Capsule(c, Vector3.up, radius * Math.Max(s.x, Math.Max(s.y, s.z)), 0f);
        }
        internal override void CopyFrom(Component src, Func<Object, Object> remap)
        { base.CopyFrom(src, remap); SphereCollider c = (SphereCollider)src; center = c.center; radius = c.radius; }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>
        /// The capsule always lies along the object's local up axis, because this stub has no
        /// direction property; Unity's capsule has a direction property that can pick X, Y or Z,
        /// with Y as its default.
        /// </summary>
        internal override Shape GetShape()
        {
            Vector3 s = Geo.Abs(Geo.LossyScale(transform));
            Vector3 c = transform.position + transform.rotation * Geo.Mul(center, Geo.LossyScale(transform));
            float r = radius * Math.Max(s.x, s.z);
            return Geo.Capsule(c, transform.rotation * Vector3.up, r, Math.Max(height * s.y, 2f * r));
        }
        internal override void CopyFrom(Component src, Func<Object, Object> remap)
        { base.CopyFrom(src, remap); CapsuleCollider c = (CapsuleCollider)src; center = c.center; radius = c.radius; height = c.height; }
    }

    public class MeshCollider : Collider
    {
        internal Vector3 localCenter = Vector3.zero, localSize = Vector3.one;
        internal Bounds localBounds
        {
            get { Bounds b = new Bounds(); b.center = localCenter; b.size = localSize; return b; }
            set { localCenter = value.center; localSize = value.size; }
        }
        /// <summary>
        /// This collides as the box given by localCenter and localSize, not as a mesh; Unity's mesh
        /// collider takes its shape from the triangles of its sharedMesh.
        /// </summary>
        internal override Shape GetShape() { return Geo.Box(transform, localCenter, localSize); }
        internal override void CopyFrom(Component src, Func<Object, Object> remap)
        { base.CopyFrom(src, remap); MeshCollider c = (MeshCollider)src; localCenter = c.localCenter; localSize = c.localSize; }
    }

    /// <summary>
    /// This stub has no skinWidth or minMoveDistance, which Unity's controller has.
    /// </summary>
    public sealed class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public bool detectCollisions { get; set; } = true;
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        public bool isGrounded { get { return (collisionFlags & CollisionFlags.Below) != 0; } }

        internal override Shape GetShape() { return ShapeAt(transform.position); }

        // An upright capsule, whatever the rotation of the object.
        Shape ShapeAt(Vector3 pos)
        {
            Vector3 s = Geo.Abs(Geo.LossyScale(transform));
            float r = radius * Math.Max(s.x, s.z);
            return Geo.Capsule(pos + transform.rotation * Geo.Mul(center, s), Vector3.up, r, Math.Max(height * s.y, 2f * r));
        }

        Vector3 moveMotion;
        float feetY, cosLimit;

        // Walking moves go up by stepOffset, across, then down (stopping on what is below), so low steps are climbed.
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position, pos = start, side = new Vector3(motion.x, 0f, motion.z);
            Shape s0 = ShapeAt(start);
            moveMotion = motion; feetY = s0.a.y - s0.r; cosLimit = (float)Math.Cos(slopeLimit * Math.PI / 180.0);
            Bounds b0 = Geo.BoundsOf(s0);
            List<Solid> obst = Physics.Obstacles(Physics.LiveColliders(), transform, null, new List<Collider> { this }, Geo.Union(b0, b0, motion.magnitude + stepOffset + 0.1f));
            List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
            CollisionFlags f = CollisionFlags.None;
            bool steep = true;
            if (motion.y <= 0f && stepOffset > 0f && side.sqrMagnitude > 1e-10f)
            {
                Slide(ref pos, new Vector3(0f, stepOffset, 0f), obst, null, false);
                float rise = pos.y - start.y;
                f = Slide(ref pos, side, obst, hits, false);
                f |= Slide(ref pos, new Vector3(0f, motion.y - rise, 0f), obst, hits, true);
                steep = (f & CollisionFlags.Above) != 0;
            }
            if (steep) { pos = start; hits.Clear(); f = Slide(ref pos, motion, obst, hits, false); }
            if (motion == Vector3.zero)
            {
                // Standing still: report what the capsule touches, without moving or hit callbacks.
                s0.r += 0.01f;
                foreach (Solid o in obst)
                {
                    Vector3 cn, cp; float cd;
                    if (Geo.Penetrate(s0, o.s, out cn, out cd, out cp)) f |= Flag(cn);
                }
            }
            transform.position = pos;
            collisionFlags = f;
            foreach (ControllerColliderHit h in hits) Messages.Send(gameObject, "OnControllerColliderHit", h, true); // velocity is still the last move's here
            float dt = Time.deltaTime;
            velocity = pos == start || dt <= 0f ? Vector3.zero : (pos - start) / dt;
            if (detectCollisions && Live) Physics.UpdateTriggers(this);
            return f;
        }

        static CollisionFlags Flag(Vector3 n) { return n.y > 0.01f ? CollisionFlags.Below : n.y < -0.01f ? CollisionFlags.Above : CollisionFlags.Sides; }

        bool Walkable(Solid o, Vector3 n) { return n.y >= cosLimit || (n.y > 0.01f && o.b.center.y + o.b.extents.y - feetY <= stepOffset); }

        // Collide-and-slide in small sub-steps, pushing the capsule out of what it enters; walkable contacts first,
        // too steep ones push sideways only, and on a move without a sideways part walkable ones push straight up.
        // A drop stops on the first thing below; landing on a steep one reports Above.
        CollisionFlags Slide(ref Vector3 pos, Vector3 motion, List<Solid> obst, List<ControllerColliderHit> hits, bool drop)
        {
            CollisionFlags f = CollisionFlags.None;
            float len = motion.magnitude;
            if (len < 1e-7f) return f;
            int n = Math.Min(200, Math.Max(1, (int)Math.Ceiling(len / Math.Max(ShapeAt(pos).r * 0.5f, 0.01f))));
            Vector3 step = motion / n;
            for (int i = 0; i < n; i++)
            {
                pos += step;
                for (int iter = 0; iter < 6; iter++)
                {
                    Shape s = ShapeAt(pos);
                    Collider hitCol = null; Vector3 hn = Vector3.zero, hp = Vector3.zero; float hd = 1e-6f; bool walk = false;
                    foreach (Solid o in obst)
                    {
                        Vector3 cn, cp; float cd;
                        if (!Geo.Penetrate(s, o.s, out cn, out cd, out cp) || cd <= 1e-6f) continue;
                        bool w = Walkable(o, cn);
                        if ((w && !walk) || (w == walk && cd > hd)) { hitCol = o.c; hn = cn; hd = cd; hp = cp; walk = w; }
                    }
                    if (hitCol == null) break;
                    if (hits != null && !hits.Exists(h => ReferenceEquals(h.col, hitCol)))
                        hits.Add(new ControllerColliderHit { cc = this, col = hitCol, p = hp, n = hn, dir = motion.normalized, len = moveMotion.magnitude }); // dir: this pass's (up, side or down), as PhysX reports it
                    f |= Flag(hn);
                    if (drop && hn.y > 0.01f)
                    {
                        pos.y += hd / hn.y;
                        return walk ? f : f | CollisionFlags.Above;
                    }
                    Vector3 push = hn; float dist = hd;
                    if (hn.y > 0.01f && !walk)
                    {
                        push = new Vector3(hn.x, 0f, hn.z).normalized;
                        dist = hd / Geo.Dot(hn, push);
                    }
                    else if (hn.y > 0.01f && motion.x == 0f && motion.z == 0f)
                    {
                        push = Vector3.up;
                        dist = hd / hn.y;
                    }
                    pos += push * dist;
                    float into = Geo.Dot(step, push);
                    if (into < 0f) step -= push * into;
                }
            }
            return f;
        }

        internal override void CopyFrom(Component src, Func<Object, Object> remap)
        {
            base.CopyFrom(src, remap);
            CharacterController c = (CharacterController)src;
            center = c.center; radius = c.radius; height = c.height; slopeLimit = c.slopeLimit; stepOffset = c.stepOffset;
            detectCollisions = c.detectCollisions;
        }
    }

    public class ControllerColliderHit
    {
        internal CharacterController cc;
        internal Collider col;
        internal Vector3 p, n, dir;
        internal float len;
        public CharacterController controller { get { return cc; } }
        public Collider collider { get { return col; } }
        public Rigidbody rigidbody { get { return col.attachedRigidbody; } }
        public GameObject gameObject { get { return col.gameObject; } }
        public Transform transform { get { return col.transform; } }
        public Vector3 point { get { return p; } }
        public Vector3 normal { get { return n; } }
        public Vector3 moveDirection { get { return dir; } }
        public float moveLength { get { return len; } }
    }
}
