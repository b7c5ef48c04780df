using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attached to the camera. Manages camera shake when damaged or blocking.
/// </summary>
[RequireComponent(typeof(Camera))]
public sealed class CameraShake : MonoBehaviour
{    
  [System.Serializable]
  public class ShakeProfile
  {    
    public string name;
    public float shakeDistance;
    public AnimationCurve shakeCurve;
  }

  [SerializeField] string defaultProfile;
  [SerializeField] ShakeProfile[] profiles;

  Dictionary<string, ShakeProfile> profileLookup;

  ShakeProfile currentProfile = null;
  float elapsedTime = 0.0f;
  float intensity = 0.0f;
  bool isShaking = false;
  
  void Awake()
  {
    currentProfile = null;
    elapsedTime = 0.0f;
    isShaking = false;
    profileLookup = new Dictionary<string, ShakeProfile>();

    // If two profiles share a name, the first one wins.
    foreach(var profile in profiles)    
      if(!profileLookup.ContainsKey(profile.name))
        profileLookup.Add(profile.name, profile);
  }

  /// <summary>
  /// Update the camera shake manually.
  /// Called late to ensure the shake is applied after all camera 
  /// position changes (LateUpdate is generally used for camera controllers).
  /// </summary>
  void LateUpdate()
  {
    if(isShaking)
    {
      elapsedTime += Time.deltaTime;

      if(elapsedTime <= currentProfile.shakeCurve[currentProfile.shakeCurve.length - 1].time)
      {        
        var shakeAmount = currentProfile.shakeCurve.Evaluate(elapsedTime) * currentProfile.shakeDistance * intensity;
        // The offset is added to the local position every frame. It is not undone here, so the
        // controller's next position write has to override it.
        transform.localPosition += transform.right * shakeAmount;
      }
      else
        isShaking = false;
    }
  }

  /// <summary>
  /// Shake the camera with a given profile.
  /// </summary>
  public void Shake()
  {
    Shake(defaultProfile, 1.0f);
  }
  
  /// <summary>
  /// Shake the camera with a given profile.
  /// </summary>
  public void Shake(string profileName, float intensity = 1.0f)
  {
    ShakeProfile profile = null;

    // Starting a new shake replaces the current one and restarts its curve.
    if(profileLookup.TryGetValue(profileName, out profile))
    {
      currentProfile = profile;
      elapsedTime = 0.0f;
      isShaking = true;
      this.intensity = intensity;
    }
    else    
      Debug.LogWarning("There is no camera shake profile named " + profileName);    
  }
}
