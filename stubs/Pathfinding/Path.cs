// Stands in for Path of the outside grid pathfinding library: a calculated path, of which the
// game reads only the waypoints.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding {
    public class Path {
        public List<Vector3> vectorPath = new List<Vector3>();
    }
}
