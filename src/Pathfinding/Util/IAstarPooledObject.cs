using UnityEngine;
using Pathfinding.Serialization;
using Pathfinding.Util;

/// <summary>
/// Manhattan can overestimate when diagonal moves exist, which may give paths that are not the
/// shortest.
/// </summary>
public enum Heuristic
{
	/** Manhattan distance (3D) */
	Manhattan,

	/** Diagonal distance (3D) */
	DiagonalManhattan,

	/** Euclidean distance (3D) */
	Euclidean,

	/** Use no heuristic at all, that makes the agent use the Dijkstras algorithm */
	None
}

/** Target for graph debugging
 */
public enum GraphDebugMode
{
    Areas,

    G,  /**< G score: The cost of the path from the start node to this node */
    H,  /**< H score: The heuristic cost from this node to the target (or targets) */
    F,  /**< F score: The cost used for picking which node to search from, typically G+H */
    Penalty,    /**<  Penalty: Extra cost for walking on a certain node. */
    Connections,  /**<  Connections: How many connections the node has to other nodes. */
    Tags    /**< Tags set on the nodes */
}

namespace Pathfinding.Util {
	/// <summary>
	/// Implementations should reset their state here, because the pooled object may be handed out
	/// again.
	/// </summary>
	public interface IAstarPooledObject {
		/** Called when an object on which this interface is attached to is put in a Pool */
		void OnEnterPool ();
	}
}
