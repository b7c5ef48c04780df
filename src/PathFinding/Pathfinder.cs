using System;
using System.Collections.Generic;
using UnityEngine;

namespace PathFinding
{
   /// <summary>
   /// Represents a pathfinding graph node
   /// </summary>
   public class Node : IEquatable<Node>
   {
      public enum AIAction
      {
         /// <summary>
         /// None sits at -1 so Walk is 0, which means a zero-initialised AIAction reads as Walk,
         /// not None.
         /// </summary>
         None = -1,
         Walk,
         Jump,
         Wait,
         Fall
      }

      /// <summary>
      /// World space position in 2D space
      /// </summary>
      public Vector2 position;

      // The total cost to get here from the start node
      public float g;

      // Where did we come from when g was calculated
      public Node parent;

      // Type of action when moving from Parent to this node
      public AIAction parentAction;

      // Directional connections of nodes
      public List<WaypointsController.WaypointConnection> connections;

      /// <summary>
      /// Class constructor
      /// </summary>
      public Node()
      {
         position = Vector2.zero;
         g = 0;
         parent = null;
         parentAction = AIAction.None;
         connections = null;
      }

      /// <summary>
      /// Class constructor
      /// </summary>
      /// <param name="position">Node's position in world space</param>
      public Node(Vector2 position)
      {
         this.position = position;
         g = 0;
         parent = null;
         parentAction = AIAction.None;
         // connections stays null here. Any node the search expands must be given a list first,
         // because FindPath reads q.connections.Count.
         connections = null;
      }

      /// <summary>
      /// Is the other Node equal to this Node
      /// </summary>
      /// <param name="other">Another Node</param>
      /// <returns>True/False are the nodes equal</returns>
      public override bool Equals(object other)
      {
         if (other == null)
         {
            return false;
         }

         Node otherNode = other as Node;

         if (otherNode == null)
         {
            return false;
         }

         // Nodes compare by position, not by reference. They match when the squared distance
         // between them is approximately zero.
         return Mathf.Approximately((position - otherNode.position).sqrMagnitude, 0);
      }

      /// <summary>
      /// Is the other Node equal to this Node
      /// </summary>
      /// <param name="other">Another Node</param>
      /// <returns>True/False are the nodes equal</returns>
      public bool Equals(Node other)
      {
         if (other == null)
         {
            return false;
         }

         return Mathf.Approximately((position - other.position).sqrMagnitude, 0);
      }

      /// <summary>
      /// Gets the Node info hash
      /// </summary>
      /// <returns>Hash of info</returns>
      public override int GetHashCode()
      {
         // Truncates each coordinate and XORs them, e.g. (3.9, 1.2) gives 3 ^ 1 = 2. Distinct
         // spots can share a hash, e.g. (1, 2) and (2, 1) both give 3.
         return (int)position.x ^ (int)position.y;
      }

      /// <summary>
      /// Equal Operator overload
      /// </summary>
      /// <param name="a">Node a</param>
      /// <param name="b">Node b</param>
      /// <returns>True/False if nodes are the same</returns>
      public static bool operator ==(Node a, Node b)
      {
         if (ReferenceEquals(a, b))
         {
            return true;
         }

         // The casts to object keep these null checks from calling this operator again and
         // recursing.
         if ((object)a == null || (object)b == null)
         {
            return false;
         }

         return Mathf.Approximately((a.position - b.position).sqrMagnitude, 0);
      }

      /// <summary>
      /// Unequal Operator overload
      /// </summary>
      /// <param name="a">Node a</param>
      /// <param name="b">Node b</param>
      /// <returns>True/False if nodes are NOT the same</returns>
      public static bool operator !=(Node a, Node b)
      {
         return !(a == b);
      }
   }

   /// <summary>
   /// Pathfinder class, does the hard work of finding the path for us
   /// </summary>
   public class Pathfinder
   {
      /// <summary>
      /// Caps node expansions per search. A reachable goal needing more than 75 expansions still
      /// ends as OutOfIterations.
      /// </summary>
      public const int MAX_ITERATIONS_AMOUNT = 75;

