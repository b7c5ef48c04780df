/*
 * A reusable paint tube. Picking it up gives value tubes, hides the body and starts Respawn.
 * Respawn waits respawnTime, then waits until the player is at least minPlayerDistanceToRespawn
 * away, then shows the body again. playerTransform is set in OnLevelLoadComplete, and Respawn
 * needs it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GenericPaintTube : Pickup
{    
  [SerializeField]
  private int value = 0;
  [SerializeField]
  private float respawnTime = 0.0f;
  [SerializeField]
  private float minPlayerDistanceToRespawn = 0.0f;

  public int Value
  { 
    get => value; 
    // Negative values are stored as 0; for example, -3 becomes 0.
    set => this.value = Mathf.Max(value, 0); 
  }

  private Transform playerTransform = null;

  protected override void OnLevelLoadComplete()
  {    
    playerTransform = Context.PlayerController.transform;
  }

  protected override void OnPickedUp()
  {    
    Context.PlayerState.GivePaintTubes(value);
    Disable();
    StartCoroutine(Respawn());
  }

  private IEnumerator Respawn()
  {   
    yield return new WaitForSeconds(respawnTime);

    while(!IsPlayerFarEnough())
      yield return null;

    Enable();
  }

  private bool IsPlayerFarEnough()
  {    
    // Compares squared distances, so no square root is needed; for a 2 unit minimum the player
    // must be at least 4 squared units away.
    return Vector3.SqrMagnitude(playerTransform.position - transform.position) >= minPlayerDistanceToRespawn * minPlayerDistanceToRespawn;
  }
}
