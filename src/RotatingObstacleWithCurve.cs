using UnityEngine;

/// <summary>
/// A rotating obstacle that uses an animation curve to alter it's motion.
/// The animation curve X value is time, while the Y value is a normalized rotation.
/// </summary>
public class RotatingObstacleWithCurve : MonoBehaviour
{
  [SerializeField]
  private float speed = 1.0f;
  [SerializeField]
  private AnimationCurve motionCurve = null;
  [SerializeField]
  private bool additiveMotion = true;

  private float motionTime = 0.0f;
  private float startAngle = 0.0f;

  private void Awake()
  {
    // Looping wrap modes make the curve repeat smoothly even when motionTime is slightly outside
    // its range.
    motionCurve.preWrapMode = WrapMode.Loop;
    motionCurve.postWrapMode = WrapMode.Loop;

    motionTime = 0.0f;
    startAngle = transform.eulerAngles.z;
  }

  private void Update()
  {
    motionTime += speed * Time.deltaTime;

    // Keeps the time within the curve's time span, up to its last key.
    float curveTime = motionCurve[motionCurve.length - 1].time;
    if(motionTime > curveTime)    
      motionTime -= curveTime;
    
    var newRotation = transform.eulerAngles;
    // A curve value of 1 is one full turn. For example, 0.25 gives 90 degrees.
    var normalizedRotation = motionCurve.Evaluate(motionTime) * 360.0f % 360.0f;
    newRotation.z = additiveMotion ? startAngle + normalizedRotation : normalizedRotation;
    transform.rotation = Quaternion.Euler(newRotation);
  }
}
