/*
 * Finds navigation-graph positions for a RAIN BasicNavigator by probing points around a transform.
 * The public methods set the static SearchRadius and SearchSteps and then call
 * SetLineStepsAndCheckPosition. That method builds one CheckPositionDirection per direction and
 * tests rings of points from near to far. The static fields keep their values between calls, so
 * each search depends on the values set just before it. CheckForGraph also chooses a graph and
 * assigns it to the navigator, while FindClosestPointOnGraph expects CurrentGraph to be set
 * already.
 */
using System.Collections.Generic;
using RAIN.Navigation;
using RAIN.Navigation.Graph;
using UnityEngine;

public static class RainNavigatorExtension
{
    /// <summary>
    /// Maximum probe reach along each direction; it is also the length of the wall raycast that can
    /// shorten that reach.
    /// </summary>
    private static float SearchRadius = 1.0f;
    /// <summary>
    /// Number of rings per search; it is a float so that 1 / SearchSteps divides in floating point.
    /// </summary>
    private static float SearchSteps = 10.0f;

    /// <summary>
    /// Returns true and leaves point unchanged when point is already on the current graph.
    /// Otherwise it searches around target, not point. On success it replaces point with the found
    /// position, dropped onto any collider below it. On failure point keeps its value.
    /// </summary>
    public static bool FindClosestPointOnGraph(this BasicNavigator navigator, Transform target, ref Vector3 point,
        float searchRadius = 0.8f, int numberOfChecks = 8, int searchSteps = 10)
    {
        // These fields must be set before the search, because CheckPositionDirection reads
        // SearchRadius while it is being constructed.
        SearchRadius = searchRadius;
        SearchSteps = searchSteps;
        var testpoint = new Vector3();
        bool pointOnGraph = navigator.CurrentGraph.IsPointOnGraph(point, 2.0f);
        if (pointOnGraph == false)
        {
            pointOnGraph = navigator.SetLineStepsAndCheckPosition(target, numberOfChecks, ref testpoint);
            if (pointOnGraph)
            {
                point = testpoint;

                RaycastHit hit;
                // The unlimited downward ray snaps the found point onto the surface beneath it;
                // with no hit, the point stays at probe height.
                bool hitSomething = Physics.Raycast(point, Vector3.down, out hit);
                if (hitSomething)
                {
                    Debug.DrawLine(point, hit.point, Color.green);
                    point = hit.point;
                }
            }
        }

        return pointOnGraph;
    }

