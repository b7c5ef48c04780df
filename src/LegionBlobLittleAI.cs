/*
 * One little blob of a legion group, running a timed lifecycle. It starts solid and inert. A
 * collision with layer 22 marks it spawned and makes its body kinematic, and activateTime seconds
 * later its collider becomes a trigger and it may attack. An attack jumps toward the player's x at
 * its own height. When that jump animation completes, it waits cooldownTime seconds in Return,
 * jumps back to where it started, then goes idle. Position only changes while JumpBegin and
 * JumpEnd have isJumping set.
 */
using UnityEngine;

public class LegionBlobLittleAI : BlobAI
{
    private Vector3 originPosition;
    private Vector3 targetPosition;

    private bool isJumping;
    private bool isReturnWaiting;
    private bool isActivated;
    private bool isSpawned;

    [SerializeField]
    private float cooldownTime = 1f;

    private float timeOfReturn;

    [SerializeField]
    private float activateTime = 1f;

    private float timeOfSpawning;

    [SerializeField]
    private float attackSpeed = 6f;

    const int ATTACK_RANGE = 3;

    const float ATTACK_RANGE_HEIGHT = 1;

    const int DAMAGE_DEAL_ON_HIT = 1;

    void Start()
    {
        movementSpeed = attackSpeed;
        boxCollider.isTrigger = false;
        isJumping = false;
        isReturnWaiting = false;
        isActivated = false;
        isSpawned = false;
    }

    public override void Killed()
    {
        animator.SetTrigger("isDead");
    }

    public override void IdleState()
    {
        if(isSpawned)
        {
            if(isActivated)
            {
                if (CanAttack())
                    Attack();
            } else
            {
                // Activation waits strictly past timeOfSpawning + activateTime. Spawned at t=2
                // with activateTime 1, it activates on the first idle frame after t=3.
                if(Time.time > timeOfSpawning + activateTime)
                {
                    // activate
                    boxCollider.isTrigger = true;
                    isActivated = true;
                }
            }
            
        }
    }

    public override void StunBegan()
    {
        blobStateType = BlobStateType.Stunned;
    }

    public override void StunEnded()
    {
        blobStateType = BlobStateType.Idle;
    }


    public void Attack()
    {
        originPosition = transform.position;
        // The target keeps the origin's y, so the jump is horizontal toward where the player stood
        // when the attack began.
        targetPosition = Context.PlayerState.transform.position;
        targetPosition.y = originPosition.y;
        animator.SetTrigger("jump");
        blobStateType = BlobStateType.Attacking;
    }

    public override void AttackingState()
    {
        if(isJumping)
        {
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, movementSpeed * Time.deltaTime);
        }
    }

    public override void ReturnState()
    {
        if (isReturnWaiting)
        {
            // The wait is measured from timeOfReturn, which is set when the attack jump finished.
            if (Time.time > timeOfReturn + cooldownTime)
            {
                isReturnWaiting = false;
                animator.SetTrigger("jump");
            }
        }
        else if (isJumping)
        {
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, movementSpeed * Time.deltaTime);
        }
    }

    // checks the player relative position 
    public bool CanAttack()
    {
        // Requires a kinematic body, which OnCollisionEnter2D sets on spawning. Then the player
        // must be under 3 units away in x and under 1 in y.
        if (Context == null || Context.PlayerState == null || !Context.PlayerState.IsAlive || !rigidBody.isKinematic)
            return false;

        return (Mathf.Abs(Context.PlayerState.transform.position.x - transform.position.x) < ATTACK_RANGE && Mathf.Abs(Context.PlayerState.transform.position.y - transform.position.y) < ATTACK_RANGE_HEIGHT);
    }

    public bool attackInProgress()
    {
        return (blobStateType == BlobStateType.Attacking);
    }

    private void DealDamage()
    {
        Context.PlayerState.DealDamage(DAMAGE_DEAL_ON_HIT);
    }


    public override void OnDamageTaken()
    {
        if (blobState.CurrentHealth > 0)
        {
            animator.SetTrigger("isHurt");
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // if this object is thrown, activate the enemy
        if (collision.gameObject.layer == 22)
        {
            timeOfSpawning = Time.time;
            isSpawned = true;
            rigidBody.isKinematic = true;
        }
         
    }

    private void JumpBegin()
    {
        isJumping = true;
    }

    private void JumpEnd()
    {
        isJumping = false;
    }

    

    private void OnJumpAnimationCompleted()
    {
        // When the attack jump completes in Attacking, the target switches back to the origin and
        // the cooldown starts. When the return jump completes, the blob falls to Idle, where
        // CanAttack is checked again.
        if(blobStateType == BlobStateType.Attacking)
        {
            targetPosition = originPosition;
            blobStateType = BlobStateType.Return;
            timeOfReturn = Time.time;
            isReturnWaiting = true;
        }
        else
        {
            blobStateType = BlobStateType.Idle;
        }
    }

}
