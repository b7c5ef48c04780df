using UnityEngine;

/// <summary>
/// Manages traversing a collection of waypoints.
/// </summary>
public class ObstaclePath : MonoBehaviour
{
  [SerializeField] private ObstacleWaypoint startWaypoint = null;
  [SerializeField] private bool pingPong = false;

  /// <summary>
  /// The waypoint at the beginning of the path.
  /// </summary>
  public ObstacleWaypoint StartWaypoint => startWaypoint;
  /// <summary>
  /// Whether or not waypoint traversal should loop from first to last and backwards.
  /// </summary>
  public bool PingPong { get => pingPong; set => pingPong = value; }

  private ObstacleWaypoint activeWaypoint = null;
  private int loopDirection = 0;

  /// <summary>
  /// Gets the next waypoint on the path.
  /// </summary>
  /// <returns></returns>
  public ObstacleWaypoint GetNextWaypoint()
  {
    // The waypoint returned is the one active before this call; the path then advances one step,
    // so the first call yields the start waypoint.
    var currentWaypoint = activeWaypoint;

    if(activeWaypoint != null)
    { 
      ObstacleWaypoint nextWaypoint = null;

      if(!pingPong)
        loopDirection = 1;

      if(pingPong)
      {        
        // In ping-pong mode a missing link in the current direction flips the direction once; if
        // neither direction has a link, the path stops on null.
        nextWaypoint = loopDirection > 0 ? activeWaypoint.Next : activeWaypoint.Previous;

        if(nextWaypoint == null)
        {
          loopDirection *= -1;
          nextWaypoint = loopDirection > 0 ? activeWaypoint.Next : activeWaypoint.Previous;
        }
      }
      else
        nextWaypoint = activeWaypoint.Next;

      // Once this becomes null, every later call returns null.
      activeWaypoint = nextWaypoint;
    }

    return currentWaypoint;
  }
  
  private void Awake()
  {
    activeWaypoint = startWaypoint;
    loopDirection = 1;
  }
}
