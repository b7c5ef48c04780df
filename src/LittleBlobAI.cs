/*
 * Thrown little blob. Spawn instantiates a prefab, sets its colour and contact damage, and
 * launches it with a force. On a collision it damages the player; on hitting anything else it
 * stops dead and becomes a kinematic trigger.
 */
using UnityEngine;

public class LittleBlobAI : BlobAI
{
    private int damage = 1;

    public override void StunBegan()
    {
        blobStateType = BlobStateType.Stunned;
    }

    public override void StunEnded()
    {
        blobStateType = BlobStateType.Idle;
    }


    public override void OnDamageTaken()
    {
        if (blobState.CurrentHealth > 0)
        {
            animator.SetTrigger("isHurt");
        }
    }

    public static void Spawn(LittleBlobAI prefab, Vector3 spawnBasePosition, float localScaleX, AttackColor attackableColor, int direction, int damage, Vector2 throwForce)
    {
        // The spawn point is one unit against direction: direction 1 spawns one unit left of the
        // base. The z rotation is localScaleX*90-90, so scale 1 gives 0 and -1 gives -180.
        LittleBlobAI spawned = Instantiate(original: prefab, position: spawnBasePosition - (Vector3.right * direction), rotation: Quaternion.identity);

        // set the rotation
        spawned.transform.eulerAngles = new Vector3(0, 0 ,(localScaleX * 90) -90);

        // set the attack color
        spawned.blobState.AttackableColor = attackableColor;
        spawned.damage = damage;

        spawned.Fire(throwForce);
    }

    private void Fire(Vector2 throwForce)
    {
        // fire the blob
        rigidBody.isKinematic = false;
        boxCollider.isTrigger = false;
        rigidBody.AddForce(throwForce);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // if this object hits the player
        if(collision.transform.tag == "Player")
        {
            // Player contact deals the damage set by Spawn (1 by default) and leaves the blob
            // moving.
            Context.PlayerState.DealDamage(damage);
        } else
        {
            // if this object hits the wall
            rigidBody.velocity = new Vector2(0, 0);
            rigidBody.isKinematic = true;
            boxCollider.isTrigger = true;
        }
    }
}
