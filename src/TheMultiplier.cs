using UnityEngine;
using PathFinding;

// This blob is a special blob that can attack and defend itself by spitting little blobs.
// By attacking him the correct way you can cancel his attack and even damage him.
// Note: this blob's AI differs from regular blob AI in the fact that he plans a path to a destination and follows a path instead of just moving torwards it.
public class TheMultiplier : BlobAI
{
    #region constant fields
    /// <summary>
    /// Horizontal distance only; vertical offset to the player does not count against this range.
    /// </summary>
    private const int SIGHT_RANGE = 40;
    private const float JUMP_HORIZ_SPEED = 5f;
    private const int BLOB_DAMAGE = 1;
    private const float ATTACK_RANGE = 30f;
    /// <summary>
    /// localScale.x of 1 means the sprite faces left, so moving forward uses -localScale.x as the x
    /// direction.
    /// </summary>
    private const int FACING_LEFT = 1;
    private const int FACING_RIGHT = -1;
    /// <summary>
    /// Horizontal tolerance for "reached": a waypoint counts as reached once the collider centre is
    /// within 0.4 units in x, whatever the vertical gap.
    /// </summary>
    private const float MIN_WAYPOINT_X_DISTANCE = 0.4f;
    private const float GROUND_CHECK_OFFSET = 0.02f;
    private const float UNSAFE_FALL_MAX_HEIGHT = 10f;
    /// <summary>
    /// Grace period after landing before a jump counts as finished; touching ground must last 0.4 s
    /// of fixed steps, so a brush against the wall top at take-off does not end the jump.
    /// </summary>
    private const float JUMP_STUCK_TIME = 0.4f;
    /// <summary>
    /// Health 19 down to 11 gives yellow, 10 and below gives blue.
    /// </summary>
    private const int SWITCH_TO_YELLOW = 19; // Health value at which the blob switches from red to yellow
    private const int SWITCH_TO_BLUE = 10; // Health value at which the blob switches from yellow to blue
    private const float THROW_FORCE = 20f;
    #endregion

    // blobs to throw
    public LittleBlobAI littleBlob;
    public UnstableBlobAI unstableBlob;

    // path finding
    public PathFinding.WaypointsController waypointController;
    public LayerMask obstaclesMask;
    public LayerMask groundMask;
    public GameObject spitBasePositionObject; // position that specifies from where blobs are spitted
    public BoxCollider2D mainCollider;

    // debug
    public bool drawPath;

    // Rigidbody of the blob
    private Rigidbody2D rb2D;
    private BoxCollider2D collider2d; // for spitting
    private WaypointsController.WaypointConnection[] currentPath;
    private GameObject pathTarget;

    private WaypointsController.WaypointConnection currWaypointTarget;
    private int currPathIndex;

    [SerializeField]
    private float timeBetweenThrows = 3f; // Minimum time between each throw
    private Vector2 throwForce = Vector2.zero; // how much force to apply to the littleblob
    private Vector2 throwDirection = Vector2.zero; // to where to throw the littleblob
    [SerializeField]
    private float jumpForce = 800f; // Jump Power
    [SerializeField]
    private float patrolSpeed = 2f; // Movement speed during patrolling phase
    [SerializeField]
    private float chaseSpeed = 2f; // Movement speed during chasing phase
    private float forceModule; // used to compute the right force to apply to littleblob
    private bool isMoving = true;
    private float idleTimer = 0; // Idle time (in seconds) required before the next attack
    private float idleTime = 0; // Time (in seconds) elapsed since the last attack
    private float jumpStuckTime;
    private bool isJumping = false;
    private bool isLastWaypoint = false;

    [SerializeField, Tooltip("How long (in seconds) does the blob wait in between path recalculation.")]
    private float refreshPathInterval = 0.3f; // how often (in seconds) to recalculate the path
    private float lastPathCalculationTime;

