using UnityEngine;

/// <summary>
/// Basic logic for a rotating obstacle. It spins.
/// </summary>
public class RotatingObstacleBasic : MonoBehaviour
{
  [SerializeField]
  private float spinSpeed = 0.0f;
  [SerializeField]
  private SpinDirection spinDirection = SpinDirection.Clockwise;

  private void Update()
  {
    // The enum's integer value is used as the sign of the rotation, so its members must be +1 and
    // -1.
    transform.Rotate(Vector3.forward * (int)spinDirection * spinSpeed * Time.deltaTime);
  }
}