    /// <summary>
    /// Returns true at once when a graph is already assigned and forceCheck is false. Otherwise it
    /// probes around the body with OnGraph, which works without CurrentGraph, asks
    /// NavigationManager for graphs at the found point, assigns one and restarts pathfinding. When
    /// no graph is found it logs a warning and returns false.
    /// </summary>
    public static bool CheckForGraph(this BasicNavigator navigator, GameObject body, bool forceCheck = false)
    {
        if (navigator.CurrentGraph == null || forceCheck)
        {
            // A fixed extent for this search: with no walls nearby, probes sit at 0.05, 0.1, ...
            // 0.5 along each direction.
            SearchRadius = 0.5f;
            SearchSteps = 10;
            List<RAINNavigationGraph> graphs = null;

            var raycastPosition = body.transform.position;
            bool hasGraph = navigator.SetLineStepsAndCheckPosition(body.transform, 8, ref raycastPosition, true);
            if (hasGraph)
            {
                graphs = NavigationManager.Instance.GraphForPoint(raycastPosition, 0.1f, (NavigationManager.GraphType)7, null);
            }

            if (hasGraph && graphs != null && graphs.Count > 0)
            {
                // With several graphs, the one whose same-named scene object is vertically nearest
                // the body wins: a body at y 3 picks an object at y 2.5 over one at y 6. If no
                // name resolves to an object, the first graph stays.
                var graph = graphs[0];
                if (graphs.Count > 1)
                {
                    var minY = float.MaxValue;
                    foreach (var g in graphs)
                    {
                        var obj = GameObject.Find(g.graphName);
                        if (obj)
                        {
                            var yAbs = Mathf.Abs(body.transform.position.y - obj.transform.position.y);
                            if (yAbs < minY)
                            {
                                minY = yAbs;
                                graph = g;
                            }
                        }
                    }
                }
                navigator.CurrentGraph = graph;
                navigator.RestartPathfindingSearch();
            }
            else
            {
                Debug.LogWarning(body.name + " could not find any graph for which to get a path from.");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Selects and assigns a graph the same way as CheckForGraph, but it tests only the body's own
    /// position with OnGraph instead of probing around it, so a body standing just off the graph
    /// returns false.
    /// </summary>
    public static bool OriginalCheckForGraph(this BasicNavigator navigator, GameObject body, bool forceCheck = false)
    {
        if (navigator.CurrentGraph == null || forceCheck)
        {
            List<RAINNavigationGraph> graphs = null;
            if (navigator.OnGraph(body.transform.position, 0.5f))
            {
                graphs = NavigationManager.Instance.GraphForPoint(body.transform.position, 0.1f, (NavigationManager.GraphType)7, null);
            }

            if (graphs != null && graphs.Count > 0)
            {
                var graph = graphs[0];
                if (graphs.Count > 1)
                {
                    var minY = float.MaxValue;
                    foreach (var g in graphs)
                    {
                        var obj = GameObject.Find(g.graphName);
                        if (obj == null)
                        {
                            continue;
                        }
                        var yAbs = Mathf.Abs(body.transform.position.y - obj.transform.position.y);
                        if (yAbs < minY)
                        {
                            minY = yAbs;
                            graph = g;
                        }
                    }
                }
                navigator.CurrentGraph = graph;
                navigator.RestartPathfindingSearch();
            }
            else
            {
                Debug.LogWarning(body.name + " could not find any graph for which to get a path from.");
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// Returns true at the first probe point that passes, leaving tempPosition there; otherwise it
    /// returns false with tempPosition at the last point tried. findGraph switches the test to
    /// OnGraph, and only in that mode may CurrentGraph be null.
    /// </summary>
    static bool SetLineStepsAndCheckPosition(this BasicNavigator navigator, Transform targetTransform, int directionCount, ref Vector3 tempPosition, bool findGraph = false)
    {
        var isPointOnGraph = false;
        // For example, directionCount 8 gives rays 45 degrees apart.
        var degreeStep = 360f / directionCount;
        // Ring j scales each direction's full reach by (j + 1) / SearchSteps; with 10 steps and an
        // open 0.8 reach, probes sit 0.08, 0.16, ... 0.8 away.
        var radiusStep = 1 / SearchSteps;
        var checkPositionDirections = new CheckPositionDirection[directionCount];
        for (int i = 0; i < directionCount; i++)
        {
            // The mask leaves out layers 2 and 20, so colliders on those layers do not shorten a
            // direction.
            checkPositionDirections[i] = new CheckPositionDirection(targetTransform.position, degreeStep * i, ~((1 << 20) | (1 << 2)));
        }

        // Rings form the outer loop and directions the inner one, so a nearer passing point is
        // found before any farther one. A directionCount of 0 creates no directions, and the
        // search returns false.
        for (int j = 0; j < SearchSteps; j++)
        {
            var currentSearchRadius = (j + 1) * radiusStep;
            foreach (var checkPosition in checkPositionDirections)
            {
                tempPosition = targetTransform.position + currentSearchRadius * checkPosition.startEndDifference;
                isPointOnGraph = findGraph ?
                    navigator.OnGraph(tempPosition, 0.5f) :
                    navigator.CurrentGraph.IsPointOnGraph(tempPosition, 2.0f);

                Debug.DrawLine(targetTransform.position, tempPosition, isPointOnGraph ? Color.green : Color.red, 2.0f);
                if (isPointOnGraph)
                {
                    break;
                }
            }

            if (isPointOnGraph)
            {
                break;
            }
        }

        return isPointOnGraph;
    }


    /// <summary>
    /// Holds one direction's reach from the target, computed once so that every ring reuses the
    /// same wall raycast.
    /// </summary>
    class CheckPositionDirection
    {
        public Vector3 startEndDifference = Vector3.zero;

        public CheckPositionDirection(Vector3 targetPosition, float degree, int ignoredLayers)
        {
            // Rotates world forward about the up axis, so 0 degrees points along +Z and 90 along
            // +X, and probes stay level with the target.
            var direction = Quaternion.AngleAxis(degree, Vector3.up) * Vector3.forward;
            RaycastHit wallHit;
            bool hits = Physics.Raycast(targetPosition, direction, out wallHit, SearchRadius, ignoredLayers);
            // A wall closer than SearchRadius cuts the reach down to the hit distance, which keeps
            // probes on the target's side of the wall.
            var end = targetPosition + (direction * (hits ? wallHit.distance : SearchRadius));
            startEndDifference = end - targetPosition;
        }
    }


    static bool OriginalSetLineStepsAndCheckPosition(this BasicNavigator ai, Transform targetTransform, float directionCount, ref Vector3 tempPosition)
    {
        var isPointOnGraph = false;
        var degreeStep = 360 / directionCount;
        for (int i = 0; i < directionCount; i++)
        {
            var direction = Quaternion.AngleAxis(degreeStep * i, Vector3.up) * Vector3.forward;
            RaycastHit wallHit;
            bool hits = Physics.Raycast(targetTransform.position, direction, out wallHit, SearchRadius, ~((1 << 20) | (1 << 2)));
            var end = targetTransform.position + (direction * (hits ? wallHit.distance : SearchRadius));
            isPointOnGraph = CheckLinePositions(ai, targetTransform.position, end, ref tempPosition);
            Debug.DrawLine(targetTransform.position, tempPosition, isPointOnGraph ? Color.green : Color.red, 2.0f);
            if (isPointOnGraph)
            {
                break;
            }
        }

        return isPointOnGraph;
    }

    static bool SetLineDirectionAndCheckPosition(this BasicNavigator ai, Transform targetTransform, Vector3 direction, ref Vector3 tempPosition)
    {
        var end = targetTransform.position + direction * SearchRadius;

        var isPointOnGraph = CheckLinePositions(ai, targetTransform.position, end, ref tempPosition);

        Debug.DrawLine(targetTransform.position, tempPosition, isPointOnGraph ? Color.green : Color.red, 2.0f);

        return isPointOnGraph;
    }
    static bool CheckLinePositions(this BasicNavigator navigator, Vector3 start, Vector3 end, ref Vector3 position)
    {
        var step = 1 / SearchSteps;
        var difference = end - start;
        for (int i = 0; i < SearchSteps; i++)
        {
            var t = i * step;
            position = start + t * difference;

            var isPointOnGraph = navigator.CurrentGraph.IsPointOnGraph(position, 2.0f);
            if (isPointOnGraph)
            {
                return true;
            }
        }

        return false;
    }
}
