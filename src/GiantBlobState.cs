/*
 * Giant blob health and damage on top of BlobState. Awake looks up the GiantBlobAI component on
 * the same object. DealDamage reads that AI's state type to choose a damage multiplier.
 * BoomerangStun starts ExecuteStun as a coroutine, using this component's serialized stunTime.
 * Hits of the wrong colour are refused, and a lethal hit removes the collider and rigidbody and
 * drops paint tubes.
 */
using System;
using UnityEngine;

public class GiantBlobState : BlobState
{

    GiantBlobAI giantBlobAI;
    [SerializeField]
    float stunnedDamageMultiplier = 1.5f;

    [SerializeField]
    float normalDamageMultiplier = 0.5f;

    [SerializeField]
    float stunTime = 3;

    public override void Stun(float stunTime, AttackColor attackColor)
    {
        if(IsAlive && attackColor == AttackableColor)
        {
        }
    }

    public void BoomerangStun()
    {
        Debug.Log("stun");
        StartCoroutine(ExecuteStun(stunTime));
    }

    public override bool DealDamage(int damage, AttackColor attackColor)
    {
        if (attackColor == AttackableColor)
        {
            int processDamage = damage;

            // Damage is scaled and rounded up. With damage 3, a stunned blob takes CeilToInt(4.5)
            // = 5 and any other state takes CeilToInt(1.5) = 2, so a 1-point hit still does 1.
            if(giantBlobAI.BlobStateTYPE == BlobStateType.Stunned)
            {
                processDamage = Mathf.CeilToInt(stunnedDamageMultiplier * damage);
            }
            else
            {
                processDamage = Mathf.CeilToInt(normalDamageMultiplier * damage);
            }

            CurrentHealth -= processDamage;

            Debug.Log("BatBlob takes " + processDamage + " damage");
            OnBlobDamaged.Invoke();


            if (CurrentHealth <= 0)
            {
                
                Destroy(Collider);
                Destroy(rigidBody);

                //Drop blob loot
                int dropLeft = this.dropCount;

                // Paint tubes are paid out greedily, starting from the last prefab, which assumes
                // Value ascends. With dropCount 7 and values 1 and 5, one 5-tube then two 1-tubes
                // spawn. Any remainder smaller than the first Value spawns nothing.
                for (int i = paintTubePrefabs.Length - 1; i >= 0; i--)
                {
                    while (dropLeft >= paintTubePrefabs[i].Value)
                    {
                        dropLeft -= paintTubePrefabs[i].Value;

                        EnemyDropPaintTube.Spawn(paintTubePrefabs[i].gameObject, (transform.position + (Vector3)UnityEngine.Random.insideUnitCircle));
                    }
                }

                OnBlobKilled.Invoke(this);
            }

            return true;
        }

        return false;
    }

    protected override void Awake()
    {
        base.Awake();

        giantBlobAI = GetComponent<GiantBlobAI>();
    }
}