      // Jump action cost multiplier
      public const float JUMP_ACTION_G_MULTIPLIER = 5;

      // Fall action cost multiplier
      public const float FALL_ACTION_G_MULTIPLIER = 2;

      // Walk action cost multiplier
      public const float WALK_ACTION_G_MULTIPLIER = 1;

      // Heuristic functions delegate
      public delegate float DistanceHeuristic(Vector2 pointA, Vector2 pointB);

      // Pathfinding result states
      public enum PathResult
      {
         Success = 0,
         NoPath,
         OutOfIterations,
         ClosestNodeMappingError
      }

      /// <summary>
      /// Result of the last path search
      /// </summary>
      public PathResult Result
      {
         get;
         private set;
      }

      // Result path
      private List<WaypointsController.WaypointConnection> _path = new List<WaypointsController.WaypointConnection>();

      // A* Open list
      private List<Node> _openList = new List<Node>();

      // A* Closed list
      private List<Node> _closedList = new List<Node>();

      /// <summary>
      /// Private Singleton class constructor
      /// </summary>
      private Pathfinder()
      {
         ResetState();
      }

      // Singleton instance
      private static Pathfinder _instance = null;
      /// <summary>
      /// Created lazily on first access, so every caller shares the same path and open/closed
      /// lists.
      /// </summary>
      public static Pathfinder Instance
      {
         get
         {
            // If an instance doesn't exists, just create one
            if (_instance == null)
            {
               _instance = new Pathfinder();
            }

            return _instance;
         }
      }

      /// <summary>
      /// Manhattan distance heuristic function
      /// </summary>
      /// <param name="pointA">Position A</param>
      /// <param name="pointB">Position B</param>
      /// <returns>Manhatan distance between the points</returns>
      public float ManhattanDistance(Vector2 pointA, Vector2 pointB)
      {
         return Mathf.Abs(pointA.x - pointB.x) + Mathf.Abs(pointA.y - pointB.y);
      }

      /// <summary>
      /// Optimized Euclidean distance heuristic function
      /// </summary>
      /// <param name="pointA">Position A</param>
      /// <param name="pointB">Position B</param>
      /// <returns>Euclidean distance between the points</returns>
      public float OptimizedEuclideanDistance(Vector2 pointA, Vector2 pointB)
      {
         // Returns the squared distance, matching the squared edge costs from CalculateG.
         return ((pointB - pointA).sqrMagnitude);
      }

      /// <summary>
      /// Resets the Pathfinder internal state
      /// </summary>
      public void ResetState()
      {
         Result = PathResult.Success;
      }

