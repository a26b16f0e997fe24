/*
 * Sets the A* pathfinding thread count once on Awake from the options flag: automatic high-load
 * threading when enabled, none otherwise.
 */
using UnityEngine;

public class PathfindingSetMultithreading : MonoBehaviour {
    public AstarPath astarPath;
    private bool useMultithreading;

    private void Awake() {
        useMultithreading = Options.PathfindingUseMultithreading;
        if (useMultithreading) {
            astarPath.threadCount = Pathfinding.ThreadCount.AutomaticHighLoad;
        } else {
            astarPath.threadCount = Pathfinding.ThreadCount.None;
        }
    }

}
