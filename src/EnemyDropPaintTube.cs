/*
 * A pickup dropped by enemies that gives value paint tubes to the player and then destroys itself.
 * Spawn places the new instance on the first layer 22 collider straight below the position, or at
 * the position itself if nothing is hit.
 */
using UnityEngine;

public class EnemyDropPaintTube : Pickup
{  
  [UnityEngine.Serialization.FormerlySerializedAs("paintTubes")]
  [SerializeField]
  private int value = 5;

  public int Value => value;

  public static void Spawn(GameObject paintTubePrefab, Vector3 position)
  {
    var instance = Object.Instantiate(paintTubePrefab);
    var layerMask = 1 << 22;
    var hit = Physics2D.Raycast(position, -Vector2.up, float.MaxValue, layerMask);    

    if(hit)
      instance.transform.position = hit.point;
    else
      instance.transform.position = position;
  }

  protected override void OnPickedUp()
  {
    Context.PlayerState.GivePaintTubes(value);
    SelfDestroy();
  }
}
