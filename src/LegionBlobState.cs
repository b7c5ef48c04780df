/*
 * Legion blob damage handling. A hit of the attackable colour subtracts damage unscaled and fires
 * onBlobDamaged. A lethal hit disables the collider, makes the body kinematic and drops paint
 * tubes using the same largest-first split. OnBlobKilled is not raised here; LegionMinions raises
 * it once every little blob is gone.
 */
using UnityEngine;

public class LegionBlobState : BlobState
{
    // we can create a more specific blob type by overriding Blob
    protected override void OnLevelLoadComplete()
    {

    }

    public override bool DealDamage(int damage, AttackColor attackColor)
    {
        if(attackColor == attackableColor)
        {
            CurrentHealth -= damage;

            onBlobDamaged.Invoke();

            if (CurrentHealth <= 0)
            {
                Collider.enabled = false;
                rigidBody.isKinematic = true;

               
                //Drop blob loot
                int dropLeft = this.dropCount;

                for (int i = paintTubePrefabs.Length - 1; i >= 0; i--)
                {
                    while (dropLeft >= paintTubePrefabs[i].Value)
                    {
                        dropLeft -= paintTubePrefabs[i].Value;

                        EnemyDropPaintTube.Spawn(paintTubePrefabs[i].gameObject, (transform.position + (Vector3)UnityEngine.Random.insideUnitCircle));
                    }
                }
            }

            return true;
        }
            
        return false;
    }
}
