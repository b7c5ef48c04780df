/*
 * Blob that moves only along x between waypoints, chases a player it sees ahead within a flat
 * strip, and stops to whip when close. Each SwitchTo method sets speed, animator values and
 * blobStateType together. isFlying gates patrol movement: reaching a waypoint pauses the blob
 * until an animation event sets the flag again. Facing is kept in localScale.x as FACING_LEFT or
 * FACING_RIGHT, and every range test compares x and y gaps separately.
 */
using UnityEngine;

public class CloudBlobAI : BlobAI
{
    /// <summary>
    /// These are localScale.x values. 1 means facing toward smaller x, matching the sign rule the
    /// other blobs use when they set scale from own x minus target x.
    /// </summary>
    private const int FACING_LEFT = 1;
    private const int FACING_RIGHT = -1;
    /// <summary>
    /// Sight reach along x, in units. ATTACK_RANGE_HEIGHT is the allowed vertical gap, and
    /// MELEE_RANGE is the x gap for starting and landing a whip.
    /// </summary>
    private const int ATTACK_RANGE = 10;
    private const int ATTACK_RANGE_HEIGHT = 2;
    private const int DAMAGE_DEAL_ON_HIT = 1;
    private const int MELEE_RANGE = 2;

    /// <summary>
    /// False while paused at a reached waypoint; PatrollingState moves the blob only while this is
    /// true.
    /// </summary>
    bool isFlying;

    [SerializeField]
    private float patrollingSpeed = 1f;

    [SerializeField]
    private float chasingSpeed = 1.75f;

    [SerializeField]
    private float knockDownTime = 2.5f;

    private void Start()
    {
        // Patrol starts by choosing a waypoint with FindWaypoint rather than assuming index 0.
        SwitchToPatrolling();
    }

    public override void StunEnded()
    {
        // Patrol restarts with a freshly chosen waypoint, and the collider goes back to trigger
        // mode.
        SwitchToPatrolling();
        boxCollider.isTrigger = true;
    }

    public override void PatrollingState()
    {
        if (isFlying)
        {
            //If point reached, flip to other way.
            if (Mathf.Abs(patrolWaypoints[waypointGoal].transform.position.x - this.transform.position.x) < 1.0f)
            {
                // Clearing isFlying stops movement here until OnFlipAnimationComplited sets it
                // again. The goal index wraps to 0 after the last waypoint.
                waypointGoal++;
                animator.SetTrigger("isIdle");
                animator.SetBool("isFlying", false);
                isFlying = false;
                if (waypointGoal == patrolWaypoints.Count)
                    waypointGoal = 0;
            }
            else
            {
                CheckFlip(patrolWaypoints[waypointGoal].transform.position.x);
                if (patrolWaypoints[waypointGoal].transform.position.x < this.transform.position.x)
                {
                    transform.Translate(Vector3.left * movementSpeed * Time.deltaTime);
                }
                else
                {
                    transform.Translate(Vector3.right * movementSpeed * Time.deltaTime);
                }
            }
        }

        // Sight is checked on every patrol frame, paused or moving, so a visible player starts the
        // chase at once.
        if (CheckLineOfSight())
        {
            SwitchToChasing();
        }
    }

    public override void ChasingState()
    {
        // Gives up when the player leaves sight or WithinPursuitLimit returns false. Otherwise it
        // attacks at MELEE_RANGE or closer on x, and else steps along x toward the player.
        if (CheckLineOfSight() == false || WithinPursuitLimit() == false)
        {
            this.SwitchToPatrolling();
        }
        else if (Mathf.Abs(Context.PlayerState.transform.position.x - this.transform.position.x) <= MELEE_RANGE)
        {
            this.SwitchToAttacking();
        }
        else
        {
            if (Context.PlayerState.transform.position.x < this.transform.position.x)
            {
                transform.Translate(Vector3.left * movementSpeed * Time.deltaTime);
            }
            else
            {
                transform.Translate(Vector3.right * movementSpeed * Time.deltaTime);
            }
        }
    }

    public void SwitchToChasing()
    {
        movementSpeed = chasingSpeed;
        // The animator runs at 1.25 times speed while chasing; SwitchToPatrolling sets it back to
        // 1.
        animator.speed = 1.25f;
        animator.SetBool("isFlying", true);
        isFlying = true;
        blobStateType = BlobStateType.Chasing;
    }