    // Used for initialization
    private void Start()
    {
        SwitchToPatrolling();
        // With the default 3 s between throws this is 2.5, so the first attack is allowed 0.5 s
        // after the chase begins instead of a full interval.
        idleTimer = timeBetweenThrows - 0.5f; // start attacking just after the first frame
        idleTime = 0;

        rb2D = GetComponent<Rigidbody2D>();
        collider2d = GetComponent<BoxCollider2D>();
    }

    public override void Killed()
    {
        animator.SetTrigger("IsDead");
        blobStateType = BlobStateType.Dead;
    }

    // Do additional stuff when the blob got stunned from another blob
    public override void StunBegan()
    {
        // if the boss is in the middle of a jump, his reaction has to wait until the jump is completed
        if (isJumping) return;

        Debug.Log("Stunned");
        movementSpeed = 0; // stop moving
        animator.ResetTrigger("IsMoving"); //Stop walking animation too
        DisableMoving();
        base.StunBegan();
    }

    public override void StunEnded()
    {
        // if the boss is in the middle of a jump, his reaction has to wait until the jump is completed
        if (isJumping) return;

        EnableMoving();
        SwitchToPatrolling();
    }

    // Triggers when blob has taken damage, if takes too much damage, it dies.
    public override void OnDamageTaken()
    {
        // if the boss is in the middle of a jump, his reaction has to wait until the jump is completed
        if (isJumping) return;

        if (blobState.CurrentHealth > 0)
        {
            animator.SetTrigger("IsHurt");
            ColorUpdate();
        }
    }

    public override void PatrollingState()
    {
        if (IsInLineOfSight())
        {
            SwitchToChasing();
        }
    }

    public override void ChasingState()
    {
        if (!IsInLineOfSight())
        {
            SwitchToPatrolling();
        }
        else if (IsInAttackRange() && idleTime >= idleTimer)
        {
            idleTime = 0;
            SwitchToAttack();
        }
    }

    public override void AttackingState()
    {
        FaceTarget(Context.PlayerState.transform.position.x);

        if (!Context.PlayerState.IsAlive)
        {
            SwitchToPatrolling();
        }
        else if (!IsInAttackRange())
        {
            SwitchToPatrolling();
        }
    }

    protected override void Update()
    {
        // if the boss is in the middle of a jump, his state update has to wait until the jump is completed
        if (isJumping) return;

        base.Update();
    }

    private void FixedUpdate()
    {
        // Time.deltaTime inside FixedUpdate returns the fixed step, so this counts physics time.
        idleTime += Time.deltaTime;

        // if idleTime is > idleTimer and blob is in attacking state just enter AttackingState() and throw and wait
        // for animation to trigger ThrowLittleBlob()

        Stop();

        // A new path is requested when none exists and the pathfinder is idle, or when the refresh
        // interval has passed, so the route follows a moving target.
        if ((currentPath == null && PathFinding.Pathfinder.Instance.Result == Pathfinder.PathResult.Success) // only if the path isn't calculated yet
            || Time.time - lastPathCalculationTime > refreshPathInterval)
        {
            CalculatePath();
        }

        if (blobStateType == BlobStateType.Patrolling)
        {
            PatrollingStep();
        }

        // MovePath runs in every state; in Attacking the speed is 0, so it only turns the blob and
        // does not move it.
        MovePath();

        animator.SetBool("IsGrounded", IsGrounded());
    }

    // Updates the blob status and color given a certain value of Health.
    // If health value > SWITCH_TO_YELLOW the blob keeps its current color
    // If health value beween SWITCH_TO_YELLOW and SWITCH_TO_BLUE, the blob is colored yellow
    // If health value <= SWITCH_TO_BLUE, the blob is colored blue
    void ColorUpdate()
    {
        if (blobState.CurrentHealth <= SWITCH_TO_YELLOW && blobState.CurrentHealth > SWITCH_TO_BLUE
            && blobState.AttackableColor != AttackColor.YELLOW)
        {
            blobState.AttackableColor = AttackColor.YELLOW;
        }
        else if (blobState.CurrentHealth <= SWITCH_TO_BLUE
            && blobState.AttackableColor != AttackColor.BLUE)
        {
            blobState.AttackableColor = AttackColor.BLUE;
        }
    }

