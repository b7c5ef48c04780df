/*
 * Marks a scene object as a waypoint and holds its outgoing connections, each a target object with
 * an action.
 */
using System.Collections.Generic;
using UnityEngine;
namespace PathFinding
{
    public class Waypoint : MonoBehaviour
    {
        [SerializeField]
        public List<WaypointsController.WaypointGameObjectConnection> connections;

        private void Reset()
        {
        }
    }
}