    public void SwitchToPatrolling()
    {
        this.waypointGoal = this.FindWaypoint();
        movementSpeed = this.patrollingSpeed;
        animator.speed = 1f;
        animator.SetBool("isFlying", true);
        isFlying = true;
        blobStateType = BlobStateType.Patrolling;
    }

    public void SwitchToAttacking()
    {
        // Speed 0 holds the blob in place for the attack.
        movementSpeed = 0;
        animator.SetBool("isFlying", false);
        animator.SetTrigger("isAttacking");
        blobStateType = BlobStateType.Attacking;
    }

    public override void OnDamageTaken()
    {
        if(this.blobState.CurrentHealth > 0)
        {
            animator.SetBool("isFlying", false);
            animator.SetTrigger("isHurt");
            // A hurt stops movement; OnHurtAnimationCompleted restores speed by switching back to
            // patrolling unless the blob is stunned.
            movementSpeed = 0;
        }
    }
    private void CheckFlip(float check)
    {
        // Flips only when the target lies behind the current facing; for example, scale 1 with a
        // target at larger x becomes -1. A scale other than 1 or -1 never flips.
        if ((this.transform.localScale.x == FACING_LEFT && check > this.transform.position.x) || (this.transform.localScale.x == FACING_RIGHT && check < this.transform.position.x))
        {
            this.transform.localScale = new Vector3(this.transform.localScale.x * -1f, 1f, 1f);
        }
    }

    private bool CheckLineOfSight()
    {
        if (Context == null || Context.PlayerState == null || !Context.PlayerState.IsAlive)
            return false;
        // The left test negates the offset so that a player at smaller x gives a positive
        // distance. Each test passes only for 0 to ATTACK_RANGE ahead of the current facing. For
        // example, facing left at x=5 with the player at x=-3 gives distance 8, which counts as
        // seen if the y gap is under 2.
        return (CheckDirection(FACING_LEFT, -(Context.PlayerState.transform.position.x - this.transform.position.x)) || CheckDirection(FACING_RIGHT, Context.PlayerState.transform.position.x - this.transform.position.x))
                && Mathf.Abs(Context.PlayerState.transform.position.y - this.transform.position.y) < ATTACK_RANGE_HEIGHT;
    }

    private bool CheckDirection(int direction, float dist)
    {
        if (dist <= ATTACK_RANGE && dist >= 0)
        {
            if (this.transform.localScale.x == direction)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Called by the attack animation; it damages only if the player is still within reach when the
    /// whip lands.
    /// </summary>
    public void WhipAttack()
    {
        // Both gaps are strict: under 2 on x and under 2 on y at the moment of the hit.
        if (Mathf.Abs(Context.PlayerState.transform.position.x - this.transform.position.x) < MELEE_RANGE)
        {
            if (Mathf.Abs(Context.PlayerState.transform.position.y - this.transform.position.y) < ATTACK_RANGE_HEIGHT)
            {
                this.DealDamage();
            }
        }
    }


    //animation events
    private void OnFlipAnimationComplited()
    {
        animator.SetBool("isFlying", true);
        isFlying = true;
    }

    private void OnHurtAnimationCompleted()
    {
        // In every handled state except Stunned, the blob turns toward the player and resumes
        // patrol, which resets speed and animator speed. A stunned blob goes back to its stun
        // animation.
        switch (blobStateType)
        {
            case BlobStateType.Patrolling:
                {
                    this.CheckFlip(Context.PlayerState.transform.position.x);
                    this.SwitchToPatrolling();
                    break;
                }
            case BlobStateType.Chasing:
                {
                    this.CheckFlip(Context.PlayerState.transform.position.x);
                    this.SwitchToPatrolling();
                    break;
                }
            case BlobStateType.Stunned:
                {
                    animator.SetTrigger("isStunned");
                    break;
                }
            case BlobStateType.Attacking:
                {
                    this.CheckFlip(Context.PlayerState.transform.position.x);
                    this.SwitchToPatrolling();
                    break;
                }
        }
    }

    private void DealDamage()
    {
        Context.PlayerState.DealDamage(DAMAGE_DEAL_ON_HIT);
        // The knockdown direction is the negated sign of localScale.x; for example, facing left
        // (1) gives -1.
        Context.PlayerController.KnockDown(-Mathf.Sign(this.transform.localScale.x), this.knockDownTime);
    }
}