    private void CalculatePath()
    {
        if (pathTarget == null)
        {
            return;
        }

        // adjust the movement speed depending on the state of the blob
        if (!isJumping)
        {
            switch (blobStateType)
            {
                case BlobStateType.Patrolling:
                    movementSpeed = patrolSpeed;
                    break;

                case BlobStateType.Chasing:
                    movementSpeed = chaseSpeed;
                    break;

                case BlobStateType.Attacking:
                    movementSpeed = 0;
                    break;
            }
        }
        else
        {
            // If the blob is jumping it is not really touching the ground, so the check has to be only made after a certain time.
            // Otherwise it is possible that the blob is only touching the block on top of the first wall waypoint when he initiated the jump, which
            // leads to a false detection of successful jumping.
            if (IsGrounded())
            {
                // Counts down only while grounded; in the air the timer holds its value.
                jumpStuckTime -= Time.fixedDeltaTime;
                if (jumpStuckTime < 0)
                {
                    isJumping = false;
                }
            }
            // No replanning while airborne: a new path would reset the index and the jump flag in
            // the middle of a jump.
            return;
        }

        currentPath = PathFinding.Pathfinder.Instance.FindPath(
            waypointController,
            mainCollider.bounds.center,
            pathTarget.transform.position,
            PathFinding.Pathfinder.Instance.OptimizedEuclideanDistance,
            obstaclesMask,
            true);

        if ((currentPath != null) && (currentPath.Length > 0))
        {
            // With a single waypoint the blob is already on its final leg, so edge checks are
            // applied to it.
            isLastWaypoint = (currentPath.Length == 1) ? true : false;
            currPathIndex = 0;
            isJumping = false;
            currWaypointTarget = currentPath[0];
        }

        lastPathCalculationTime = Time.time;
    }

    private void MovePath()
    {
        Stop();
        if (currentPath == null)
            return;

        if (currPathIndex >= currentPath.Length)
            return;

        // Advances as soon as the x distance fits the tolerance, so falls and jumps count as
        // reached when aligned horizontally, before landing.
        if (Mathf.Abs(mainCollider.bounds.center.x - currWaypointTarget.toNode.position.x) <= MIN_WAYPOINT_X_DISTANCE)
        {
            currPathIndex++;

            // Set before the bounds check, so it is already correct for the waypoint chosen below.
            isLastWaypoint = (currPathIndex == currentPath.Length - 1) ? true : false;

            if (currPathIndex < currentPath.Length)
            {
                currWaypointTarget = currentPath[currPathIndex];

                if (currWaypointTarget.action == Node.AIAction.Jump)
                {
                    // Only starts the take-off animation; the actual jump force comes later
                    // through StartJumpingAnimationComplete.
                    animator.SetBool("IsJumping", true);
                }
                else
                {
                    StopJumping();
                }
            }
            else // the last waypoint has been reached
            {
                // switch off the jumping flag if the last waypoint was reached by a jump
                if (currWaypointTarget.action == Node.AIAction.Jump)
                {
                    StopJumping();
                }
                return;
            }
        }

        switch (currWaypointTarget.action)
        {
            case Node.AIAction.Walk:
                // Only the last waypoint of a walk is checked for ledges; intermediate waypoints
                // are trusted as safe to walk off.
                MakeAStep(currWaypointTarget.toNode.position.x, !isLastWaypoint);

                break;

            case Node.AIAction.Fall:
                // Falls use the same step; going off the ledge is expected here, so the edge check
                // is skipped except on the last leg.
                MakeAStep(currWaypointTarget.toNode.position.x, !isLastWaypoint);

                break;

            case Node.AIAction.Jump:
                JumpingStep(currWaypointTarget.toNode.position.x);
                break;
        }
    }

