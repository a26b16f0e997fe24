/*
 * Contract for graphs that linecast between two points. Later overloads add a starting node hint,
 * hit information as output and a list that collects traversed nodes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding {
	/** Graph which supports linecasts */
	public interface IRaycastableGraph {
		bool Linecast (Vector3 start, Vector3 end);

		bool Linecast (Vector3 start, Vector3 end, GraphNode hint);

		bool Linecast (Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit);

		bool Linecast (Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit, List<GraphNode> trace);
	}
}
