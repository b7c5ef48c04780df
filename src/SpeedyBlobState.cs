/*
 * Damage and stun rules for the speedy blob, scaled by the state of its SpeedyBlobAI. DealDamage
 * applies a hit only when the attack color matches the blob's current color. The damage is
 * multiplied by the stunned or running factor and rounded up. At zero health the blob drops paint
 * tubes worth dropCount and raises OnBlobKilled. A color that doesn't match is instead subtracted
 * from the blob's color.
 */
using UnityEngine;

public class SpeedyBlobState : BlobState
{
    [SerializeField]
    private SpeedyBlobAI speedyBlobAI;
    [SerializeField]
    private float runningDamageMultiplier = 0.5f;
    [SerializeField]
    private float stunnedDamageMultiplier = 1.5f;
    [SerializeField]
    private float stunTime = 3.0f;

    /// <summary>
    /// Returns true when the hit landed or changed the color, and false when it had no effect.
    /// </summary>
    public override bool DealDamage(int damage, AttackColor attackColor)
    {
        AttackColor oldColor = AttackableColor;
        if (attackColor == AttackableColor)
        {
            int newDamage = damage;
            if(speedyBlobAI.BlobStateTYPE == BlobStateType.Stunned)
            {
                // For example, damage 3 becomes ceil(4.5) = 5 while stunned, or ceil(1.5) = 2
                // while running; rounding up keeps any positive hit at least 1.
                newDamage = Mathf.CeilToInt(stunnedDamageMultiplier * damage);
            }
            else
            {
                newDamage = Mathf.CeilToInt(runningDamageMultiplier * damage);
            }
            
            CurrentHealth -= newDamage;
            OnBlobDamaged.Invoke();

            if (CurrentHealth <= 0)
            {
                Destroy(Collider);
                Destroy(rigidBody);
                int tmpDropCount = dropCount;

                // Spends dropCount from the last prefab to the first, spawning as many of each as
                // still fit. If the Values ascend, for example {1, 5} with dropCount 7, this gives
                // one tube worth 5 and two worth 1.
                for (int i = paintTubePrefabs.Length - 1; i >= 0; i--)
                {
                    while (tmpDropCount >= paintTubePrefabs[i].Value)
                    {
                        tmpDropCount -= paintTubePrefabs[i].Value;
                        // Scatters each tube within one unit of the blob.
                        EnemyDropPaintTube.Spawn(paintTubePrefabs[i].gameObject, transform.position + (Vector3) Random.insideUnitCircle);
                    }
                }

                OnBlobKilled.Invoke(this);
            }
            return true;
        }

        AttackableColor = ColorUtils.SubtractColor(AttackableColor, attackColor);

        // A mismatched color counts as an effect only if the subtraction actually changed the
        // color.
        if (AttackableColor != oldColor)
        {
            changingColorTime = Time.time;
            isColorChanged = true;
            onColorSubstracted.Invoke();
            return true;
        }

        return false;
    }

    public override void Stun(float stunTime, AttackColor attackColor)
    {
        // The stun lasts this component's own stunTime rather than the argument, and is refused
        // while the blob is already stunned.
        if (IsAlive && attackColor == AttackableColor && speedyBlobAI.BlobStateTYPE != BlobStateType.Stunned)
        {
            StartCoroutine(ExecuteStun(this.stunTime));
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Replaces any serialized reference with the SpeedyBlobAI found on this same object.
        speedyBlobAI = GetComponent<SpeedyBlobAI>();
    }
}
