// Stands in for AstarPath, the scene component of the outside grid pathfinding library: it holds
// the scene's grid graph, scans it, and re-scans the areas the game says have changed.
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class AstarPath : MonoBehaviour {

    public static AstarPath active;

    public AstarData astarData = new AstarData();
    // Kept as set; searches here always run on the main thread
    public ThreadCount threadCount;

    // Areas asked for during this frame, and those asked for in an earlier one
    private List<Bounds> updateBoundsList = new List<Bounds>();
    private List<Bounds> readyBoundsList = new List<Bounds>();

    private void Awake() {
        active = this;
    }

    public void Scan() {
        astarData.gridGraph.Scan();
    }

    // Applied in the next frame's Update, once the objects destroyed in this frame are gone (a
    // fallen gate)
    public void UpdateGraphs(Bounds bounds) {
        updateBoundsList.Add(bounds);
    }

    private void Update() {
        foreach (Bounds bounds in readyBoundsList) {
            astarData.gridGraph.UpdateArea(bounds);
        }
        readyBoundsList.Clear();
    }

    private void LateUpdate() {
        readyBoundsList.AddRange(updateBoundsList);
        updateBoundsList.Clear();
    }
}
