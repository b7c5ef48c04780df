using UnityEngine;

/// <summary>
/// Base class for things that can be picked up - paint tubes, collectibles, etc.
/// </summary>
public abstract class Pickup : PRINEFEN_MonoBehaviour
{  
  [SerializeField]
  private Transform body = null;

  private Vector3 originalSpritePosition;

  protected override void Awake()
  {
    base.Awake();
    // Enable puts the body back at this captured local position, undoing any movement it picked up
    // since.
    originalSpritePosition = body.localPosition;
  }

  public void OnTriggerEnter2D(Collider2D other)
  {
    if(other.tag == "Player")
      OnPickedUp();
  }

  protected abstract void OnPickedUp();

  protected void SelfDestroy()
  {
    Destroy(gameObject);
  }

  protected void Disable()
  {    
    body.gameObject.SetActive(false);
  }

  protected void Enable()
  {    
    body.gameObject.SetActive(true);
    body.localPosition = originalSpritePosition;
  }
}
