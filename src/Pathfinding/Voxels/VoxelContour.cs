namespace Pathfinding.Voxels {
	/** Used in the voxelization process. */
	public struct VoxelContour {
		/** Number of elements in the verts and rverts arrays */
		public int nverts;

		/** Simplified contour. Vertex coordinates of the contour outline.
		 * The elements are in groups of 4: \n
		 * 1st value - X coordinate of the vertex.
		 * 2nd value - Y coord of the vertex.
		 * 3rd value - Z coordinate of the vertex.
		 * 4th value - Neighbour index.
		 */
		public int[] verts;

		/** Raw contour. Extra vertex coordinates of the contour outline. */
		public int[] rverts;

		/** Region id of the contour */
		public int reg;

		/** Area id of the contour */
		public int area;
	}
}
