using UnityEngine;
using Pathfinding;

/** Types of threading of graph updates */
public enum GraphUpdateThreading
{
	/** The graph update function will be called directly on the Unity thread.
	  * UpdateArea(GraphUpdateObject) will be called for the graph.
	  */
	UnityThread,

	/** The graph update function will be called from a separate thread.
	  *
	  * \warning Some parts of Unity's API are not available from other threads.
	  */
	SeparateThread,

	/** The graph update function will be called in two steps.
	  * First UpdateAreaInit(GraphUpdateObject) on the Unity thread, then UpdateArea(GraphUpdateObject) from a separate thread.
	  */
	SeparateAndUnityInit
}

namespace Pathfinding {
	/** Direction in which to raycast */
	public enum RayDirection {
		/** Only raycast upwards */
		Up,

		/** Only raycast downwards */
		Down,

		/** Raycast both up and down */
		Both
	}

	/** Number of neighbours for a single node */
	public enum NumNeighbours {
		/// <summary>
		/// Four links only orthogonal neighbours. Eight also links the diagonals, giving at most
		/// eight connections per node.
		/// </summary>
		Four,
		Eight,
	};
}
