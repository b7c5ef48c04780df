/*
 * Deals its serialized damage to a PlayerState that enters this object's trigger or collides with
 * it, unless SetEnabled(false) has turned it off.
 */
using UnityEngine;

/// <summary>
/// Hurts the player when it touches this object's collider while enabled.
/// </summary>
public class DamageTrigger : MonoBehaviour
{
    [SerializeField]
    private int damage = 1;

    [SerializeField]
    private bool isEnabled = true;

    public void SetEnabled(bool enabled)
    {
        isEnabled = enabled;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        DamagePlayer(other);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        DamagePlayer(collision.collider);
    }

    private void DamagePlayer(Collider2D other)
    {
        // GetComponent looks only on the touching collider's own GameObject, and colliders without
        // a PlayerState are ignored; every new contact deals damage again.
        PlayerState playerState = other.GetComponent<PlayerState>();

        if (isEnabled && playerState != null)
        {
            playerState.DealDamage(damage);
        }
    }
}
