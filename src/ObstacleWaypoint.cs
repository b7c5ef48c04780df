using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Defines a link between the current waypoint and the next and previous waypoints.
/// </summary>
[System.Serializable]
public class ObstacleWaypointLink
{
  public ObstacleWaypoint next;
  public ObstacleWaypoint previous;
}

/// <summary>
/// Defines a checkpoint on an obacle path. 
/// Waypoints can be linked to each to create a complex network of paths using multiple waypoints.
/// </summary>
public class ObstacleWaypoint : MonoBehaviour
{
  [SerializeField] private List<ObstacleWaypointLink> links = null;
  [SerializeField] private int defaultLink = 0;
  [SerializeField] private float waitTime = 0.0f;

  /// <summary>
  /// Position of the waypoint.
  /// </summary>
  public Vector3 Position => transform.position;

  /// <summary>
  /// How long obstacles should stay still before moving on.
  /// </summary>
  public float WaitTime => waitTime;

  /// <summary>
  /// Gets the next waypoint.
  /// </summary>
  public ObstacleWaypoint Next
  {
    // Null when no link is active, which happens whenever the chosen index is out of range.
    get => activeLink != null ? activeLink.next : null;
  }

  /// <summary>
  /// Gets the previous waypoint.
  /// </summary>
  public ObstacleWaypoint Previous
  {
    get => activeLink != null ? activeLink.previous : null;
  }

  private ObstacleWaypointLink activeLink = null;

  /// <summary>
  /// Chooses the next waypoint link.
  /// </summary>
  /// <param name="linkIndex"></param>
  public void ChangeLink(int linkIndex)
  {
    // Any index outside the list, including a negative one, clears the active link, so the
    // waypoint becomes a dead end.
    if(linkIndex >= 0 && linkIndex < links.Count)
      activeLink = links[linkIndex];
    else
      activeLink = null;
  }

  private void Awake()
  {
    ChangeLink(defaultLink);
  }

  private void OnDrawGizmos()
  {
    ObstacleWaypointLink link = null;

    // At edit time there is no active link yet, so the preview uses the default link instead.
    if(Application.isPlaying)
      link = activeLink;
    else if(defaultLink >= 0 && defaultLink < links.Count)
      link = links[defaultLink];

    if(link != null && link.next != null)
    {
      var toNext = link.next.Position - Position;
      // The arrow is 40% of the distance to the neighbour, capped at 1.5 units. For example, a
      // neighbour 2 units away gets a 0.8-unit arrow.
      var lineSize = Mathf.Min(1.5f, toNext.magnitude * 0.4f);
      
      Gizmos.DrawLine(Position, link.next.Position);
      Utility.GizmoDrawArrow(Position, toNext.normalized * lineSize, 0.5f, 20.0f);
    }

    if(link != null && link.previous != null)
    {
      var toPrevious = link.previous.Position - Position;
      var lineSize = Mathf.Min(1.5f, toPrevious.magnitude * 0.4f);
      Gizmos.DrawLine(Position, link.previous.Position);
      Utility.GizmoDrawArrow(Position, toPrevious.normalized * lineSize, 0.5f, 20.0f);
    }
  }

  private void Reset()
  {
    // The list is created here so the count checks in ChangeLink and OnDrawGizmos do not hit a
    // null list on a freshly added component.
    links = new List<ObstacleWaypointLink>();
  }
}
