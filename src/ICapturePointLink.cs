/*
 * Contract whose only member reports whether the implementer is enemy-side.
 */
using UnityEngine;
using Pathfinding;

public interface ICapturePointLink {

    bool IsEnemy();
}
