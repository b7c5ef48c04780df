/*
 * Keeps a camera following the player while holding its view inside the level bounds. Awake caches
 * the Camera, takes the player's transform from GameContext as the follow target and passes the
 * camera to the color mask viewport. Each Update eases the camera toward the target on any axis
 * where the gap exceeds the margin. It then clamps the centre so the half-extents from
 * CameraHeight and CameraWidth stay inside the bounds from SetLevelBounds, which are zero until
 * that is called. ResetPosition jumps straight to the clamped target position.
 */
using UnityEngine;

/// <summary>
/// Manages scaling and centering the camera to the level bounds and player.
/// </summary>
public class CameraController : MonoBehaviour
{
  [SerializeField]
  private Vector2 margin;
  [SerializeField]
  private Vector2 smoothing;

  /// <summary>
  /// The new keyword hides the inherited Component.camera member, and this returns the Camera
  /// cached in Awake instead.
  /// </summary>
  public new Camera Camera => camera;

  private Vector3 minLevelBounds;
  private Vector3 maxLevelBounds;
  private Transform followTarget;
  private Camera camera;

  /// <summary>
  /// Half of the visible height. An orthographic camera uses orthographicSize. Otherwise it is the
  /// frustum half-height at world z = 0, which is |z| · tan(fov/2); for example z = -10 and fov 60°
  /// give about 5.77.
  /// </summary>
  private float CameraHeight 
  {       
    get
    {
      if(camera.orthographic)
        return camera.orthographicSize;
      else
        return Mathf.Abs(transform.position.z) * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
    }
  }

  private float CameraWidth => CameraHeight * camera.aspect;

  public void SetLevelBounds(Bounds bounds)
  {
    minLevelBounds = bounds.min;
    maxLevelBounds = bounds.max;
  }

  public void SetSize(float size)
  {
    camera.orthographicSize = size;
  }

  /// <summary>
  /// Resets the camera position to the player position.
  /// </summary>
  public void ResetPosition()
  {
    var desiredPosition = followTarget.transform.position;
    desiredPosition.x = Mathf.Clamp(desiredPosition.x, minLevelBounds.x + CameraWidth, maxLevelBounds.x - CameraWidth);
    desiredPosition.y = Mathf.Clamp(desiredPosition.y, minLevelBounds.y + CameraHeight, maxLevelBounds.y - CameraHeight);
    // Keeps the camera's own depth, because the target's z would otherwise replace it.
    desiredPosition.z = transform.position.z;
    transform.position = desiredPosition;
  }

  private void Awake()
  {
    camera = GetComponent<Camera>();
    followTarget = GameContext.Instance.PlayerController.transform;

    var colorMask = GameContext.Instance.ColorMaskViewport;
    colorMask.SetTarget(camera);
  }

  private void Update()
  {
    var desiredPosition = transform.position;

    // This is a dead zone: an axis moves only once the target is farther than margin away. Lerp
    // then closes smoothing · deltaTime of the gap, for example 5 · 0.02 = 10% per frame.
    if(Mathf.Abs(desiredPosition.x - followTarget.position.x) > margin.x)
      desiredPosition.x = Mathf.Lerp(desiredPosition.x, followTarget.position.x, smoothing.x * Time.deltaTime);

    if(Mathf.Abs(desiredPosition.y - followTarget.position.y) > margin.y)
      desiredPosition.y = Mathf.Lerp(desiredPosition.y, followTarget.position.y, smoothing.y * Time.deltaTime);

    desiredPosition.x = Mathf.Clamp(desiredPosition.x, minLevelBounds.x + CameraWidth, maxLevelBounds.x - CameraWidth);
    desiredPosition.y = Mathf.Clamp(desiredPosition.y, minLevelBounds.y + CameraHeight, maxLevelBounds.y - CameraHeight);
    
    transform.position = desiredPosition;
  }

  private void OnDrawGizmos()
  {
    // The camera field is set only in Awake, so nothing is drawn before that or for orthographic
    // cameras.
    if(camera != null && !camera.orthographic)
    {
      var topLeft = new Vector3(transform.position.x - CameraWidth, transform.position.y + CameraHeight, 0.0f);
      var topRight = new Vector3(transform.position.x + CameraWidth, transform.position.y + CameraHeight, 0.0f);
      var bottomLeft = new Vector3(transform.position.x - CameraWidth, transform.position.y - CameraHeight, 0.0f);
      var bottomRight = new Vector3(transform.position.x + CameraWidth, transform.position.y - CameraHeight, 0.0f);

      Gizmos.DrawLine(topLeft, topRight);
      Gizmos.DrawLine(topRight, bottomRight);
      Gizmos.DrawLine(bottomRight, bottomLeft);
      Gizmos.DrawLine(bottomLeft, topLeft);
    }
  }
}
