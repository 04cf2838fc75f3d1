// Stand-in for RAIN's navigators (RAIN.Navigation): the AI's current graph and path. Nothing moves a RAIN creature
// here (its behaviour trees are assets, not code); the path is null unless a test sets one.
using System.Collections.Generic;
using UnityEngine;
using RAIN.Core;
using RAIN.Navigation.Graph;
using RAIN.Navigation.Pathfinding;

namespace RAIN.Navigation
{
    public abstract class RAINNavigator
    {
        internal RAINNavigator(AI ai)
        {
            AI = ai;
        }

        public AI AI { get; private set; }

        public RAINNavigationGraph CurrentGraph { get; set; }

        public RAINPath CurrentPath { get; set; }
    }

    public class BasicNavigator : RAINNavigator
    {
        internal BasicNavigator(AI ai) : base(ai)
        {
        }

        /// <summary>
        /// True when the point lies on any registered graph (see NavigationManager), within the vertical tolerance.
        /// </summary>
        public bool OnGraph(Vector3 position, float maxYOffset)
        {
            return NavigationManager.Instance.GraphForPoint(position, maxYOffset, NavigationManager.GraphType.All, null).Count > 0;
        }

        public void RestartPathfindingSearch()
        {
        }
    }

    /// <summary>
    /// Holds the navigation graphs of the scene; a test or the host registers them.
    /// </summary>
    public class NavigationManager
    {
        [System.Flags]
        public enum GraphType
        {
            NavMesh = 1,
            Waypoint = 2,
            Grid = 4,
            All = NavMesh | Waypoint | Grid
        }

        private static NavigationManager instance;

        private readonly List<RAINNavigationGraph> graphs = new List<RAINNavigationGraph>();

        public static NavigationManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NavigationManager();
                }
                return instance;
            }
        }

        public void AddNavigationGraph(RAINNavigationGraph graph)
        {
            if (!graphs.Contains(graph))
            {
                graphs.Add(graph);
            }
        }

        /// <summary>
        /// The registered graphs holding the point (in registration order), leaving out those in excludedGraphs.
        /// </summary>
        public List<RAINNavigationGraph> GraphForPoint(Vector3 position, float maxYOffset, GraphType graphTypes, IList<RAINNavigationGraph> excludedGraphs)
        {
            List<RAINNavigationGraph> found = new List<RAINNavigationGraph>();
            foreach (RAINNavigationGraph graph in graphs)
            {
                if (excludedGraphs != null && excludedGraphs.Contains(graph))
                {
                    continue;
                }
                if (graph.IsPointOnGraph(position, maxYOffset))
                {
                    found.Add(graph);
                }
            }
            return found;
        }

        internal static void ResetStatics()
        {
            instance = null;
        }
    }
}

namespace RAIN.Navigation.Graph
{
    /// <summary>
    /// A walkable area: its bounds, named after the scene object that holds it.
    /// </summary>
    public class RAINNavigationGraph
    {
        public string graphName;

        public Bounds bounds;

        public RAINNavigationGraph(string graphName, Bounds bounds)
        {
            this.graphName = graphName;
            this.bounds = bounds;
        }

        /// <summary>
        /// True when the point is inside the bounds horizontally and no more than maxYOffset above or below them.
        /// </summary>
        public bool IsPointOnGraph(Vector3 position, float maxYOffset)
        {
            Vector3 min = bounds.min;
            Vector3 max = bounds.max;
            return position.x >= min.x && position.x <= max.x
                && position.z >= min.z && position.z <= max.z
                && position.y >= min.y - maxYOffset && position.y <= max.y + maxYOffset;
        }
    }
}

namespace RAIN.Navigation.Pathfinding
{
    /// <summary>
    /// A path the navigator follows.
    /// </summary>
    public class RAINPath
    {
    }
}

namespace RAIN.Navigation.Waypoints
{
    /// <summary>
    /// A patrol route; its waypoints are RAIN data, the game only hands the component on.
    /// </summary>
    public class WaypointRig : MonoBehaviour
    {
    }
}

namespace RAIN.Navigation.Targets
{
    internal static class TargetsNamespacePlaceholder
    {
    }
}
