using Pathfinding.Util;
using UnityEngine;
using Pathfinding;
using Pathfinding.Serialization;

/** Callback for when the path is done calculating.
 * This delegate will be called when the path has been calculated.
 */
public delegate void OnPathDelegate ( Path p );

/** Callback called with a node */
public delegate void NodeDelegate ( GraphNode node );

/// <summary>
/// Callback given a graph.
/// </summary>
public delegate void OnGraphDelegate ( NavGraph graph );

/// <summary>
/// Callback given the AstarPath component.
/// </summary>
public delegate void OnScanDelegate ( AstarPath script );

public delegate void OnVoidDelegate ();

namespace Pathfinding
{
	/// <summary>
	/// Same shape as NodeDelegate but inside the Pathfinding namespace. It returns nothing, so
	/// iteration cannot stop early.
	/// </summary>
	public delegate void GraphNodeDelegate ( GraphNode node );

	/** Callback called with a node. Returning false stops the iteration */
	public delegate bool GraphNodeDelegateCancelable ( GraphNode node );
}
