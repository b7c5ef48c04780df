/*
 * A platform that tips when the player rests on it. A player touching it with almost no vertical
 * velocity starts one Rotate sequence. The sequence waits rotationDelay, then turns 90° toward the
 * player's side at rotationSpeed degrees per second. It then waits resetDelay and turns back to
 * zero rotation. isRotating blocks new sequences until one has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A platform that rotates a given degrees when a player stands on it.
/// The platform will rotate after a delay, and will reset to its original position after another delay.
/// </summary>
public class RotatingPlatform : MonoBehaviour
{       
  [SerializeField]
  [Tooltip("How long after the player steps on the platform does it rotate.")]
  private float rotationDelay = 0.0f;
  [SerializeField] 
  [Tooltip("How long before the platform resets to it's original position.")]
  private float resetDelay = 0.0f;
  [SerializeField] 
  private float rotationSpeed = 0.0f;

  private bool isRotating;

  public void OnCollisionStay2D(Collision2D collision)
  {        
    // OnCollisionStay2D fires every frame of contact, so isRotating is what stops overlapping
    // sequences.
    if(collision.gameObject.tag == "Player" && !isRotating)
    {
      Rigidbody2D body = collision.gameObject.GetComponent<Rigidbody2D>();

      // Only a player with a vertical speed of 0.1 or less triggers the sequence, so a landing or
      // a jump does not trigger it.
      if(Mathf.Abs(body.velocity.y) <= 0.1f)
      {
        StartCoroutine(Rotate(body.transform));
      }
    }
  }

  private IEnumerator Rotate(Transform playerTransform)
  {
    this.isRotating = true;
    yield return new WaitForSeconds(rotationDelay);    
    yield return StartCoroutine(RotateTowards(GetTargetRotation(playerTransform.position)));
    yield return new WaitForSeconds(resetDelay);
    // Always returns to zero rotation, whatever the starting rotation was.
    yield return StartCoroutine(RotateTowards(Quaternion.Euler(0.0f, 0.0f, 0.0f)));
    this.isRotating = false;
  }

  private IEnumerator RotateTowards(Quaternion rotation)
  {
    // Quaternion.RotateTowards lands exactly on the target. At 180°/s, a 90° turn takes 0.5 s.
    while(transform.rotation != rotation)
    {
      transform.rotation = Quaternion.RotateTowards(transform.rotation, rotation, rotationSpeed * Time.deltaTime);
      yield return null;
    }      
  }

  private Quaternion GetTargetRotation(Vector3 playerPosition)
  {
    // A player at or right of the centre gives −90°, which tips the platform clockwise down on
    // that side; a player on the left gives +90°.
    return (playerPosition.x - transform.position.x) >= 0.0f ? 
      Quaternion.Euler(0.0f, 0.0f, -90.0f) : Quaternion.Euler(0.0f, 0.0f, 90.0f);
  }
}
