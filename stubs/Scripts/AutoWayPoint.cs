// Stand-in for an outside waypoint script, AutoWayPoint (not that script's code): a waypoint in a named group that links, at Start, to the waypoints of its group it can see.
using System.Collections.Generic;
using UnityEngine;

public class AutoWayPoint : MonoBehaviour
{
    static readonly List<AutoWayPoint> all = new List<AutoWayPoint>();

    public string groupName = "Shared";
    public float pauseTime = 2;
    public AutoWayPoint[] connected = new AutoWayPoint[0];
    public LayerMask blockingLayers = -1;

    void OnEnable() { if (!all.Contains(this)) all.Add(this); }
    void OnDisable() { all.Remove(this); }

    void Start()
    {
        List<AutoWayPoint> seen = new List<AutoWayPoint>();
        foreach (AutoWayPoint w in Live())
            if (w != this && w.groupName == groupName && !Blocked(transform.position, w.transform.position, null, blockingLayers.value))
                seen.Add(w);
        connected = seen.ToArray();
    }

    public static AutoWayPoint FindClosest(Vector3 position, string group)
    {
        AutoWayPoint best = null;
        float bestDist = Mathf.Infinity;
        foreach (AutoWayPoint w in Live())
        {
            if (w.groupName != group) continue;
            float d = (w.transform.position - position).sqrMagnitude;
            if (d < bestDist) { bestDist = d; best = w; }
        }
        return best;
    }

    internal static List<AutoWayPoint> Live()
    {
        all.RemoveAll(w => w == null);
        return new List<AutoWayPoint>(all);
    }

    // True when a solid collider lies on the line from a to b, both lifted half a unit off the ground.
    // Triggers, moving things (characters, non-kinematic bodies), colliders on `ignore` or its
    // children, and a collider holding the end point (the target itself) do not block.
    internal static bool Blocked(Vector3 a, Vector3 b, Transform ignore, int mask)
    {
        a += Vector3.up * 0.5f;
        b += Vector3.up * 0.5f;
        Vector3 dir = b - a;
        float len = dir.magnitude;
        if (len < 0.001f) return false;
        dir /= len;
        Vector3 from = a;
        for (int i = 0; i < 32; i++)
        {
            RaycastHit hit;
            if (!Physics.Linecast(from, b, out hit, mask)) return false;
            Collider c = hit.collider;
            bool moving = c is CharacterController || (c.attachedRigidbody != null && !c.attachedRigidbody.isKinematic);
            if (!c.isTrigger && !moving && !Under(c.transform, ignore) && !Holds(c.bounds, b)) return true;
            from = hit.point + dir * 0.05f;
            if (Vector3.Dot(b - from, dir) <= 0) return false;
        }
        return false;
    }

    static bool Under(Transform t, Transform root)
    {
        for (; root != null && t != null; t = t.parent)
            if (t == root) return true;
        return false;
    }

    static bool Holds(Bounds bounds, Vector3 p)
    {
        Vector3 d = p - bounds.center, e = bounds.extents;
        return Mathf.Abs(d.x) <= e.x + 0.01f && Mathf.Abs(d.y) <= e.y + 0.01f && Mathf.Abs(d.z) <= e.z + 0.01f;
    }
}