    /// <summary>
    /// safeNode true skips the ledge check. The default false means callers that leave it out get
    /// the cautious behaviour.
    /// </summary>
    private void MakeAStep(float targetX, bool safeNode = false)
    {
        Stop();
        if (!isMoving) return;
        FaceTarget(targetX);

        // Ledge guard: when grounded now but not after one more step, the blob walks on only if
        // ground lies within UNSAFE_FALL_MAX_HEIGHT below the leading edge.
        if (!safeNode && IsGrounded())
        {
            if (!IsGrounded(-transform.localScale.x * movementSpeed * Time.fixedDeltaTime))
            {
                // The ray starts half a collider width ahead in the facing direction, as
                // -localScale flips the offset.
                if (Physics2D.Raycast(mainCollider.bounds.center + (-transform.localScale * mainCollider.bounds.extents.x),
                                            Vector2.down, UNSAFE_FALL_MAX_HEIGHT, groundMask).transform == null)
                {
                    return;
                }
            }
        }

        // move
        rb2D.velocity = new Vector2(-transform.localScale.x * movementSpeed, rb2D.velocity.y);
    }

    // Stops the blob from moving
    private void Stop()
    {
        rb2D.velocity = new Vector2(0f, rb2D.velocity.y);
    }

    private void PatrollingStep()
    {
        // Swaps between the two patrol points on arrival; any other target, such as the player,
        // stays as it is.
        if (Mathf.Abs(mainCollider.bounds.center.x - pathTarget.transform.position.x) <= MIN_WAYPOINT_X_DISTANCE)
        {
            if (pathTarget == patrolWaypoints[0].gameObject)
            {
                pathTarget = patrolWaypoints[1].gameObject;
            }
            else if (pathTarget == patrolWaypoints[1].gameObject)
            {
                pathTarget = patrolWaypoints[0].gameObject;
            }
        }
    }

    private void ChooseWaypointToPatrol()
    {
        // Picks the patrol point from the current facing, so the patrol starts in the direction
        // the blob already looks.
        if (transform.localScale.x == FACING_LEFT)
        {
            pathTarget = patrolWaypoints[0].gameObject;
        }
        else
        {
            pathTarget = patrolWaypoints[1].gameObject;
        }
    }

    private void InitJumping(Vector2 fromPos, Vector2 toPos)
    {
        // apply jumping force
        rb2D.AddForce(jumpForce * Vector2.up);

        // reduce speed to ensure jump is controllable
        movementSpeed = JUMP_HORIZ_SPEED;

        // setting up jumping flag
        isJumping = true;
        // The grace timer is reset on every take-off.
        jumpStuckTime = JUMP_STUCK_TIME;

        // The take-off animation has played its part, so the flag is cleared to avoid a second
        // trigger.
        animator.SetBool("IsJumping", false);
    }

    private void StopJumping()
    {
        isJumping = false;
        animator.SetBool("IsJumping", false);
    }

    private void JumpingStep(float targetX)
    {
        // Steps towards the landing x in the air and stops once aligned, letting gravity finish
        // the landing.
        if (Mathf.Abs(mainCollider.bounds.center.x - targetX) > MIN_WAYPOINT_X_DISTANCE)
        {
            MakeAStep(targetX, true);
        }
        else
        {
            Stop();
        }
    }

    /// <summary>
    /// xOffset moves the whole test box sideways, which lets a ledge check look at the spot one
    /// step ahead.
    /// </summary>
    private bool IsGrounded(float xOffset = 0f)
    {
        // OverlapArea takes two opposite corners, not a size: top-left here and, on the next line,
        // bottom-right GROUND_CHECK_OFFSET below the feet.
        Vector2 topLeft = new Vector2(mainCollider.bounds.center.x - mainCollider.bounds.extents.x + xOffset,
                                        mainCollider.bounds.center.y + mainCollider.bounds.extents.y);
        Vector2 bottomRight = new Vector2(mainCollider.bounds.center.x + mainCollider.bounds.extents.x + xOffset,
                                        mainCollider.bounds.center.y - (mainCollider.bounds.extents.y + GROUND_CHECK_OFFSET));

        return Physics2D.OverlapArea(topLeft, bottomRight, obstaclesMask);
    }
    
