using System;

namespace Pathfinding.RVO {
	/** Half-plane delimited by a line.
	 * See: http://en.wikipedia.org/wiki/Half-plane
	 */
	public struct Line {
		/** Point on the line */
		public UnityEngine.Vector2 point;

		/** Direction of the line */
		public UnityEngine.Vector2 dir;
	}
}
