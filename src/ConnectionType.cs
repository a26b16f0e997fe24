using UnityEngine;
using Pathfinding.Serialization;
using Pathfinding.Util;

/** Determines how connections are calculated */
public enum ConnectionType {
	Connection,

	ModifyNode
}
