/*
 * Builds small waypoint graphs from a point list and directed links, then checks the paths the
 * Pathfinder singleton returns. Graph resets the engine before each build and steps once so the
 * controller is ready to use. FindPath's outcome is read afterwards from
 * Pathfinder.Instance.Result, which reports the last call.
 */
using System.Linq;
using PathFinding;
using UnityEngine;
using Xunit;
using A = PathFinding.Node.AIAction;

[Collection("Engine")]
public class PathFindingTests
{
    /// <summary>
    /// Each link (a, b, action) joins point index a to point index b with the action used along it;
    /// a reverse move needs its own link.
    /// </summary>
    private static WaypointsController Graph(Vector2[] points, params (int, int, A)[] links)
    {
        EngineHost.Reset();
        WaypointsController controller = Scenes.BuildWaypoints(points, links);
        EngineHost.Step();
        return controller;
    }

    private static WaypointsController.WaypointConnection[] Find(WaypointsController controller, Vector2 from, Vector2 to)
    {
        return Pathfinder.Instance.FindPath(controller, from, to, Pathfinder.Instance.OptimizedEuclideanDistance, 0);
    }

    [Fact]
    public void PathTakesTheCheaperWalkJumpAndFallLegsOverALongJump()
    {
        var controller = Graph(new[] { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 4), new Vector2(8, 4), new Vector2(8, 0), new Vector2(12, 0) },
            (0, 1, A.Walk), (0, 5, A.Jump), (1, 2, A.Jump), (2, 3, A.Walk), (3, 4, A.Fall), (4, 5, A.Walk));

        var path = Find(controller, new Vector2(0.3f, 0.2f), new Vector2(12.5f, 0));

        Assert.Equal(Pathfinder.PathResult.Success, Pathfinder.Instance.Result);
        // The path opens with a walk from the start position to node 0 and closes with a walk to
        // the goal, so the five graph legs become seven steps. The direct 0-to-5 jump is not taken
        // because it is costlier.
        Assert.Equal(new[] { A.Walk, A.Walk, A.Jump, A.Walk, A.Fall, A.Walk, A.Walk }, path.Select(c => c.action));
        Assert.Equal(new[] { 0f, 4, 4, 8, 8, 12, 12.5f }, path.Select(c => c.toNode.position.x));
        Assert.Equal(new Vector2(4, 4), path[2].toNode.position);
    }

    [Fact]
    public void WithoutWaypointsThereIsNoClosestNodeAndNoPath()
    {
        var controller = Graph(new Vector2[0]);

        Assert.Null(controller.FindClosestWaypoint(Vector2.zero));
        Assert.Null(Find(controller, Vector2.zero, Vector2.one));
        Assert.Equal(Pathfinder.PathResult.ClosestNodeMappingError, Pathfinder.Instance.Result);
    }

    [Fact]
    public void OneWayConnectionsGiveNoPathBack()
    {
        var controller = Graph(new[] { new Vector2(0, 0), new Vector2(4, 0) }, (1, 0, A.Fall));

        // The reverse direction gives three steps: the walk to node 1, the fall, and the last leg
        // to the goal.
        Assert.Equal(3, Find(controller, new Vector2(4, 0), Vector2.zero).Length);
        Assert.Null(Find(controller, Vector2.zero, new Vector2(4, 0)));
        Assert.Equal(Pathfinder.PathResult.NoPath, Pathfinder.Instance.Result);
    }

    [Fact]
    public void PostProcessingDropsWalkWaypointsThatCanBeSkipped()
    {
        var controller = Graph(new[] { new Vector2(0, 0), new Vector2(4, 0), new Vector2(8, 0) }, (0, 1, A.Walk), (1, 2, A.Walk));

        // The trailing true turns on post-processing. The start at x 1 lies between nodes 0 and 1,
        // so the walk back to node 0 is dropped and the path goes to 4, then 8.
        var path = Pathfinder.Instance.FindPath(controller, new Vector2(1, 0), new Vector2(8, 0), Pathfinder.Instance.OptimizedEuclideanDistance, 0, true);

        Assert.Equal(new[] { 4f, 8f }, path.Select(c => c.toNode.position.x));
    }
}
