using UnityEngine;
using Pathfinding.Util;

namespace Pathfinding.Voxels {
	/** Used in the voxelization code.
	 * A triangle mesh.
	 */
	public struct VoxelMesh {
		/** Vertices of the mesh */
		public Int3[] verts;

		/** Triangles of the mesh.
		  * Each triangle is defined by 3 tris, which is an index to the #verts array */
		public int[] tris;
	}
}
