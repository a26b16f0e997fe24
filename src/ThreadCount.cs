using UnityEngine;

/** Number of threads to use for pathfinding.
 * This determines how many threads will be spawned to handle pathfinding.
 */
namespace Pathfinding {
public enum ThreadCount
{
	/// <summary>
	/// Negative values pick a count automatically. Non-negative values are the literal count: None
	/// = 0, One = 1, and so on up to Eight = 8.
	/// </summary>
	AutomaticLowLoad = -1,
	AutomaticHighLoad = -2,
	None = 0,
	One, Two, Three, Four, Five, Six, Seven, Eight
}
}

/** Mode which determines how logs are created */
public enum PathLog
{
	/** Logging disabled */
	None,

	/** Normal logging */
	Normal,

	Heavy,

	InGame,

	/** A logging mode which only logs warnings and errors, no info messages */
	OnlyErrors
}

/** Progress info about a pathfinding scan. */
public delegate void OnScanStatus (Pathfinding.Progress progress);