      /// <summary>
      /// Finds A* path connecting point A and point B.
      /// If no path was found method returns null.
      /// </summary>
      /// <param name="waypointsController">Controller of all the waypoints</param>
      /// <param name="pointA">Start position</param>
      /// <param name="pointB">Target position</param>
      /// <param name="obstaclesLayerMask">Obstacle layer mask that the pathfinder must avoid</param>
      /// <param name="postProcessPath">Post process path (optimize it, remove unnecessary nodes)</param>
      /// <returns>Path connecting point A and point B, null if no path found</returns>
      public WaypointsController.WaypointConnection[] FindPath(WaypointsController waypointsController, Vector2 pointA, Vector2 pointB, DistanceHeuristic heuristic, LayerMask obstaclesLayerMask, bool postProcessPath = false)
      {
         // Get the closest waypoint to the starting point
         Node start = waypointsController.FindClosestWaypoint(pointA);
         // Get the closest waypoint to the target point
         Node destination = waypointsController.FindClosestWaypoint(pointB);

         // Check if information about the waypoint connections is available
         if (start == null || destination == null)
         {
            Result = PathResult.ClosestNodeMappingError;
            return null;
         }

         // Initializations
         start.parent = null;
         start.g = 0;
         // Nodes persist between searches. FinalizePath follows parent links until it reaches
         // null, so the start's parent must be null to end the walk back.
         destination.parent = null;
         _openList.Clear();
         _closedList.Clear();
         _openList.Add(start);

         // Main Loop - Will loop till there's nothing left in the open list or MAX iterations was reached
         for (int i = 0; i < MAX_ITERATIONS_AMOUNT; i++)
         {
            // Get the most promising node to be used next
            Node q = FindLowestFNode(destination, heuristic);

            // If we don't have nodes to use then stop
            if (q == null)
            {
               Result = PathResult.NoPath;
               return null;
            }

            // Are we done?
            if (q == destination)
            {
               FinalizePath(destination, obstaclesLayerMask, pointB);
               if (postProcessPath) PostProcessPath(obstaclesLayerMask, pointA);

               Result = PathResult.Success;
               // ToArray returns a new array, so later searches that refill _path leave it
               // unchanged.
               return _path.ToArray();
            }

            // Looks like we're not done yet, so let's continue
            _closedList.Add(q);
            _openList.Remove(q);

            // Insert all neighbours that make sense
            for (int j = 0; j < q.connections.Count; j++)
            {
               float cost = CalculateG(q, q.connections[j]);

               // Contains uses the position-based Equals, so a node at the same spot counts as
               // already listed.
               if (_closedList.Contains(q.connections[j].toNode))
               {
                  // A cheaper route to an expanded node updates its g, parent and action, but does
                  // not put it back in the open list.
                  if (cost < q.connections[j].toNode.g)
                  {
                     q.connections[j].toNode.g = cost;
                     q.connections[j].toNode.parent = q;
                     q.connections[j].toNode.parentAction = q.connections[j].action;
                     continue;
                  }
               }

               if (_openList.Contains(q.connections[j].toNode))
               {
                  if (cost < q.connections[j].toNode.g)
                  {
                     q.connections[j].toNode.g = cost;
                     q.connections[j].toNode.parent = q;
                     q.connections[j].toNode.parentAction = q.connections[j].action;
                     continue;
                  }
               }

               // Only nodes in neither list are scored fresh and added to the open list.
               if (!_closedList.Contains(q.connections[j].toNode))
               {
                  if (!_openList.Contains(q.connections[j].toNode))
                  {
                     q.connections[j].toNode.g = cost;
                     q.connections[j].toNode.parent = q;
                     q.connections[j].toNode.parentAction = q.connections[j].action;
                     _openList.Add(q.connections[j].toNode);
                     continue;
                  }
               }
            }
         }

         Result = PathResult.OutOfIterations;
         return null;
      }

      /// <summary>
      /// Calculates the cost to reach the connected node from the start, weighted by the connection's action
      /// </summary>
      /// <param name="fromNode">From node</param>
      /// <param name="toNodeConnection">To node connection</param>
      /// <returns>Node cost to start</returns>
      private float CalculateG(Node fromNode, WaypointsController.WaypointConnection toNodeConnection)
      {
         // Cost grows with the square of the edge length. A 4-unit jump costs 16 * 5 = 80, while
         // two 2-unit walks cost 4 + 4 = 8.
         float cost = (toNodeConnection.toNode.position - fromNode.position).sqrMagnitude;

         switch (toNodeConnection.action)
         {
            case Node.AIAction.Fall:
               cost *= Pathfinder.FALL_ACTION_G_MULTIPLIER;
               break;
            case Node.AIAction.Jump:
               cost *= Pathfinder.JUMP_ACTION_G_MULTIPLIER;
               break;
            case Node.AIAction.Walk:
               cost *= Pathfinder.WALK_ACTION_G_MULTIPLIER;
               break;
            // Wait and None keep the unscaled squared length.
            default:
               break;
         }

         cost = fromNode.g + cost;

         return cost;
      }

