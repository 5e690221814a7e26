// Stand-in for an outside path-finding agent (not any package's code): receives TargetPosition(Vector3) and answers CurrentWaypoint(Vector3) with the next point toward the target, straight or along visible AutoWayPoints.
using System.Collections.Generic;
using UnityEngine;

public class PathAgent : MonoBehaviour
{
    public LayerMask blockingLayers = -1;
    public float reachDistance = 1;   // a path waypoint this close counts as passed

    public void TargetPosition(Vector3 target)
    {
        SendMessage("CurrentWaypoint", NextPoint(target), SendMessageOptions.DontRequireReceiver);
    }

    Vector3 NextPoint(Vector3 target)
    {
        Vector3 here = transform.position;
        int mask = blockingLayers.value;
        if (!AutoWayPoint.Blocked(here, target, transform, mask)) return target;

        // Start at the closest waypoint the agent can see.
        AutoWayPoint start = null;
        float best = Mathf.Infinity;
        foreach (AutoWayPoint w in AutoWayPoint.Live())
        {
            float d = (w.transform.position - here).sqrMagnitude;
            if (d < best && !AutoWayPoint.Blocked(here, w.transform.position, transform, mask)) { best = d; start = w; }
        }
        if (start == null) return target;

        // Breadth-first over the links to the first waypoint that sees the target.
        Dictionary<AutoWayPoint, AutoWayPoint> cameFrom = new Dictionary<AutoWayPoint, AutoWayPoint>();
        Queue<AutoWayPoint> open = new Queue<AutoWayPoint>();
        cameFrom[start] = null;
        open.Enqueue(start);
        AutoWayPoint goal = null;
        while (open.Count > 0)
        {
            AutoWayPoint w = open.Dequeue();
            if (!AutoWayPoint.Blocked(w.transform.position, target, null, mask)) { goal = w; break; }
            foreach (AutoWayPoint n in w.connected)
                if (n != null && !cameFrom.ContainsKey(n)) { cameFrom[n] = w; open.Enqueue(n); }
        }
        if (goal == null) return Near(start, here) ? target : start.transform.position;

        // Head for the furthest waypoint on the path that is in sight and not yet reached.
        List<AutoWayPoint> path = new List<AutoWayPoint>();
        for (AutoWayPoint w = goal; w != null; w = cameFrom[w]) path.Insert(0, w);
        for (int i = path.Count - 1; i > 0; i--)
        {
            Vector3 p = path[i].transform.position;
            if (!AutoWayPoint.Blocked(here, p, transform, mask)) return p;
        }
        return path.Count == 1 && Near(path[0], here) ? target : path[0].transform.position;
    }

    bool Near(AutoWayPoint w, Vector3 here)
    {
        Vector3 p = w.transform.position;
        p.y = here.y;
        return Vector3.Distance(p, here) < reachDistance;
    }
}
