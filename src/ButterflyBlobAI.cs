/*
 * Flying blob that patrols a loop of waypoints, dives at the player's recorded position when it
 * sees the player, then flies back to where it left the patrol. The state methods and Move helpers
 * change blobStateType and movementSpeed together, and the two saved positions carry the ends of
 * the dive between states. Being shot down hands it to physics in Falling, and a stun grounds it
 * until a take-off leads back into Return. Animator triggers and the animation-event handlers keep
 * the animation in step with the current state.
 */
using UnityEngine;

public class ButterflyBlobAI : BlobAI
{
    [SerializeField]
    private LayerMask obstaclesMask;
    [SerializeField]
    private float attackRange = 4f;
    [SerializeField]
    private float cooldownTime = 3f;
    [SerializeField]
    private float patrolSpeed = 1f;
    [SerializeField]
    private float attackSpeed = 3f;
    [SerializeField]
    private float returnSpeed = 2f;
    /// <summary>
    /// Player position taken when the dive starts; the dive flies to this point, not to where the
    /// player is now.
    /// </summary>
    private Vector3 playerPositionSaved = new Vector3();
    /// <summary>
    /// Point the blob flies back to after a dive. OnShotDown overwrites it with the spot where the
    /// blob was hit, so a later Return heads there instead.
    /// </summary>
    private Vector3 patrolPositionSaved = new Vector3();
    /// <summary>
    /// Time the last return finished. A new dive waits cooldownTime seconds after it; for example,
    /// back at 10 s with a 3 s cooldown means no dive before 13 s.
    /// </summary>
    private float timeOfReturn = 0;

    public override void OnDamageTaken()
    {
        if (blobState.CurrentHealth > 0)
        {
            animator.SetTrigger("isHurt");
        }
    }

    /// <summary>
    /// Resets to the first waypoint at patrol speed and goes straight into Patrolling.
    /// </summary>
    public override void IdleState()
    {
        movementSpeed = patrolSpeed;
        waypointGoal = 0;
        blobStateType = BlobStateType.Patrolling;
    }

    public override void PatrollingState()
    {
        // The cooldown test comes first, so the line-of-sight linecast is skipped while cooling
        // down. On a dive, localScale.x becomes the sign of own x minus player x, the same
        // convention IsFacedToPlayer checks.
        if (Time.time > timeOfReturn + cooldownTime && this.IsPlayerInLineOfSight())
        {
            movementSpeed = attackSpeed;
            blobStateType = BlobStateType.Attacking;
            this.animator.SetTrigger("isAttacking");
            playerPositionSaved = Context.PlayerState.transform.position;
            patrolPositionSaved = this.transform.position;
            this.transform.localScale = new Vector3(Mathf.Sign(this.transform.position.x - playerPositionSaved.x), 1f, 1f);
        }

        this.MoveWayPoint();
    }

    public override void AttackingState()
    {
        this.MoveToPlayer();
    }

    public override void MoveWayPoint()
    {
        // A waypoint within 1 unit counts as reached. The index then advances and wraps past the
        // last; for example, with 3 waypoints, goal 2 becomes 0, and the step then heads to the
        // new goal.
        Vector3 target = patrolWaypoints[waypointGoal].transform.position;
        if ((target - transform.position).magnitude < 1f)
        {
            waypointGoal++;
            if (waypointGoal == patrolWaypoints.Count)
                waypointGoal = 0;
        }

        transform.Translate((patrolWaypoints[waypointGoal].transform.position - transform.position).normalized * movementSpeed * Time.deltaTime);
        // Facing is the sign of own x minus target x, so 1 means the target lies at smaller x.
        // Mathf.Sign returns 1 for an equal x.
        transform.localScale = new Vector3(Mathf.Sign(this.transform.position.x - patrolWaypoints[waypointGoal].transform.position.x), 1f, 1f);
    }

    public override void ReturnState()
    {
        this.MoveReturn();
    }

    public override void StunBegan()
    {
        blobStateType = BlobStateType.Stunned;
        // A non-trigger collider takes part in physics contacts while the blob is stunned.
        boxCollider.isTrigger = false;
        this.animator.SetTrigger("isGrounded");
    }

