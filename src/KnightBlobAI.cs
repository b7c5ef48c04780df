/*
 * Melee blob that walks between patrol waypoints and charges the player once it sees them.
 * SwitchToPatrolling and SwitchToAttacking set blobStateType along with the matching animator
 * trigger, and PatrollingState or AttackingState moves the blob for that state. movementSpeed is
 * shared state: the charge and turn handlers rewrite it, so the same Translate calls run at patrol
 * speed, charge speed or zero. ChargeAttack damages and knocks down the player only inside a small
 * box around the blob.
 */
using UnityEngine;

public class KnightBlobAI : BlobAI
{

    [SerializeField]
    private float patrolSpeed = 2f;

    [SerializeField]
    private float attackSpeed = 10f;

    [SerializeField]
    private float attackRange = 5;

    /// <summary>
    /// A localScale.x of 1 means facing left and -1 means facing right. CheckFlip and
    /// CheckDirection compare the scale to these exactly, so any other scale counts as facing
    /// neither way.
    /// </summary>
    const int FACING_LEFT = 1;
    const int FACING_RIGHT = -1;

    const int ATTACK_RANGE_HEIGHT = 2;

    const int DAMAGE_DEAL_ON_HIT = 1;

    const int MELEE_RANGE_X = 4;
    const int MELEE_RANGE_Y = 2;

    [SerializeField]
    private float knockDownTime = 2.5f;

    void Start()
    {
        SwitchToPatrolling();
    }

    public override void StunBegan()
    {
        // While stunned the collider is solid rather than a trigger. StunEnded restores the
        // trigger and resumes patrolling.
        boxCollider.isTrigger = false;
        blobStateType = BlobStateType.Stunned; 
    }

    public override void StunEnded()
    {
        boxCollider.isTrigger = true;
        SwitchToPatrolling();
    }


    public override void PatrollingState()
    {
        // A waypoint counts as reached when it is within one unit in x, whatever the y. The goal
        // then advances and wraps to 0 after the last entry of patrolWaypoints.
        if (Mathf.Abs(patrolWaypoints[waypointGoal].transform.position.x - transform.position.x) < 1)
        {
            waypointGoal++;
            animator.SetTrigger("isTurning");
            if (waypointGoal == patrolWaypoints.Count)
            {
                waypointGoal = 0;
            }
        }
        else
        {
            CheckFlip(patrolWaypoints[waypointGoal].position.x);

            if (patrolWaypoints[waypointGoal].transform.position.x < transform.position.x)
            {
                transform.Translate(Vector3.left * movementSpeed * Time.deltaTime);
            }
            else
            {
                transform.Translate(Vector3.right * movementSpeed * Time.deltaTime);
            }
        }

        if(CheckLineOfSight())
        {
            SwitchToAttacking();
        }

    }

    public override void AttackingState()
    {

        if ( !(CheckLineOfSight() && WithinPursuitLimit()) )
        {
            SwitchToPatrolling();


            // After giving up the chase, the goal moves to the next waypoint (wrapping) if the
            // blob and that waypoint's pursuit limit lie on the same side of it. Example: blob at
            // x 3, waypoint at 5, limit at 2 puts both on the left, so the goal advances.
            if ((transform.position.x < patrolWaypoints[waypointGoal].transform.position.x && pursuitLimit[waypointGoal].transform.position.x < patrolWaypoints[waypointGoal].transform.position.x) 
             || (transform.position.x > patrolWaypoints[waypointGoal].transform.position.x && pursuitLimit[waypointGoal].transform.position.x > patrolWaypoints[waypointGoal].transform.position.x))
            {
                waypointGoal++;
                if (waypointGoal == patrolWaypoints.Count)
                {
                    waypointGoal = 0;
                }
            }

        }
        else if (Context.PlayerState.transform.position.x < transform.position.x)
        {
            transform.Translate(Vector3.left * movementSpeed * Time.deltaTime);
        }
        else
        {
            transform.Translate(Vector3.right * movementSpeed * Time.deltaTime);
        }

    }

    public void SwitchToAttacking()
    {
        animator.SetTrigger("isAttacking");
        blobStateType = BlobStateType.Attacking;

    }

