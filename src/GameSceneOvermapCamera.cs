/*
 * Places the camera at the stored overmap node's position on waking, if one is set.
 */
using UnityEngine;
using Pathfinding;

public class GameSceneOvermapCamera : MonoBehaviour {
    void Awake() {
        if (GameHandler.overmapNode == null) {
            return;
        }

        var v = GameHandler.overmapNode.GetPosition();
        // Only x and y follow the node; the camera keeps its own depth.
        v.z = transform.localPosition.z;
        transform.localPosition = v;
    }
}
