using UnityEngine;
using Pathfinding;
using Pathfinding.Util;
using System.Linq;

namespace Pathfinding {
	/// <summary>
	/// Lets nodes fetch vertices and tile coordinates from the graph that owns them.
	/// </summary>
	public interface INavmeshHolder {
		/** Returns vertex number \a i in the node. */
		Int3 GetVertex(int i);

		/** Internal use only.
		  * An internal method to get vertices, the indices are not remapped unlike in the GetVertex method */
		int GetVertexArrayIndex (int index);

		/** Returns tile coordinates from a tile index */
		void GetTileCoordinates ( int tileIndex, out int x, out int z );
	}
}
