/*
 * A paint tube dropped by the player that slides along a direction and expires. Spawn instantiates
 * the prefab, sets its direction and places it on the first layer 22 collider below the position.
 * Each frame it moves direction · moveSpeed. For the first half of lifeSpan it looks normal, then
 * it blinks for the second half and is destroyed. Picking it up sooner gives value tubes and
 * destroys it at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerDropPaintTube : Pickup
{
  [SerializeField]
  private SpriteRenderer spriteRenderer = null;
  [SerializeField]
  private int value = 1;
  [SerializeField]
  private float moveSpeed = 1.0f;
  [SerializeField]
  private float lifeSpan = 2.0f;
  [SerializeField]
  private float blinkSpeed = 1.0f;
  [SerializeField]
  private Color blinkColor;

  private Vector3 direction;

  public static void Spawn(GameObject paintTubePrefab, Vector3 position, Vector3 direction)
  {
    var instance = Object.Instantiate(paintTubePrefab);
    var paintTubeInstance = instance.GetComponent<PlayerDropPaintTube>();
    // Set before the first frame, so Update already moves the tube along this direction.
    paintTubeInstance.direction = direction;

    var layerMask = 1 << 22;
    var hit = Physics2D.Raycast(position, -Vector2.up, float.MaxValue, layerMask);    

    if(hit)
      instance.transform.position = hit.point;
    else
      instance.transform.position = position;
  }

  private void Start()
  {
    StartCoroutine(DestroyWhenLifeSpanExpires());
  }

  private void Update()
  {
    transform.position += direction * moveSpeed * Time.deltaTime;
  }

  protected override void OnPickedUp()
  {
    Context.PlayerState.GivePaintTubes(value);
    SelfDestroy();
  }

  private IEnumerator DestroyWhenLifeSpanExpires()
  {    
    // With a lifeSpan of 2, the tube is steady for 1 s, blinks for 1 s and is then destroyed.
    yield return new WaitForSeconds(lifeSpan * 0.5f);

    StartCoroutine(Blink());

    yield return new WaitForSeconds(lifeSpan * 0.5f);

    SelfDestroy();
  }

  private IEnumerator Blink()
  {   
    var originalColor = spriteRenderer.color;
    bool blink = true;

    // This loop runs until the object is destroyed, which stops its coroutines.
    while(true)
    {     
      spriteRenderer.color = blink ? blinkColor : originalColor;
      blink = !blink;

      // Toggles every 1/blinkSpeed seconds; a blinkSpeed of 4 gives a 0.25 s toggle.
      yield return new WaitForSeconds(1.0f / blinkSpeed);
    }
  }
}
