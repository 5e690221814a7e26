// Stand-in for Unity's physics (engine stand-in, not Unity's code): rigidbodies and collision reports.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct ContactPoint
    {
        internal Vector3 p, n;
        public Vector3 point { get { return p; } }
        public Vector3 normal { get { return n; } }
    }

    public class Collision
    {
        internal Collider col;
        internal Vector3 rv;
        internal ContactPoint[] cps;
        public Vector3 relativeVelocity { get { return rv; } }
        public Collider collider { get { return col; } }
        public Rigidbody rigidbody { get { return col.attachedRigidbody; } }
        public GameObject gameObject { get { return col.gameObject; } }
        public Transform transform { get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : col.transform; } }
        public ContactPoint[] contacts { get { return cps; } }
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        Vector3 force, accel, torque;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: this.force += force; break;
                case ForceMode.Acceleration: accel += force; break;
                case ForceMode.Impulse: velocity += force / Math.Max(mass, 1e-6f); break;
                default: velocity += force; break;
            }
        }

        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            Vector3 t = transform.rotation * new Vector3(x, y, z);
            switch (mode)
            {
                // Torque here is scaled by mass alone; Unity divides torque by the body's inertia
                // tensor, so the spin it gains also depends on the body's shape.
                case ForceMode.Force: torque += t / Math.Max(mass, 1e-6f); break;
                case ForceMode.Acceleration: torque += t; break;
                case ForceMode.Impulse: angularVelocity += t / Math.Max(mass, 1e-6f); break;
                default: angularVelocity += t; break;
            }
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 from = explosionPosition - new Vector3(0f, upwardsModifier, 0f);
            Vector3 d = transform.position - from;
            float dist = (transform.position - explosionPosition).magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float k = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce((d.sqrMagnitude > 1e-12f ? d.normalized : Vector3.up) * explosionForce * k, mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint)
        { return velocity + Geo.Cross(angularVelocity, worldPoint - transform.position); }

        internal void Step(float dt, List<Collider> all, Dictionary<long, Physics.Contact> contacts)
        {
            Vector3 f = force, a = accel, tq = torque, pre = velocity; // contacts report the velocity before this step, so a resting body reports none
            force = accel = torque = Vector3.zero;
            if (isKinematic) return;
            Vector3 v = velocity + (a + f / Math.Max(mass, 1e-6f)) * dt;
            if (useGravity) v += Physics.gravity * dt;
            velocity = v * Math.Max(0f, Math.Min(1f, 1f - drag * dt));
            Vector3 w = (angularVelocity + tq * dt) * Math.Max(0f, Math.Min(1f, 1f - angularDrag * dt));
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            angularVelocity = w;

            List<Collider> own = new List<Collider>();
            foreach (Collider c in all) if (!c.isTrigger && c.attachedRigidbody == this) own.Add(c);
            Vector3 move = velocity * dt;
            List<Solid> obst = new List<Solid>();
            float minExt = float.MaxValue;
            if (own.Count > 0)
            {
                Bounds area = own[0].bounds;
                foreach (Collider c in own) { area = Geo.Union(area, c.bounds, 0f); minExt = Math.Min(minExt, Geo.MinExtent(c.GetShape())); }
                obst = Physics.Obstacles(all, transform, this, own, Geo.Union(area, area, move.magnitude + 0.1f));
            }
            int n = obst.Count == 0 ? 1 : Math.Min(100, Math.Max(1, (int)Math.Ceiling(move.magnitude / Math.Max(minExt * 0.5f, 0.01f))));
            Vector3 step = move / n;
            for (int i = 0; i < n; i++)
            {
                transform.position += step;
                for (int iter = 0; iter < 4 && obst.Count > 0; iter++)
                {
                    Collider mine = null, other = null; Vector3 hn = Vector3.zero, hp = Vector3.zero; float hd = 1e-6f;
                    foreach (Collider o in own)
                    {
                        Shape s = o.GetShape();
                        foreach (Solid ob in obst)
                        {
                            Vector3 cn, cp; float cd;
                            if (Geo.Penetrate(s, ob.s, out cn, out cd, out cp) && cd > hd)
                            { mine = o; other = ob.c; hn = cn; hd = cd; hp = cp; }
                        }
                    }
                    if (mine == null) break;
                    transform.position += hn * hd;
                    float vn = Geo.Dot(velocity, hn), sn = Geo.Dot(step, hn);
                    // Only the part of the velocity that goes into the surface is removed, so
                    // there is no friction and no bounce; Unity's default physics material applies
                    // friction to sliding bodies.
                    if (vn < 0f) velocity -= hn * vn;
                    if (sn < 0f) step -= hn * sn;
                    Rigidbody orb = other.attachedRigidbody;
                    Physics.AddContact(contacts, mine, other, hp, hn, pre - (orb != null ? orb.velocity : Vector3.zero));
                }
            }
            float ang = angularVelocity.magnitude;
            if (ang > 1e-9f) transform.rotation = Quaternion.AngleAxis(ang * dt * 57.29578f, angularVelocity / ang) * transform.rotation;
        }

        internal override void CopyFrom(Component src, Func<Object, Object> remap)
        {
            Rigidbody r = (Rigidbody)src;
            velocity = r.velocity; angularVelocity = r.angularVelocity; mass = r.mass; drag = r.drag; angularDrag = r.angularDrag;
            maxAngularVelocity = r.maxAngularVelocity; useGravity = r.useGravity; isKinematic = r.isKinematic;
        }
    }
}