    public override void StunEnded()
    {
        // Restores trigger mode and kinematic movement, which OnShotDown turned off, so flight is
        // again moved only by Translate. Return itself starts in OnTakeOffAnimationCompleted.
        this.animator.SetTrigger("isTakingOff");
        boxCollider.isTrigger = true;
        rigidBody.isKinematic = true;
        blobStateType = BlobStateType.TakeOff;
    }

    private bool IsPlayerInLineOfSight()
    {
        // The null and alive check must come first, because IsFacedToPlayer and the distance test
        // both read the player's transform.
        if (Context.PlayerState == null || !Context.PlayerState.IsAlive)
        {
            return false;
        }

        // All three must hold: the blob faces the player, the player is closer than attackRange,
        // and a linecast against obstaclesMask hits nothing.
        return (this.IsFacedToPlayer() && (this.transform.position - Context.PlayerState.transform.position).magnitude < attackRange) 
            && Physics2D.Linecast(this.transform.position, Context.PlayerState.transform.position, obstaclesMask).collider == null;
    }

    private bool IsFacedToPlayer()
    {
        // Matches the sign rule used when setting localScale.x, so it can be true only while the
        // scale x is exactly 1 or -1.
        return Mathf.Sign(this.transform.position.x - Context.PlayerState.transform.position.x) == this.transform.localScale.x;
    }

    private void MoveToPlayer()
    {
        Vector3 target = playerPositionSaved;
        // Steps toward the saved point until within 0.1 units. On arrival it switches to Return at
        // returnSpeed and turns to face patrolPositionSaved.
        if ((target - transform.position).magnitude > 0.1)
        {
            transform.Translate((target - transform.position).normalized * movementSpeed * Time.deltaTime);
            return;
        }

        movementSpeed = returnSpeed;
        blobStateType = BlobStateType.Return;
        animator.SetTrigger("isFlying");
        this.transform.localScale = new Vector3(Mathf.Sign(this.transform.position.x - patrolPositionSaved.x), 1f, 1f);
    }

    private void MoveReturn()
    {
        Vector3 target = patrolPositionSaved;
        if ((target - transform.position).magnitude > 0.1)
        {
            transform.Translate((target - transform.position).normalized * movementSpeed * Time.deltaTime);
            return;
        }

        // Arriving back resumes patrol and stamps timeOfReturn, which starts the dive cooldown.
        movementSpeed = patrolSpeed;
        blobStateType = BlobStateType.Patrolling;
        timeOfReturn = Time.time;
    }

    public void OnShotDown()
    {
        // Only airborne states react, so a blob already Falling or Stunned ignores the shot. A
        // non-kinematic body lets physics take over, and the current spot becomes the return
        // target.
        if (blobStateType == BlobStateType.Patrolling
            || blobStateType == BlobStateType.Return
            || blobStateType == BlobStateType.Attacking
            || blobStateType == BlobStateType.TakeOff)
        {
            rigidBody.isKinematic = false;
            patrolPositionSaved = this.transform.position;
            blobStateType = BlobStateType.Falling;
            animator.SetTrigger("isHurt");
        }
    }

    // animation events
    private void OnTakeOffAnimationCompleted()
    {
        blobStateType = BlobStateType.Return;
        movementSpeed = returnSpeed;
        this.transform.localScale = new Vector3(Mathf.Sign(this.transform.position.x - patrolPositionSaved.x), 1f, 1f);
    }

    private void OnHurtAnimationCompleted()
    {
        // Chooses the trigger that resumes the animation for the current state after a hurt. In
        // TakeOff it also runs the take-off completion, which moves the blob into Return.
        switch (blobStateType)
        {
            case BlobStateType.Patrolling:
                {
                    animator.SetTrigger("isFlying");
                    break;
                }

            case BlobStateType.Falling:
                {
                    animator.SetTrigger("isFalling");
                    break;
                }

            case BlobStateType.Stunned:
                {
                    animator.SetTrigger("isStunned");
                    break;
                }

            case BlobStateType.Attacking:
                {
                    animator.SetTrigger("isAttacking");
                    break;
                }

            case BlobStateType.Return:
                {
                    animator.SetTrigger("isFlying");
                    break;
                }

            case BlobStateType.TakeOff:
                {
                    animator.SetTrigger("isFlying");
                    this.OnTakeOffAnimationCompleted();
                    break;
                }
        }
    }
}
