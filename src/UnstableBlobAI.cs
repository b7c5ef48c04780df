/*
 * Blob that cycles its attackable colour on a timer while idle, and can also be spawned as a
 * thrown projectile. The projectile damages the player on contact and freezes on hitting anything
 * else. Stun hooks move it between the Stunned and Idle states; once it is Idle, IdleState is the
 * entry point for the colour timer.
 */
using UnityEngine;

public class UnstableBlobAI : BlobAI
{
    [SerializeField]
    private float changeTime = 2f;

    private float time = 0f;

    public override void StunBegan()
    {
        blobStateType = BlobStateType.Stunned;
    }

    public override void StunEnded()
    {
        blobStateType = BlobStateType.Idle;
    }

    public override void IdleState()
    {
        // Time only builds up while idle. With changeTime 2, the colour advances every 2 s spent
        // idle.
        time += Time.deltaTime;
        if (time >= changeTime)
        {
            time = 0;
            ChangeColour();
        }
    }

    public override void OnDamageTaken()
    {
        if (blobState.CurrentHealth > 0)
        {
            animator.SetTrigger("isHurt");
        }
    }

    public override void ExplodeState()
    {
        animator.SetTrigger("isExploded");
    }

    /// <summary>
    /// Cycles red, orange, yellow, green, blue, purple, then back to red; any other colour is left
    /// as is.
    /// </summary>
    private void ChangeColour()
    {
        switch (blobState.AttackableColor)
        {
            case AttackColor.RED:
                blobState.AttackableColor = AttackColor.ORANGE;
                break;
            case AttackColor.ORANGE:
                blobState.AttackableColor = AttackColor.YELLOW;
                break;
            case AttackColor.YELLOW:
                blobState.AttackableColor = AttackColor.GREEN;
                break;
            case AttackColor.GREEN:
                blobState.AttackableColor = AttackColor.BLUE;
                break;
            case AttackColor.BLUE:
                blobState.AttackableColor = AttackColor.PURPLE;
                break;
            case AttackColor.PURPLE:
                blobState.AttackableColor = AttackColor.RED;
                break;
        }
    }
    
    public static void Spawn(UnstableBlobAI prefab, Vector3 spawnBasePosition, float localScaleX,
        AttackColor attackableColor, int direction, int damage, Vector2 throwForce)
    {
        // Placed one unit opposite the direction. The z rotation is scaleX*90-90: scale 1 gives 0
        // degrees, and -1 gives -180 degrees.
        var spawned = Instantiate(prefab, spawnBasePosition - Vector3.right * direction, Quaternion.identity);
        spawned.transform.eulerAngles = new Vector3(0, 0, localScaleX * 90f - 90f);

        spawned.blobState.AttackableColor = attackableColor;

        spawned.Fire(throwForce);
    }

    /// <summary>
    /// Becomes dynamic and solid before the force is added, so the push takes effect and collisions
    /// register.
    /// </summary>
    private void Fire(Vector2 throwForce)
    {
        rigidBody.isKinematic = false;
        boxCollider.isTrigger = false;
        // starts the movement with the added force
        rigidBody.AddForce(throwForce);
        // Health of 1 means one matching-colour hit kills it.
        blobState.CurrentHealth = 1;//after it is thrown, the frozen blob loses its barrier
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        //If the paintball collides with the player, we make them loses health points.
        if(collision.transform.tag == "Player")
        {
            Context.PlayerState.DealDamage(1);
        }
        else
        {
            // Any other contact stops the body and turns it back into a kinematic trigger.
            rigidBody.velocity = new Vector2(0, 0);
            rigidBody.isKinematic = true;
            boxCollider.isTrigger = true;
        }
    }
}