      /// <summary>
      /// Finalizes the path
      /// </summary>
      /// <param name="destinationNode">Destination node</param>
      /// <param name="obstaclesLayerMask">Obstacle layer mask that the pathfinder must avoid</param>
      /// <param name="destinationPosition">Destination position</param>
      private void FinalizePath(Node destinationNode, LayerMask obstaclesLayerMask, Vector2 destinationPosition)
      {
         // Get the node before the destination
         Node curNode = destinationNode.parent;
         // The local's fields are set without a constructor, so WaypointConnection is a struct.
         // Each Insert and Add stores a copy, which lets one local be reused.
         WaypointsController.WaypointConnection curWaypointConnection;
         curWaypointConnection.toNode = destinationNode;
         curWaypointConnection.action = destinationNode.parentAction;

         _path.Clear();

         // Insert the final node, the destinationn node is not determined from start -> end, it is determined from end -> start
         _path.Insert(0, curWaypointConnection);

         // Start to reconstruct the path
         for (; curNode != null; curNode = curNode.parent)
         {
            curWaypointConnection.toNode = curNode;
            curWaypointConnection.action = curNode.parentAction;
            _path.Insert(0, curWaypointConnection);
         }

         // Make the first waypoint a walk action (skip jump/fall/etc actions at the start)
         curWaypointConnection.toNode = _path[0].toNode;
         // The start node has no parent, so its action would be None. It is forced to Walk here.
         curWaypointConnection.action = Node.AIAction.Walk;
         _path[0] = curWaypointConnection;

         // Check if we need to go to the final destination position (not just a waypoint)
         RaycastHit2D linecastHit = Physics2D.Linecast(destinationNode.position, destinationPosition, obstaclesLayerMask);
         // The exact target position is added as a final walk step only when no collider on the
         // mask lies between it and the last waypoint. Otherwise the path ends at that waypoint.
         if (linecastHit.transform == null)
         {
            // This node has null connections. It is only stored in the path and never searched.
            curWaypointConnection.toNode = new Node(destinationPosition);
            curWaypointConnection.action = Node.AIAction.Walk;
            _path.Add(curWaypointConnection);
         }
      }

      /// <summary>
      /// Optimizes the path
      /// </summary>
      /// <param name="obstaclesLayerMask">Obstacle layer mask that the pathfinder must avoid</param>
      /// <param name="startPosition">Path start position</param>
      private void PostProcessPath(LayerMask obstaclesLayerMask, Vector2 startPosition)
      {
         if (_path.Count >= 2)
         {
            // Remove redundant nodes close to the entities's current position
            for (int i = 0; i < 2; i++)
            {
               RaycastHit2D linecastHit = Physics2D.Linecast(startPosition, _path[1].toNode.position, obstaclesLayerMask);
               // && binds tighter than ||. A Fall at index 1 drops the first entry even when the
               // line is blocked, while a Walk is dropped only with a clear line.
               if (linecastHit.transform == null && _path[1].action == Node.AIAction.Walk || _path[1].action == Node.AIAction.Fall)
               {
                  _path.RemoveAt(0);
               }

               // A second pass runs only when exactly two entries remain. This also stops _path[1]
               // from being read on a one-entry list.
               if (_path.Count != 2)
               {
                  break;
               }
            }
         }

         if (_path.Count >= 3)
         {
            // Remove redundant waypoints closer to the destination position
            RaycastHit2D linecastHit = Physics2D.Linecast(_path[_path.Count - 1].toNode.position, _path[_path.Count - 3].toNode.position, obstaclesLayerMask);
            // When the last entry can see the third-from-last, the entry between them is dropped,
            // but only if it is a walk. At most one entry is removed here.
            if (linecastHit.transform == null)
            {
               if (_path[_path.Count - 2].action == Node.AIAction.Walk)
               {
                  _path.RemoveAt(_path.Count - 2);
               }
            }
         }
      }

      /// <summary>
      /// Finds the lowest F node from open list
      /// </summary>
      /// <param name="destination">Node B</param>
      /// <returns>Lowest F node</returns>
      private Node FindLowestFNode(Node destination, DistanceHeuristic heuristic)
      {
         if (_openList.Count > 0)
         {
            float lowestF = Mathf.Infinity;
            Node lowestFNode = null;

            for (int i = 0; i < _openList.Count; i++)
            {
               float h = heuristic(_openList[i].position, destination.position);
               float f = h + _openList[i].g;

               // The strict < keeps the earliest open-list entry on ties. If every f is Infinity
               // or NaN, nothing is picked, null is returned and the search reports NoPath.
               if (f < lowestF)
               {
                  lowestF = f;
                  lowestFNode = _openList[i];
               }
            }

            return lowestFNode;
         }
         else
         {
            return null;
         }
      }
   }
}
