/*
 * Moves its object toward a target along a path found by the Seeker component, advancing one
 * waypoint at a time at a settable speed. MoveTo, MoveToDelay1s and the MoveToImmediate overloads
 * start a search. The Seeker reports the result to OnPathComplete, which stores the path and
 * chooses the starting waypoint. Update then walks the path and calls the arrival callback once
 * the waypoints run out. canSearchNewPath stays false while a search is pending, and two
 * countdowns limit how often the throttled entry points may start one.
 */
using UnityEngine;
using Pathfinding;

public class UnitWalker : MonoBehaviour {

    private static Vector3 Vector3Zero = Vector3.zero;

    public delegate void DelOnPathArrived();
    public delegate void DelOnPathCalculated(Path p);

    /// <summary>
    /// Radius within which any waypoint but the last counts as reached.
    /// </summary>
    [SerializeField] private float nextWaypointDistance = 10f;

    private Path path;
    private int currentWaypoint;
    private Seeker seeker;
    private float speed = 20f;
    /// <summary>
    /// Countdowns in seconds, lowered every frame in Update whether or not a path exists; MoveTo
    /// and MoveToDelay1s start no search while theirs is above zero.
    /// </summary>
    private float startPathTimer;
    private float startPathTimer1s;
    private bool canSearchNewPath;
    private Vector3 lastMoveDir;
    /// <summary>
    /// End point of the most recent non-empty path; it is kept after the path is walked but only
    /// returned while a path is set.
    /// </summary>
    private Vector3 finalPathPosition;
    private DelOnPathArrived OnPathArrived;
    private DelOnPathCalculated OnPathCalculated;

    private void Awake() {
        seeker = transform.GetComponent<Seeker>();
        canSearchNewPath = true;
    }

    private void Update() {
        startPathTimer -= Time.deltaTime;
        startPathTimer1s -= Time.deltaTime;

        if (path == null) {
            return;
        }

        // An index past the end means every waypoint was reached, so the path is dropped first,
        // making IsWalking false before the arrival callback runs.
        if (currentWaypoint >= path.vectorPath.Count) {
            path = null;
            if (OnPathArrived != null) OnPathArrived();
            return;
        }

        Vector3 moveDir = (path.vectorPath[currentWaypoint] - transform.position).normalized;
        // Standing exactly on the waypoint gives a zero direction, which is not stored, so
        // GetLastMoveDir keeps the last real heading.
        if (moveDir != Vector3Zero) {
            lastMoveDir = moveDir;
        }

        transform.position += (moveDir) * speed * Time.deltaTime;

        // On the last waypoint the reach radius drops to 5, so the unit gets closer to the end
        // point.
        float reachDistance = nextWaypointDistance;
        if(currentWaypoint + 1 >= path.vectorPath.Count) {
            reachDistance = 5f;
        }

        // Reaching a waypoint only advances the index; the end-of-path check happens on the next
        // frame.
        if (Vector3.Distance(transform.position, path.vectorPath[currentWaypoint]) < reachDistance) {
            currentWaypoint ++;
            return;
        }
    }

    public Vector3 GetFinalPathPosition() {
        if (path == null) {
            // No path
            return Vector3.zero;
        }
        return finalPathPosition;
    }

    private void OnPathComplete(Path p) {
        path = p;
        currentWaypoint = 0;

        // Compares the atan2 angles in degrees toward waypoints 0 and 1, and skips waypoint 0 if
        // their absolute values sum to 120 or more. For example, waypoint 0 due left (180) and
        // waypoint 1 due right (0) sum to 180, so walking starts at waypoint 1; both lying along
        // +x sum to 0, so walking starts at 0.
        if(path.vectorPath.Count >= 2) {
            Vector3 moveDir = (path.vectorPath[currentWaypoint] - transform.position).normalized;
            Vector3 nextMoveDir = (path.vectorPath[1] - transform.position).normalized;

            float angle = Mathf.Atan2(moveDir.y, moveDir.x) * 180 / Mathf.PI;
            float nextAngle = Mathf.Atan2(nextMoveDir.y, nextMoveDir.x) * 180 / Mathf.PI;
            if (Mathf.Abs(angle) + Mathf.Abs(nextAngle) >= 120) {
                currentWaypoint = 1;
            }
        }

        if(path.vectorPath.Count > 0) {
            finalPathPosition = path.vectorPath[path.vectorPath.Count - 1];
        }
        canSearchNewPath = true;
        if (OnPathCalculated != null) OnPathCalculated(p);
    }

    public void SetSpeed(float newSpeed) {
        speed = newSpeed;
    }

    public float GetSpeed() {
        return speed;
    }

    public void MoveTo(Vector3 pos, DelOnPathArrived OnPathArrived = null, DelOnPathCalculated OnPathCalculated = null) {
        // Ignored while a search is pending or within 0.1 s of the last accepted call; the timer
        // is reset even when the target is near enough to count as reached at once.
        if (!canSearchNewPath) return;
        if (startPathTimer > 0f) return;
        MoveToImmediate(pos, OnPathArrived, OnPathCalculated);
        startPathTimer = .1f;
    }

    public void MoveToDelay1s(Vector3 pos) {
        if (!canSearchNewPath) return;
        if (startPathTimer1s > 0f) return;
        MoveToImmediate(pos);
        startPathTimer1s = 1f;
    }

    // MoveTo without delay
    public void MoveToImmediate(Vector3 pos) {
        MoveToImmediate(pos, null, null);
    }

    public void MoveToImmediate(Vector3 pos, DelOnPathArrived OnPathArrived) {
        MoveToImmediate(pos, OnPathArrived, null);
    }

    public void MoveToImmediate(Vector3 pos, DelOnPathArrived OnPathArrived, DelOnPathCalculated OnPathCalculated) {
        // Targets closer than 5 units count as reached at once: the walk under way stops, no
        // search is made and OnPathCalculated is not called.
        if (Vector3.Distance(transform.position, pos) < 5f) {
            StopMoving();
            if (OnPathArrived != null) OnPathArrived();
            return;
        }

        this.OnPathArrived = OnPathArrived;
        this.OnPathCalculated = OnPathCalculated;

        Vector3 startPos = transform.position;

        // Cancel last path
        seeker.CancelPath();

        // Look for a new path
        seeker.StartPath(startPos, pos, OnPathComplete);
        // Stays false until OnPathComplete or StopMoving sets it again.
        canSearchNewPath = false;
    }

    public void StopMoving() {
        seeker.CancelPath();
        path = null;
        canSearchNewPath = true;
    }

    public Vector3 GetLastMoveDir() {
        return lastMoveDir;
    }

    // Returns true if still walking 
    public bool IsWalking() {
        return path != null;
    }

}
