// Stands in for AstarData of the outside grid pathfinding library: the graphs of the scene,
// here only the one grid graph the game uses.
namespace Pathfinding {
    public class AstarData {
        public GridGraph gridGraph = new GridGraph();
    }
}
