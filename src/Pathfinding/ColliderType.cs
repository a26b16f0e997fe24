namespace Pathfinding
{
	/** Tells if point or linecast should collide with the graph */
	public enum ColliderType {
		/** Uses a sphere to check for collisions.
		 * \warning Physics.SphereCast is not supported by Unity in 2D mode since it makes little sense for 2D physics
		 * so using this mode in 2D mode will throw an exception when a graph update was tried to be made. */
		Sphere,

		/** Uses a capsule to check for collisions */
		Capsule,

		/** Ray should be used to check for collisions */
		Ray
	};
}
