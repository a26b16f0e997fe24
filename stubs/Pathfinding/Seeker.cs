// Stands in for Seeker of the outside grid pathfinding library: the per-unit component that takes
// a path request and answers through the callback on its next Update, never inside StartPath
// (UnitWalker sets its "search pending" flag after StartPath returns). The callback always comes,
// with at least one waypoint.
using UnityEngine;
using Pathfinding;

public class Seeker : MonoBehaviour {

    private Vector3 start;
    private Vector3 end;
    private OnPathDelegate callback;

    public void StartPath(Vector3 start, Vector3 end, OnPathDelegate callback) {
        this.start = start;
        this.end = end;
        this.callback = callback;
    }

    public void CancelPath() {
        callback = null;
    }

    private void Update() {
        if (callback == null) {
            return;
        }
        OnPathDelegate pathCallback = callback;
        callback = null;
        Path path = new Path();
        if (AstarPath.active == null) {
            // No graph in this scene: straight to the target
            path.vectorPath.Add(end);
        } else {
            path.vectorPath = AstarPath.active.astarData.gridGraph.FindPath(start, end);
        }
        pathCallback(path);
    }
}