    public void SwitchToPatrolling()
    {
        waypointGoal = FindWaypoint();
        movementSpeed = patrolSpeed;
        animator.SetTrigger("isPatrolling");
        blobStateType = BlobStateType.Patrolling;
    }

    public override void OnDamageTaken()
    {
        if (blobState.CurrentHealth > 0) {
		    animator.SetTrigger("isHurt");	
		}
    }

    /// <summary>
    /// Checks if the blob is facing the correct way, and adjusts accordingly
    /// </summary>
    /// <param name="check">Target to focus</param>
    private void CheckFlip(float check)
    {

        // Flips by negating scale x and resets y and z scale to 1. Example: facing left (1) with a
        // target at larger x becomes -1.
        if ( (transform.localScale.x == FACING_LEFT && check > transform.position.x) ||
             (transform.localScale.x == FACING_RIGHT && check < transform.position.x))
        {
            transform.localScale = new Vector3(transform.localScale.x * -1, 1, 1);
        }
    }

    /// <summary>
    /// Checks for line of sight to a player
    /// </summary>
    /// <returns>If player has line of sight</returns>
    private bool CheckLineOfSight()
    {
        if (Context == null || Context.PlayerState == null || !Context.PlayerState.IsAlive)
            return false;

        // The left check negates the distance, so either call gets a positive value when the
        // player is ahead. Example: blob at x 10 with scale 1 and player at 7 gives 3, within
        // attackRange 5, so sight holds if the heights differ by under 2.
        return ((CheckDirection(FACING_LEFT, -(Context.PlayerState.transform.position.x - transform.position.x)) //check both direction
            || CheckDirection(FACING_RIGHT, Context.PlayerState.transform.position.x - transform.position.x))
            && Mathf.Abs(Context.PlayerState.transform.position.y - transform.position.y) < ATTACK_RANGE_HEIGHT); //check heights
    }

    /// <summary>
    /// Checks if facing in correct direction and distance between Player and Enemy 
    /// </summary>
    /// <param name="direction">the direction of check</param>
    /// <param name="dist">x-distance between player and enemy</param>
    /// <returns>True if within range and facing the correct way constantly</returns>
    private bool CheckDirection(int direction, float dist)
    {
        // A negative dist means the player is behind in that direction. Both ends of the range are
        // inclusive.
        if (dist <= attackRange && dist >= 0)
        {
            if (transform.localScale.x == direction)
            {
                return true;
            }
        }

        return false;

    }

    // === STATE CONTROLLERS === //

    private void ChargeBegin()
    {
        // These handlers only set movementSpeed, which the Translate calls multiply by
        // Time.deltaTime every frame. The blob charges between ChargeBegin and ChargeEnd and
        // stands still between TurnBegin and TurnEnd.
        movementSpeed = attackSpeed;
    }

    private void ChargeEnd()
    {
        movementSpeed = patrolSpeed;
    }

    private void TurnBegin()
    {
        movementSpeed = 0f;
    }

    private void TurnEnd()
    {
        movementSpeed = patrolSpeed;
    }

    private void OnHurtAnimationCompleted()
    {

        // Patrolling and Attacking both turn toward the player and go back to patrolling. A
        // stunned blob replays the stun animation instead.
        switch (blobStateType)
        {
            case BlobStateType.Patrolling:
                CheckFlip(Context.PlayerState.transform.position.x);
                SwitchToPatrolling();
                break;
            case BlobStateType.Attacking:
                CheckFlip(Context.PlayerState.transform.position.x);
                SwitchToPatrolling();
                break;
            case BlobStateType.Stunned:
                animator.SetTrigger("isStunned");
                break;
        }

    }

    public void ChargeAttack()
    {
        // Hits only when the player is strictly under 4 units away in x and under 2 in y.
        if (Mathf.Abs(Context.PlayerState.transform.position.x - transform.position.x) < MELEE_RANGE_X && Mathf.Abs(Context.PlayerState.transform.position.y - transform.position.y) < MELEE_RANGE_Y)
            DealDamage();

    }

    private void DealDamage()
    {
        Context.PlayerState.DealDamage(DAMAGE_DEAL_ON_HIT);
        // The knockdown direction is the negated sign of scale x: -1 when facing left (scale 1), 1
        // when facing right.
        Context.PlayerController.KnockDown(-Mathf.Sign(transform.localScale.x),knockDownTime);
    } 

}
