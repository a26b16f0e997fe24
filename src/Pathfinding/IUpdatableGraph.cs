namespace Pathfinding {
	/** Graph which supports graph updates */
	public interface IUpdatableGraph {
		void UpdateArea (GraphUpdateObject o);

		void UpdateAreaInit (GraphUpdateObject o);

		/// <summary>
		/// The returned mode decides whether UpdateAreaInit runs before UpdateArea.
		/// </summary>
		GraphUpdateThreading CanUpdateAsync (GraphUpdateObject o);
	}
}
