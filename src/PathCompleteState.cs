using UnityEngine;

/** Result of a path calculation */
public enum PathCompleteState {
	NotCalculated,
	Error,
	Complete,
	/// <summary>
	/// Partial means a path was returned that does not reach the target.
	/// </summary>
	Partial
}
