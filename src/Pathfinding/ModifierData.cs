namespace Pathfinding {
	/** Determines how to treat the directions given by the modifiers added to a path.
	  * All modifiers are strung together in a list and give back their output to each other.
	  */
	[System.FlagsAttribute]
	public enum ModifierData {
		/// <summary>
		/// -1 sets every bit, so All also covers flags added later. Nodes = 3 and Vector = 12.
		/// </summary>
		All = -1,
		/** The input to the next modifier will be a strict node path, i.e a path passed through #Pathfinding.Path.path. */
		StrictNodePath = 1 << 0,
		NodePath = 1 << 1,
		StrictVectorPath = 1 << 2,
		VectorPath = 1 << 3,
		Original = 1 << 4,
		None = 0,
		Nodes = NodePath | StrictNodePath,
		Vector = VectorPath | StrictVectorPath,
	}
}
