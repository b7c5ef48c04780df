/*
 * Turns the Waypoint components under waypointsObject into a graph of Node objects and answers
 * nearest-node queries. CalculateWaypoints builds the graph in two passes: it creates one Node per
 * waypoint and maps each GameObject to its Node, then fills in positions and resolves each
 * connection's target through that map. Because targets are looked up only after every node
 * exists, a connection can point to a waypoint that comes later in the list. Start builds the
 * graph once and can then destroy the authoring objects. OnDrawGizmos rebuilds it on each editor
 * draw when debugDraw is on, and draws one colored line per connection.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PathFinding
{
    public class WaypointsController : MonoBehaviour
    {
        /// <summary>
        /// Authoring form of a link, serializable so it can be edited on a Waypoint; the target is
        /// a GameObject that has not yet been resolved to a Node.
        /// </summary>
        [System.Serializable]
        public class WaypointGameObjectConnection
        {
            public GameObject toNodeObject;
            public Node.AIAction action;
            
        }

        /// <summary>
        /// Runtime form of a link, with its target already resolved to a Node by
        /// CalculateWaypoints.
        /// </summary>
        public struct WaypointConnection
        {
            public Node toNode;
            public Node.AIAction action;
        }

        public GameObject waypointsObject;
        public bool deleteWaypointsInPlaymode = false;

        /// <summary>
        /// Stays null until CalculateWaypoints finds at least one Waypoint, so FindClosestWaypoint
        /// and OnDrawGizmos both check it.
        /// </summary>
        private List<Node> _waypoints;

        public bool debugDraw = false;
        public Color jumpConnectionColor = Color.magenta;
        public Color walkConnectionColor = Color.blue;
        public Color fallConnectionColor = Color.red;
        public Color undefinedConnectionColor = Color.black;


        /// <summary>
        /// Linear scan by squared distance, which ranks nodes the same as true distance without a
        /// square root. For example, from (0,0) a node at (1,1) scores 2 and beats one at (3,4),
        /// which scores 25. The first node wins a tie, and the result is null before the graph is
        /// built.
        /// </summary>
        public Node FindClosestWaypoint(Vector2 position)
        {
            float minDistance = float.PositiveInfinity;
            Node closesNode = null;
            if (_waypoints == null)
            {
                return null;
            }
            for(int i = 0; i < _waypoints.Count; i++)
            {
                float currentDistance = (_waypoints[i].position - position).sqrMagnitude;
                if (currentDistance < minDistance)
                {
                    minDistance = currentDistance;
                    closesNode = _waypoints[i];
                }
            }
            return closesNode;
        }

        private void Start()
        {
            // The build must come first, since it reads positions and connections from the
            // Waypoint objects that the destroy below removes.
            CalculateWaypoints();
            if (deleteWaypointsInPlaymode)
            {
                Destroy(waypointsObject);
            }
        }

        private void CalculateWaypoints()
        {
            // Each GameObject must carry at most one Waypoint, otherwise the mapping Add below
            // throws on the duplicate key.
            Waypoint[] children = waypointsObject.GetComponentsInChildren<Waypoint>();
            Dictionary<GameObject, Node> waypointsMapping = new Dictionary<GameObject, Node>();

            if(children.Length == 0)
            {
                return;
            }

            //first create nodes for children with the correct position.
            _waypoints = new List<Node>();
            for (int i = 0; i < children.Length; i++)
            {
                Node newWaypoint = new Node();
                waypointsMapping.Add(children[i].gameObject, newWaypoint);
                _waypoints.Add(newWaypoint);
            }

            //second we now add the connections
            for (int i = 0; i < children.Length; i++)
            {
                // Second pass: every node now exists in waypointsMapping, so each target can be
                // looked up.
                Node currentWaypoint = waypointsMapping[children[i].gameObject];
                currentWaypoint.position = children[i].transform.position;
                currentWaypoint.connections = new List<WaypointConnection>();
                for (int j = 0; j < children[i].connections.Count; j++)
                {
                    WaypointConnection connection = new WaypointConnection();
                    connection.action = children[i].connections[j].action;
                    // Each toNodeObject must be one of the Waypoint objects gathered above,
                    // otherwise this dictionary lookup throws.
                    connection.toNode = waypointsMapping[children[i].connections[j].toNodeObject];
                    currentWaypoint.connections.Add(connection);
                }
            }
        }


        private void OnDrawGizmos()
        {
            if(!debugDraw || waypointsObject == null)
            {
                return;
            }
            // Rebuilding on every draw keeps the lines in step with waypoints that are being moved
            // or edited in the scene view.
            CalculateWaypoints();
            if (_waypoints == null)
            {
                return;
            }
            for (int i = 0; i < _waypoints.Count; i++)
            {
                for (int j = 0; j < _waypoints[i].connections.Count; j++)
                {
                    // The line color follows the connection's action, and any action other than
                    // the three listed uses undefinedConnectionColor.
                    switch (_waypoints[i].connections[j].action)
                    {
                        case Node.AIAction.Jump:
                            Gizmos.color = jumpConnectionColor;
                            break;
                        case Node.AIAction.Walk:
                            Gizmos.color = walkConnectionColor;
                            break;
                        case Node.AIAction.Fall:
                            Gizmos.color = fallConnectionColor;
                            break;
                        default:
                            Gizmos.color = undefinedConnectionColor;
                            break;
                    }
                    Gizmos.DrawLine(_waypoints[i].position, _waypoints[i].connections[j].toNode.position);
                }
            }
        }
    }
}
