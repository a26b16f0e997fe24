// Stands in for types of the outside grid pathfinding library that src/Pathfinding's leftover
// declarations name but no game code uses: they only need to exist.
namespace Pathfinding {
    public class NavGraph {
    }

    public class GraphNode {
    }

    public class GraphUpdateObject {
    }

    public struct Int3 {
    }

    public struct GraphHitInfo {
    }

    public struct Progress {
    }
}
