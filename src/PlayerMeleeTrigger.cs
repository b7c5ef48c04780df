using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The trigger of the player's brush. While an attack is on, each blob it touches is hit once with
/// the player's colour and each coloured object it touches is interacted with.
/// </summary>
[RequireComponent(typeof(Collider2D))]
public class PlayerMeleeTrigger : MonoBehaviour
{
    public event UnityAction HitEnemy;

    [SerializeField]
    private PlayerState playerState = null;

    [SerializeField]
    private int damage = 1;

    private Collider2D trigger;
    private readonly HashSet<GameObject> hitObjects = new HashSet<GameObject>();

    public bool IsEnabled { get; private set; }

    /// <summary>
    /// Percentage added to the damage; 50 turns 2 into 3.
    /// </summary>
    public int DamageBonus { get; set; }

    private void Awake()
    {
        trigger = GetComponent<Collider2D>();
        trigger.isTrigger = true;
        trigger.enabled = false;
    }

    /// <summary>
    /// Turning the collider on makes everything it already overlaps count as entered.
    /// </summary>
    public void OnAttackBegin()
    {
        hitObjects.Clear();
        IsEnabled = true;
        trigger.enabled = true;
    }

    public void OnAttackEnd()
    {
        IsEnabled = false;
        trigger.enabled = false;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!IsEnabled || !hitObjects.Add(other.gameObject))
        {
            return;
        }

        AttackColor attackColor = playerState.AttackColor;
        BlobState blob = other.GetComponent<BlobState>();

        if (blob != null)
        {
            blob.DealDamage(Mathf.RoundToInt(damage * (100 + DamageBonus) / 100.0f), attackColor);

            if (HitEnemy != null)
            {
                HitEnemy();
            }
        }

        InteractableObject interactable = other.GetComponent<InteractableObject>();

        if (interactable != null)
        {
            interactable.Interact(attackColor);
        }
    }
}
