/*
 * A hit in the blob's current colour lowers health and, at zero, disables physics, drops paint
 * tubes and reports death. A wrong-colour hit instead explodes on a nearby player, damaging and
 * knocking them down, and reports the blob killed.
 */
using UnityEngine;
using UnityEngine.Events;

public class UnstableBlobState : BlobState
{

    [SerializeField]
    UnityEvent onBlobWrongAttacked;
    [SerializeField]
    private int explosionDamage = 1;
    [SerializeField]
    private int explosionRange = 3;
    [SerializeField]
    private float knockDownTime = 2.5f;

    public override bool DealDamage(int damage, AttackColor attackColor)
    {
        if (attackColor == attackableColor)
        {
            CurrentHealth -= damage;
            onBlobDamaged.Invoke();

            if (CurrentHealth <= 0)
            {
                Collider.enabled = false;
                rigidBody.isKinematic = true;

                var remainingDropCount = dropCount;
                // Splits dropCount greedily, walking prefabs from the last index down and taking
                // each as many times as its Value fits. For example, 7 with Values 1 and 5 gives
                // one 5 tube and two 1 tubes.
                for (var i = paintTubePrefabs.Length - 1; i >= 0; i--)
                {
                    while (remainingDropCount >= paintTubePrefabs[i].Value)
                    {
                        remainingDropCount -= paintTubePrefabs[i].Value;
                        EnemyDropPaintTube.Spawn(paintTubePrefabs[i].gameObject, transform.position + (Vector3)Random.insideUnitCircle);
                    }
                }

                onBlobKilled.Invoke(this);
            }


            return true;
        }
        else
        {
            //Attack player in explosion radius
            if ((transform.position- Context.PlayerState.transform.position).magnitude < explosionRange) 
            {
                Context.PlayerState.DealDamage(explosionDamage);
                // The knockdown direction is opposite to the sign of the blob's x scale.
                Context.PlayerController.KnockDown(-Mathf.Sign(transform.localScale.x), knockDownTime);
                onBlobWrongAttacked.Invoke();
                onBlobKilled.Invoke(this);
            }
        }

            return false;

    }
}