    // Switches the state of the blob to patrolling
    private void SwitchToPatrolling()
    {
        Debug.Log("Switched to patrolling");
        animator.SetTrigger("IsMoving");
        movementSpeed = patrolSpeed;

        // Clears the old route and the pathfinder state so the next FixedUpdate plans towards the
        // new target.
        ResetPath();
        ChooseWaypointToPatrol();
        blobStateType = BlobStateType.Patrolling;
    }

    // Switches the state of the blob to chasing
    private void SwitchToChasing()
    {
        Debug.Log("Switched to chasing");
        movementSpeed = chaseSpeed;

        ResetPath();
        // Chasing plans towards the player's object, so the periodic refresh follows the player as
        // they move.
        pathTarget = Context.PlayerState.gameObject;
        blobStateType = BlobStateType.Chasing;
    }

    // Switches the state of the blob to attacking mode
    private void SwitchToAttack()
    {
        Debug.Log("Switched to attacking");
        animator.SetTrigger("IsAttacking");
        movementSpeed = 0;
        FaceTarget(Context.PlayerState.transform.position.x);
        blobStateType = BlobStateType.Attacking;
    }

    // Called via AnimationEvent when the death animation of the blob is completed
    public void KilledAnimationComplete()
    {
        // Runs the base death handling only after the animation, because the override of Killed
        // only plays it.
        base.Killed();
    }

    // When the blob jumps, this function is called via AnimationEvent from the jump begin animation, and given a target starts the jump
    public void StartJumpingAnimationComplete()
    {
        // The jump always aims at the current waypoint target, which must still be the jump
        // connection at this point.
        InitJumping(mainCollider.bounds.center, currWaypointTarget.toNode.position);
    }

    // When the blob attacks, this function is called via AnimationEvent from the start of the attack animation,
    // and specifies what the blob should do when attack starts
    public void SpittingAnimationStart()
    {
        collider2d.enabled = true;
    }

    // When the blob attacks, this function is called via AnimationEvent from the end of the attack animation,
    // and specifies what the blob should do when attack ends
    public void SpittingAnimationComplete()
    {
        collider2d.enabled = true;
        // After a spit the blob goes back to patrolling and takes the route from scratch; chasing
        // resumes only when the player is seen again.
        SwitchToPatrolling();
    }

    // Called via AnimationEvent when the blob stops being hurt
    void OnHurtAnimationCompleted()
    {
        switch (blobStateType)
        {
            case BlobStateType.Patrolling:
                FaceTarget(Context.PlayerState.transform.position.x);
                SwitchToPatrolling();
                break;

            case BlobStateType.Chasing:
                FaceTarget(Context.PlayerState.transform.position.x);
                SwitchToPatrolling();
                break;

            // Stunned keeps its state and only replays the stun animation; the other states go
            // back to patrolling facing the player.
            case BlobStateType.Stunned:
                animator.SetTrigger("IsStunned");
                break;

            case BlobStateType.Attacking:
                FaceTarget(Context.PlayerState.transform.position.x);
                SwitchToPatrolling();
                break;
        }
    }

    // Lets the blob move
    public void EnableMoving()
    {
        isMoving = true;
    }

    // Stops the blob from moving
    public void DisableMoving()
    {
        isMoving = false;
    }

    // Called to switch the blob to falling state 
    private void SwitchToFalling()
    {
        if (Mathf.Abs(rb2D.velocity.y) < UNSAFE_FALL_MAX_HEIGHT)
        {
            animator.SetTrigger("IsFalling");
        }
    }

