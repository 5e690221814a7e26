// Stand-in for Unity's physics (engine stand-in, not Unity's code): queries, shape tests and the fixed step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider col;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return col; } }
        public Rigidbody rigidbody { get { return col != null ? col.attachedRigidbody : null; } }
        public Transform transform { get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : (col != null ? col.transform : null); } }
    }

    public sealed class Physics
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static readonly HashSet<long> ignored = new HashSet<long>();
        static Dictionary<long, Collider[]> triggerPairs = new Dictionary<long, Collider[]>();
        static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();

        internal class Contact { public Collider body, other; public Vector3 point, normal, relVel; }

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        { RaycastHit h; return Raycast(origin, direction, out h, distance, layerMask); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> all = Cast(origin, direction, distance, layerMask, true);
            hitInfo = all.Count > 0 ? all[0] : new RaycastHit();
            return all.Count > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        { return Cast(origin, direction, distance, layerMask, false).ToArray(); }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        { RaycastHit h; return Linecast(start, end, out h, layerMask); }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        { Vector3 d = end - start; return Raycast(start, d, out hitInfo, d.magnitude, layerMask); }

        // Like Unity 3, this tests the colliders' world bounds against the sphere.
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> res = new List<Collider>();
            foreach (Collider c in LiveColliders())
            {
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if ((c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius) res.Add(c);
            }
            return res.ToArray();
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) return;
            if (ignore) ignored.Add(Key(collider1, collider2)); else ignored.Remove(Key(collider1, collider2));
        }

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float distance, int mask, bool nearestOnly)
        {
            List<RaycastHit> res = new List<RaycastHit>();
            float len = direction.magnitude;
            if (len < 1e-9f || distance < 0f) return res;
            Vector3 d = direction / len;
            foreach (Collider c in LiveColliders())
            {
                if (((1 << c.gameObject.layer) & mask) == 0) continue;
                float t; Vector3 n;
                if (!Geo.RayShape(c.GetShape(), origin, d, out t, out n) || t > distance) continue;
                RaycastHit h = new RaycastHit { col = c, point = origin + d * t, normal = n, distance = t };
                if (nearestOnly && res.Count > 0) { if (t < res[0].distance) res[0] = h; }
                else res.Add(h);
            }
            res.Sort((a, b) => a.distance.CompareTo(b.distance));
            return res;
        }

        internal static long Key(Collider a, Collider b)
        { long x = Math.Min(a.pid, b.pid), y = Math.Max(a.pid, b.pid); return (x << 32) | y; }

        internal static bool Ignored(Collider a, Collider b) { return ignored.Contains(Key(a, b)); }

        internal static List<Collider> LiveColliders()
        {
            List<Collider> res = new List<Collider>();
            foreach (Collider c in Scene.LiveComponents<Collider>()) if (c.enabled) res.Add(c);
            return res;
        }

        internal static bool IsUnder(Transform t, Transform root)
        { for (; t != null; t = t.parent) if (t == root) return true; return false; }

        // Solid colliders near a mover that it collides with: not its own hierarchy, not ignored, not switched-off controllers.
        internal static List<Solid> Obstacles(List<Collider> all, Transform self, Rigidbody body, List<Collider> own, Bounds area)
        {
            List<Solid> res = new List<Solid>();
            foreach (Collider c in all)
            {
                if (c.isTrigger || IsUnder(c.transform, self)) continue;
                Shape s = c.GetShape();
                Bounds b = Geo.BoundsOf(s);
                if (!Geo.Overlap(b, area) || (body != null && c.attachedRigidbody == body)) continue;
                CharacterController cc = c as CharacterController;
                if (cc != null && !cc.detectCollisions) continue;
                bool skip = false;
                foreach (Collider o in own) if (Ignored(o, c)) skip = true;
                if (!skip) res.Add(new Solid { c = c, s = s, b = b });
            }
            return res;
        }

        static bool IsBody(Collider c)
        { return c.attachedRigidbody != null || c is CharacterController; }

        static bool TriggerPair(Collider a, Collider b)
        {
            if (a.gameObject == b.gameObject || !(IsBody(a) || IsBody(b)) || Ignored(a, b)) return false;
            Rigidbody ra = a.attachedRigidbody;
            if (ra != null && ra == b.attachedRigidbody) return false;
            CharacterController ca = a as CharacterController, cb = b as CharacterController;
            return !(ca != null && !ca.detectCollisions) && !(cb != null && !cb.detectCollisions);
        }

        internal static void Notify(Collider c, string msg, object arg)
        {
            if (c == null || !c.gameObject.activeInHierarchy) return;
            GameObject go = c.gameObject;
            Messages.Send(go, msg, arg, true);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != go) Messages.Send(rb.gameObject, msg, arg, true);
        }

        // Recomputes trigger overlaps (all of them, or only those of one collider after a Move) and sends the messages.
        internal static void UpdateTriggers(Collider only)
        {
            List<Collider> cols = LiveColliders();
            Shape[] sh = new Shape[cols.Count];
            Bounds[] bd = new Bounds[cols.Count];
            for (int i = 0; i < cols.Count; i++) { sh[i] = cols[i].GetShape(); bd[i] = Geo.BoundsOf(sh[i]); }
            Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (!a.isTrigger && !b.isTrigger || !Geo.Overlap(bd[i], bd[j])) continue;
                    if (only != null && !ReferenceEquals(a, only) && !ReferenceEquals(b, only)) continue;
                    Vector3 n, p; float depth;
                    if (TriggerPair(a, b) && Geo.Penetrate(sh[i], sh[j], out n, out depth, out p))
                        now[Key(a, b)] = new[] { a, b };
                }
            List<KeyValuePair<string, Collider[]>> events = new List<KeyValuePair<string, Collider[]>>();
            foreach (KeyValuePair<long, Collider[]> kv in now)
            {
                if (!triggerPairs.ContainsKey(kv.Key)) events.Add(new KeyValuePair<string, Collider[]>("OnTriggerEnter", kv.Value));
                else if (only == null) events.Add(new KeyValuePair<string, Collider[]>("OnTriggerStay", kv.Value));
            }
            foreach (KeyValuePair<long, Collider[]> kv in new List<KeyValuePair<long, Collider[]>>(triggerPairs))
            {
                Collider a = kv.Value[0], b = kv.Value[1];
                if (now.ContainsKey(kv.Key) || (only != null && !ReferenceEquals(a, only) && !ReferenceEquals(b, only))) continue;
                triggerPairs.Remove(kv.Key);
                if (a.Live && b.Live) events.Add(new KeyValuePair<string, Collider[]>("OnTriggerExit", kv.Value));
            }
            foreach (KeyValuePair<long, Collider[]> kv in now) triggerPairs[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, Collider[]> e in events)
            {
                Notify(e.Value[0], e.Key, e.Value[1]);
                Notify(e.Value[1], e.Key, e.Value[0]);
            }
        }

        internal static void AddContact(Dictionary<long, Contact> now, Collider body, Collider other, Vector3 point, Vector3 normal, Vector3 relVel)
        {
            long k = Key(body, other);
            if (!now.ContainsKey(k)) now[k] = new Contact { body = body, other = other, point = point, normal = normal, relVel = relVel };
        }

        static void SendCollision(Contact c, string msg)
        {
            Notify(c.body, msg, MakeCollision(c.other, c.point, c.normal, c.relVel));
            Notify(c.other, msg, MakeCollision(c.body, c.point, -c.normal, -c.relVel));
        }

        static Collision MakeCollision(Collider other, Vector3 point, Vector3 normal, Vector3 relVel)
        {
            // Each Collision carries a single contact point. Unity's Collision can list several.
            return new Collision { col = other, rv = relVel, cps = new[] { new ContactPoint { p = point, n = normal } } };
        }

        internal static void InternalStep(float dt)
        {
            Dictionary<long, Contact> now = new Dictionary<long, Contact>();
            List<Collider> all = LiveColliders();
            foreach (Rigidbody rb in Scene.LiveComponents<Rigidbody>()) rb.Step(dt, all, now);
            List<KeyValuePair<string, Contact>> events = new List<KeyValuePair<string, Contact>>();
            foreach (KeyValuePair<long, Contact> kv in now)
                events.Add(new KeyValuePair<string, Contact>(contacts.ContainsKey(kv.Key) ? "OnCollisionStay" : "OnCollisionEnter", kv.Value));
            foreach (KeyValuePair<long, Contact> kv in contacts)
                if (!now.ContainsKey(kv.Key) && kv.Value.body.Live && kv.Value.other.Live)
                    events.Add(new KeyValuePair<string, Contact>("OnCollisionExit", kv.Value));
            contacts = now;
            foreach (KeyValuePair<string, Contact> e in events) SendCollision(e.Value, e.Key);
            UpdateTriggers(null);
        }

        internal static void InternalReset()
        {
            ignored.Clear();
            triggerPairs = new Dictionary<long, Collider[]>();
            contacts = new Dictionary<long, Contact>();
            gravity = new Vector3(0f, -9.81f, 0f);
        }
    }

    // A world-space shape: an oriented box, or a capsule (segment a-b swept by radius r; a sphere when a == b).
    internal struct Shape
    {
        public bool box;
        public Vector3 c, half;
        public Quaternion rot;
        public Vector3 a, b;
        public float r;
    }

    internal struct Solid { public Collider c; public Shape s; public Bounds b; }

    internal static class Geo
    {
        internal static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 d = a.center - b.center, e = a.extents + b.extents;
            return Math.Abs(d.x) <= e.x && Math.Abs(d.y) <= e.y && Math.Abs(d.z) <= e.z;
        }

        internal static Bounds Union(Bounds a, Bounds b, float margin)
        {
            Vector3 lo = a.center - a.extents, hi = a.center + a.extents, lo2 = b.center - b.extents, hi2 = b.center + b.extents, m = new Vector3(margin, margin, margin);
            lo = new Vector3(Math.Min(lo.x, lo2.x), Math.Min(lo.y, lo2.y), Math.Min(lo.z, lo2.z)) - m;
            hi = new Vector3(Math.Max(hi.x, hi2.x), Math.Max(hi.y, hi2.y), Math.Max(hi.z, hi2.z)) + m;
            Bounds r = new Bounds(); r.center = (lo + hi) * 0.5f; r.size = hi - lo;
            return r;
        }

        internal static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        internal static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
        internal static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        internal static Vector3 Abs(Vector3 a) { return new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z)); }
        static float C(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
        static Vector3 Axis(int i, float s) { return new Vector3(i == 0 ? s : 0f, i == 1 ? s : 0f, i == 2 ? s : 0f); }
        static float Clamp01(float v) { return v < 0f ? 0f : v > 1f ? 1f : v; }
        static Vector3 ClampBox(Vector3 p, Vector3 h)
        { return new Vector3(Math.Max(-h.x, Math.Min(h.x, p.x)), Math.Max(-h.y, Math.Min(h.y, p.y)), Math.Max(-h.z, Math.Min(h.z, p.z))); }

        internal static Vector3 LossyScale(Transform t)
        { Vector3 s = new Vector3(1f, 1f, 1f); for (; t != null; t = t.parent) s = Mul(s, t.localScale); return s; }

        internal static Shape Box(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 s = LossyScale(t);
            Quaternion q = t.rotation;
            return new Shape { box = true, c = t.position + q * Mul(center, s), half = Abs(Mul(size, s)) * 0.5f, rot = q };
        }

        internal static Shape Capsule(Vector3 c, Vector3 axis, float radius, float height)
        {
            float h = Math.Max(height * 0.5f - radius, 0f);
            return new Shape { c = c, a = c - axis * h, b = c + axis * h, r = radius, rot = Quaternion.identity };
        }

        internal static Bounds BoundsOf(Shape s)
        {
            Vector3 ext;
            if (s.box)
            {
                Vector3 x = s.rot * new Vector3(s.half.x, 0f, 0f), y = s.rot * new Vector3(0f, s.half.y, 0f), z = s.rot * new Vector3(0f, 0f, s.half.z);
                ext = Abs(x) + Abs(y) + Abs(z);
            }
            else ext = Abs(s.b - s.a) * 0.5f + new Vector3(s.r, s.r, s.r);
            Bounds bd = new Bounds();
            bd.center = s.box ? s.c : (s.a + s.b) * 0.5f;
            bd.size = ext * 2f;
            return bd;
        }

        internal static float MinExtent(Shape s)
        { return s.box ? Math.Min(s.half.x, Math.Min(s.half.y, s.half.z)) : s.r; }

        static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a; float l = Dot(ab, ab);
            return l < 1e-12f ? a : a + ab * Clamp01(Dot(p - a, ab) / l);
        }

        static void SegmentSegment(Vector3 a1, Vector3 b1, Vector3 a2, Vector3 b2, out Vector3 p1, out Vector3 p2)
        {
            Vector3 d1 = b1 - a1, d2 = b2 - a2, r = a1 - a2;
            float a = Dot(d1, d1), e = Dot(d2, d2), f = Dot(d2, r), s = 0f, t = 0f;
            if (a <= 1e-9f && e > 1e-9f) t = Clamp01(f / e);
            else if (a > 1e-9f)
            {
                float c = Dot(d1, r);
                if (e <= 1e-9f) s = Clamp01(-c / a);
                else
                {
                    float b = Dot(d1, d2), den = a * e - b * b;
                    s = den > 1e-9f ? Clamp01((b * f - c * e) / den) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Clamp01(-c / a); }
                    else if (t > 1f) { t = 1f; s = Clamp01((b - c) / a); }
                }
            }
            p1 = a1 + d1 * s; p2 = a2 + d2 * t;
        }

        // Overlap of mover m with obstacle o: n points from o towards m, depth is how far m must move along n.
        internal static bool Penetrate(Shape m, Shape o, out Vector3 n, out float depth, out Vector3 point)
        {
            if (!m.box && !o.box)
            {
                Vector3 p1, p2;
                SegmentSegment(m.a, m.b, o.a, o.b, out p1, out p2);
                Vector3 d = p1 - p2; float dist = d.magnitude;
                n = dist > 1e-6f ? d / dist : Vector3.up; depth = m.r + o.r - dist; point = p2 + n * o.r;
                return depth > 0f;
            }
            if (!m.box) return CapsuleBox(m, o, out n, out depth, out point);
            if (!o.box)
            {
                bool hit = CapsuleBox(o, m, out n, out depth, out point);
                n = -n;
                return hit;
            }
            return BoxBox(m, o, out n, out depth, out point);
        }

        static bool CapsuleBox(Shape cap, Shape box, out Vector3 n, out float depth, out Vector3 point)
        {
            Quaternion inv = Quaternion.Inverse(box.rot);
            Vector3 la = inv * (cap.a - box.c), lb = inv * (cap.b - box.c);
            float lo = 0f, hi = 1f;
            if ((lb - la).sqrMagnitude > 1e-10f)
                for (int i = 0; i < 40; i++)
                {
                    float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                    Vector3 s1 = la + (lb - la) * m1, s2 = la + (lb - la) * m2;
                    if ((s1 - ClampBox(s1, box.half)).sqrMagnitude < (s2 - ClampBox(s2, box.half)).sqrMagnitude) hi = m2; else lo = m1;
                }
            Vector3 s = la + (lb - la) * ((lo + hi) * 0.5f), q = ClampBox(s, box.half), nl;
            float dist = (s - q).magnitude;
            if (dist > 1e-5f) { nl = (s - q) / dist; depth = cap.r - dist; }
            else
            {
                int best = 0; float pen = float.MaxValue;
                for (int i = 0; i < 3; i++) { float p = C(box.half, i) - Math.Abs(C(s, i)); if (p < pen) { pen = p; best = i; } }
                nl = Axis(best, C(s, best) < 0f ? -1f : 1f);
                depth = pen + cap.r;
                q = s + nl * pen;
            }
            n = box.rot * nl; point = box.rot * q + box.c;
            return depth > 0f;
        }

        static bool BoxBox(Shape m, Shape o, out Vector3 n, out float depth, out Vector3 point)
        {
            Vector3[] am = { m.rot * Vector3.right, m.rot * Vector3.up, m.rot * Vector3.forward };
            Vector3[] ao = { o.rot * Vector3.right, o.rot * Vector3.up, o.rot * Vector3.forward };
            Vector3 d = m.c - o.c;
            n = Vector3.up; depth = float.MaxValue;
            Quaternion inv = Quaternion.Inverse(o.rot);
            point = o.rot * ClampBox(inv * d, o.half) + o.c;
            for (int k = 0; k < 15; k++)
            {
                Vector3 axis = k < 3 ? am[k] : k < 6 ? ao[k - 3] : Cross(am[(k - 6) / 3], ao[(k - 6) % 3]);
                float len = axis.magnitude;
                if (len < 1e-4f) continue;
                axis = axis / len;
                float rm = 0f, ro = 0f;
                for (int i = 0; i < 3; i++) { rm += Math.Abs(Dot(am[i], axis)) * C(m.half, i); ro += Math.Abs(Dot(ao[i], axis)) * C(o.half, i); }
                float dist = Dot(d, axis), ov = rm + ro - Math.Abs(dist);
                if (ov <= 0f) return false;
                if (ov < depth - (k < 6 ? 0f : 1e-4f)) { depth = ov; n = dist < 0f ? -axis : axis; }
            }
            return true;
        }

        // Entry distance of a ray (unit direction) into a shape; a shape containing the origin is not hit.
        internal static bool RayShape(Shape s, Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            t = 0f; n = Vector3.zero;
            if (s.box)
            {
                Quaternion inv = Quaternion.Inverse(s.rot);
                Vector3 lo = inv * (o - s.c), ld = inv * d;
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity, sg = 0f; int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    float oi = C(lo, i), di = C(ld, i), h = C(s.half, i);
                    if (Math.Abs(di) < 1e-9f) { if (Math.Abs(oi) > h) return false; continue; }
                    float t1 = (-h - oi) / di, t2 = (h - oi) / di, side = -1f;
                    if (t1 > t2) { float x = t1; t1 = t2; t2 = x; side = 1f; }
                    if (t1 > tmin) { tmin = t1; axis = i; sg = side; }
                    tmax = Math.Min(tmax, t2);
                    if (tmin > tmax) return false;
                }
                if (axis < 0 || tmin < 0f) return false;
                t = tmin; n = s.rot * Axis(axis, sg);
                return true;
            }
            if ((o - ClosestOnSegment(s.a, s.b, o)).sqrMagnitude <= s.r * s.r) return false;
            float best = float.PositiveInfinity;
            foreach (Vector3 c in new[] { s.a, s.b })
            {
                Vector3 oc = o - c; float bq = Dot(oc, d), disc = bq * bq - (Dot(oc, oc) - s.r * s.r);
                if (disc >= 0f) { float tt = -bq - (float)Math.Sqrt(disc); if (tt >= 0f && tt < best) best = tt; }
            }
            Vector3 ab = s.b - s.a; float L = ab.magnitude;
            if (L > 1e-6f)
            {
                Vector3 ax = ab / L, oa = o - s.a, dp = d - ax * Dot(d, ax), op = oa - ax * Dot(oa, ax);
                float A = Dot(dp, dp), B = 2f * Dot(dp, op), Cc = Dot(op, op) - s.r * s.r, disc = B * B - 4f * A * Cc;
                if (A > 1e-12f && disc >= 0f)
                {
                    float tt = (-B - (float)Math.Sqrt(disc)) / (2f * A), h = Dot(oa + d * tt, ax);
                    if (tt >= 0f && h >= 0f && h <= L && tt < best) best = tt;
                }
            }
            if (float.IsPositiveInfinity(best)) return false;
            t = best;
            Vector3 p = o + d * t;
            n = (p - ClosestOnSegment(s.a, s.b, p)).normalized;
            return true;
        }
    }
}
