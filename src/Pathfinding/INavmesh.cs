using UnityEngine;


namespace Pathfinding {
	/** Interface for graphs supporting calls to Pathfinding.INavmesh.GetNodes.
	 * Classes implementing this interface will support calls to the GetNodes function.
	 */
	public interface INavmesh {
		/** Calls \a del with every node in the graph
		  *
		  * \param del The delegate will be called with every node in the graph.
		  * If the delegate returns false, the loop will be broken and GetNodes will return immediately.
		  */
		void GetNodes (GraphNodeDelegateCancelable del);
	}
}
