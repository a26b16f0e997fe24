using UnityEngine;
using Pathfinding;
using Pathfinding.Util;

/// <summary>
/// Given a path and the current position, returns the next target points.
/// </summary>
public delegate Vector3[] GetNextTargetDelegate (Path p, Vector3 currentPosition);

/** State of a path in the pathfinding pipeline */
public enum PathState {
	Created,
	PathQueue,
	Processing,
	ReturnQueue,
	Returned
}