    // Called to Instantiate a new little blob on attack
    private void ThrowLittleBlob()
    {
        // The upward part grows with horizontal distance, going from 0 when close to 1 at
        // ATTACK_RANGE (30), so farther throws arc higher.
        throwDirection = new Vector2(-transform.localScale.x, Mathf.Abs(transform.position.x - Context.PlayerState.transform.position.x) / ATTACK_RANGE);
        // Force is 20 × (10 + dx); for example, dx = 15 gives 500 along direction (±1, 0.5).
        forceModule = THROW_FORCE * (10f + Mathf.Abs(transform.position.x - Context.PlayerState.transform.position.x));
        throwForce = throwDirection * forceModule;

        // Above 10 health it spits little blobs, and at 10 or below it spits unstable ones, in
        // step with the switch to blue.
        if (blobState.CurrentHealth > SWITCH_TO_BLUE)
        {
            // The colour passed on is the blob's current attackable colour, so spit blobs match
            // the colour that can currently hurt the boss.
            LittleBlobAI.Spawn(littleBlob, spitBasePositionObject.transform.position, transform.localScale.x, blobState.AttackableColor, transform.localScale.x == 1 ? FACING_LEFT : FACING_RIGHT, BLOB_DAMAGE, throwForce);
        }
        else
        {
            UnstableBlobAI.Spawn(unstableBlob, spitBasePositionObject.transform.position, transform.localScale.x, blobState.AttackableColor, transform.localScale.x == 1 ? FACING_LEFT : FACING_RIGHT, BLOB_DAMAGE, throwForce);
        }
    }

    private void ResetPath()
    {
        currentPath = null;
        currPathIndex = 0;
        PathFinding.Pathfinder.Instance.ResetState();
    }

    //check if the blob is facing the target, if not then flip
    private void FaceTarget(float targetX)
    {
        if ((transform.localScale.x == FACING_LEFT && targetX >= transform.position.x) ||
            (transform.localScale.x == FACING_RIGHT && targetX < transform.position.x))
        {
            // Mirrors by flipping the sign of x and forces y and z to 1; any other scale is lost.
            transform.localScale = new Vector3(transform.localScale.x * -1, 1, 1);
        }
    }

    // Returns true if player is in attack range
    private bool IsInAttackRange()
    {
        // Unlike sight, this uses full 2D distance from the collider centre.
        return (Context.PlayerState.transform.position - mainCollider.bounds.center).magnitude < ATTACK_RANGE;
    }

    // Returns true if the blob sees player
    // The blob has a field of vision of SIGHT_RANGE distance
    private bool IsInLineOfSight()
    {
        if (Context != null)
        {
            // if the player is yet in the zone where the boss can receive damages
            if (Context.PlayerState.transform.position.x > pursuitLimit[0].position.x)
            {
                //if player is in the direction that the blob is facing
                if (transform.localScale.x == Mathf.Sign(mainCollider.bounds.center.x - Context.PlayerState.transform.position.x))
                {
                    //and the blob is close enough
                    if (Mathf.Abs(mainCollider.bounds.center.x - Context.PlayerState.transform.position.x) <= SIGHT_RANGE)
                    {
                        //and there are no obstacles in between
                        RaycastHit2D bossRay = Physics2D.Linecast(mainCollider.bounds.center,
                            Context.PlayerState.transform.position,
                            obstaclesMask);

                        if (bossRay.transform == null)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }
    
    // Used to visualize how the boss is moving
    private void OnDrawGizmos()
    {
        if (!drawPath)
        {
            return;
        }

        if (currentPath != null)
        {
            Gizmos.color = Color.yellow;
            // Drawn from the current position, so a path the blob has partly walked still shows
            // its earlier legs from here.
            Vector2 prevNode = mainCollider.bounds.center;

            for (int i = 0; i < currentPath.Length; i++)
            {
                Gizmos.DrawLine(prevNode, currentPath[i].toNode.position);
                prevNode = currentPath[i].toNode.position;
            }
        }
    }
}
