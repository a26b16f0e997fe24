using System.Collections.Generic;
using UnityEngine;
using Pathfinding.Util;

namespace Pathfinding {
	/** Graph which can build a funnel corridor from a node path */
	public interface IFunnelGraph {
		/// <summary>
		/// Appends portal points to left and right for path nodes sIndex through eIndex.
		/// </summary>
		void BuildFunnelCorridor (List<GraphNode> path, int sIndex, int eIndex, List<Vector3> left, List<Vector3> right);

		void AddPortal (GraphNode n1, GraphNode n2, List<Vector3> left, List<Vector3> right);
	}
}
