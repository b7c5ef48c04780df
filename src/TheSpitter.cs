/*
 * Enemy blob that patrols between two waypoints, chases the player along pathfinder routes, and
 * spits paintballs when close. FixedUpdate drives movement: it recomputes a path toward pathTarget
 * (a patrol waypoint or the player), then walks, falls or jumps along each waypoint connection.
 * The overridden BlobAI state hooks switch between patrolling, chasing and attacking, while
 * animation events start jumps, spits and the final death. While isJumping is set, Update and the
 * stun and damage hooks return early until the blob has been grounded long enough. Colour and
 * paintball count change as health drops.
 */
using UnityEngine;
using PathFinding;

public class TheSpitter : BlobAI
{
    private const int SIGHT_RANGE = 40;
    private const float JUMP_HORIZ_SPEED = 5f;
    private const int SPIT_DAMAGE = 1;
    private const float ATTACK_RANGE = 8f;
    /// <summary>
    /// Three paintballs are spat once health is at or below 40% of max health.
    /// </summary>
    private const float THREE_PAINTBALLS_HEALTH_MULTIPLIER = 0.4f;
    private const float FIRST_PAINTBALL_THROW_FORCE = 420f;
    private const float SECOND_PAINTBALL_THROW_FORCE = 550f;
    private const float THIRD_PAINTBALL_THROW_FORCE = 670f;
    /// <summary>
    /// A localScale.x of 1 counts as facing left and -1 as facing right, and movement uses
    /// -localScale.x as the x direction.
    /// </summary>
    private const int FACING_LEFT = 1;
    private const int FACING_RIGHT = -1;
    /// <summary>
    /// A waypoint counts as reached when the horizontal distance to it is at most this value.
    /// </summary>
    private const float MIN_WAYPOINT_X_DISTANCE = 0.4f;
    private const float GROUND_CHECK_OFFSET = 0.02f;
    /// <summary>
    /// Used both as the downward raycast length for the drop check and as the vertical speed limit
    /// in SwitchToFalling.
    /// </summary>
    private const float UNSAFE_FALL_MAX_HEIGHT = 10f;
    private const float JUMP_STUCK_TIME = 0.4f;
    /// <summary>
    /// Health from 12 to 21 gives yellow; 11 and below gives blue.
    /// </summary>
    private const int SWITCH_TO_YELLOW = 21;
    private const int SWITCH_TO_BLUE = 11;

    [SerializeField]
    private float timeBetweenSpits = 3f;
    [SerializeField]
    private float jumpForce = 800f;
    [SerializeField]
    private float patrolSpeed = 2f;
    [SerializeField]
    private float chaseSpeed = 2f;
    [SerializeField, Tooltip("How long (in seconds) does the blob wait in between path recalculation.")]
    private float refreshPathInterval = 0.3f;
    public EnemyPaintball paintBall;
    public WaypointsController waypointController;
    public LayerMask obstaclesMask;
    public LayerMask groundMask;
    public GameObject spitBasePositionObject;
    public BoxCollider2D mainCollider;

    public bool drawPath;

    private Rigidbody2D rb2D;
    private BoxCollider2D collider2d;

    private WaypointsController.WaypointConnection[] currentPath = null;
    private GameObject pathTarget = null;
    /// <summary>
    /// The connection currently being followed; currPathIndex is its index in currentPath.
    /// </summary>
    private WaypointsController.WaypointConnection currWaypointTarget;
    private int currPathIndex;
    /// <summary>
    /// idleTime grows every physics step, and chasing may only attack once it reaches idleTimer,
    /// which acts as the spit cooldown.
    /// </summary>
    private float idleTimer;
    private float idleTime;
    /// <summary>
    /// Counts down while the blob is grounded after a jump; isJumping clears once it goes negative.
    /// </summary>
    private float jumpStuckTime = 0f;
    private bool isMoving = true;
    private bool isJumping = false;
    private bool isLastWaypoint = false;
    private float lastPathCalculationTime;

    /// <summary>
    /// Only plays the death animation and sets the state. base.Killed runs later, from the
    /// KilledAnimationComplete animation event.
    /// </summary>
    public override void Killed()
    {
        animator.SetTrigger("IsDead");
        blobStateType = BlobStateType.Dead;
    }

    /// <summary>
    /// Ignored mid-jump. Otherwise it zeroes speed and blocks stepping before the base handling,
    /// and StunEnded re-enables stepping and returns to patrol.
    /// </summary>
    public override void StunBegan()
    {
        if (isJumping)
            return;

        Debug.Log("Stunned");
        movementSpeed = 0f;

        animator.ResetTrigger("IsMoving");
        DisableMoving();

        base.StunBegan();
    }

    public override void StunEnded()
    {
        if (isJumping)
            return;

        EnableMoving();
        SwitchToPatrolling();
    }

    /// <summary>
    /// Setting idleTime to idleTimer marks the cooldown as elapsed, so a chasing blob in attack
    /// range spits on its next check after being hurt.
    /// </summary>
    public override void OnDamageTaken()
    {
        if (isJumping)
            return;

        if (blobState.CurrentHealth > 0)
        {
            animator.SetTrigger("IsHurt");
            ColorUpdate();
            idleTime = idleTimer;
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
            return;
        }
        else if (IsInAttackRange() && idleTime >= idleTimer)
        {
            idleTime = 0f;
            SwitchToAttack();
        }
    }

    /// <summary>
    /// Falls back to patrolling when the player is dead or out of range. Patrolling returns to
    /// chasing as soon as the player is seen.
    /// </summary>
    public override void AttackingState()
    {
        FaceTarget(Context.PlayerState.transform.position.x);

        if (!Context.PlayerState.IsAlive)
        {
            SwitchToPatrolling();
            return;
        }
        else if (!IsInAttackRange())
        {
            SwitchToPatrolling();
        }
    }

    /// <summary>
    /// Skips the whole base update while airborne from a jump.
    /// </summary>
    protected override void Update()
    {
        if (isJumping)
            return;

        base.Update();
    }

    /// <summary>
    /// For example, health 15 turns yellow and health 11 turns blue. Health above 21 leaves the
    /// colour unchanged.
    /// </summary>
    private void ColorUpdate()
    {
        if(blobState.CurrentHealth <= SWITCH_TO_YELLOW && blobState.CurrentHealth > SWITCH_TO_BLUE && blobState.AttackableColor != AttackColor.YELLOW)
        {
            blobState.AttackableColor = AttackColor.YELLOW;
        }
        else if(blobState.CurrentHealth <= SWITCH_TO_BLUE && blobState.AttackableColor != AttackColor.BLUE)
        {
            blobState.AttackableColor = AttackColor.BLUE;
        }
    }

    private void Start()
    {
        SwitchToPatrolling();
        // The cooldown is half a second shorter than the spit interval, e.g. 3 gives 2.5.
        idleTimer = timeBetweenSpits - 0.5f;
        rb2D = GetComponent<Rigidbody2D>();
        collider2d = GetComponent<BoxCollider2D>();
    }

    private void FixedUpdate()
    {
        //Tick timers
        idleTime += Time.fixedDeltaTime;

        // Velocity is zeroed before any step, so the blob only moves horizontally when a step sets
        // velocity in this same physics tick.
        Stop();
        // && binds tighter than ||, so this recomputes either when no path exists and the
        // pathfinder's last result was a success, or whenever the refresh interval has passed.
        if (currentPath == null && Pathfinder.Instance.Result == Pathfinder.PathResult.Success || Time.time - lastPathCalculationTime > refreshPathInterval)
        {
            CalculatePath();
        }

        if (blobStateType == BlobStateType.Patrolling)
        {
            PatrollingStep();
        }

        MovePath();
        animator.SetBool("IsGrounded", IsGrounded());
    }

    /// <summary>
    /// Needs a target. Outside a jump it sets speed by state and asks the pathfinder for a new
    /// route; during a jump it only runs the landing countdown.
    /// </summary>
    private void CalculatePath()
    {
        if (pathTarget == null)
            return;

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
                    movementSpeed = 0f;
                    break;
            }
        }
        else
        {
            if (IsGrounded())
            {
                // The jumping branch returns before lastPathCalculationTime is updated, so
                // FixedUpdate calls this every physics step. The countdown therefore drops by one
                // fixed step per grounded tick: 0.4 s of ground contact ends the jump.
                jumpStuckTime -= Time.fixedDeltaTime;

                if (jumpStuckTime < 0f)
                    isJumping = false;
            }

            return;
        }

        // The route runs from the collider centre to the target's position.
        currentPath = Pathfinder.Instance.FindPath(waypointController, mainCollider.bounds.center, pathTarget.transform.position,
            new Pathfinder.DistanceHeuristic(Pathfinder.Instance.OptimizedEuclideanDistance),
            obstaclesMask, true);

        // A null or empty result makes MovePath do nothing until the next recalculation.
        if (currentPath != null && currentPath.Length > 0)
        {
            isLastWaypoint = currentPath.Length == 1;
            currPathIndex = 0;
            isJumping = false;
            currWaypointTarget = currentPath[0];
        }

        lastPathCalculationTime = Time.time;
    }

    /// <summary>
    /// Follows currentPath one connection at a time, advancing when within MIN_WAYPOINT_X_DISTANCE
    /// horizontally, then steps according to the connection's action.
    /// </summary>
    private void MovePath()
    {
        Stop();

        if (currentPath == null)
            return;

        if (currPathIndex >= currentPath.Length)
            return;

        if (Mathf.Abs(mainCollider.bounds.center.x - currWaypointTarget.toNode.position.x) <= MIN_WAYPOINT_X_DISTANCE)
        {
            currPathIndex++;
            // isLastWaypoint is passed to MakeAStep as the inverse of safeNode, so only the final
            // connection runs the drop check.
            isLastWaypoint = currPathIndex == currentPath.Length - 1;

            if (currPathIndex < currentPath.Length)
            {
                currWaypointTarget = currentPath[currPathIndex];

                // A jump connection only raises the animator flag. The impulse itself comes from
                // StartJumpingAnimationComplete, which calls InitJumping.
                if (currWaypointTarget.action == Node.AIAction.Jump)
                    animator.SetBool("IsJumping", true);

                else
                    StopJumping();
            }
            else
            {
                // The path is used up. The index stays past the end, so later calls return early
                // until a recalculation resets it.
                if (currWaypointTarget.action == Node.AIAction.Jump)
                    StopJumping();

                return;
            }
        }

        switch (currWaypointTarget.action)
        {
            case Node.AIAction.Walk:
                MakeAStep(currWaypointTarget.toNode.position.x, !isLastWaypoint);
                break;
            case Node.AIAction.Fall:
                MakeAStep(currWaypointTarget.toNode.position.x, !isLastWaypoint);
                break;
            case Node.AIAction.Jump:
                JumpingStep(currWaypointTarget.toNode.position.x);
                break;
        }
    }

    /// <summary>
    /// When the target is not marked safe and the blob is grounded, it probes whether the next step
    /// would leave the ground. If so, it casts down from the leading edge and refuses to move when
    /// no ground lies within 10 units.
    /// </summary>
    private void MakeAStep(float targetX, bool safeNode = false)
    {
        Stop();
        if (!isMoving)
            return;

        FaceTarget(targetX);

        if (!safeNode && IsGrounded(0f))
        {
            // The offset is one step's travel; for example, facing left at speed 2 with a 0.02 s
            // fixed step gives -0.04.
            if (!IsGrounded(-transform.localScale.x * movementSpeed * Time.fixedDeltaTime)) //We check if the next step would leave the ground.
            {
                RaycastHit2D unsafeFallCheck = Physics2D.Raycast(mainCollider.bounds.center + (-transform.localScale * mainCollider.bounds.extents.x),
                Vector2.down, UNSAFE_FALL_MAX_HEIGHT, groundMask);
                if (unsafeFallCheck.transform == null)
                    return;
            }
        }

        rb2D.velocity = new Vector2(-transform.localScale.x * movementSpeed, rb2D.velocity.y);
    }

    /// <summary>
    /// Clears horizontal velocity but keeps vertical velocity, so gravity and jumps continue.
    /// </summary>
    private void Stop()
    {
        rb2D.velocity = new Vector2(0f, rb2D.velocity.y);
    }
    
    /// <summary>
    /// Swaps the target between the two patrol waypoints once one is reached. A target that is
    /// neither waypoint, such as the player, is left unchanged.
    /// </summary>
    private void PatrollingStep()
    {
        //Switch going right and left.
        if (Mathf.Abs(mainCollider.bounds.center.x - pathTarget.transform.position.x) <= MIN_WAYPOINT_X_DISTANCE)
        {
            if (pathTarget == patrolWaypoints[0].gameObject)
                pathTarget = patrolWaypoints[1].gameObject;

            else if (pathTarget == patrolWaypoints[1].gameObject)
                pathTarget = patrolWaypoints[0].gameObject;
        }
    }

    /// <summary>
    /// Facing left targets waypoint 0; any other scale targets waypoint 1.
    /// </summary>
    private void ChooseWaypointToPatrol()
    {
        if (transform.localScale.x == FACING_LEFT)
        {
            pathTarget = patrolWaypoints[0].gameObject;
            return;
        }
        else
        {
            pathTarget = patrolWaypoints[1].gameObject;
            return;
        }
    }

    /// <summary>
    /// Applies an upward force once, fixes horizontal speed at 5, and starts the landing countdown.
    /// </summary>
    private void InitJumping(Vector2 fromPos, Vector2 toPos)
    {
        rb2D.AddForce(jumpForce * Vector2.up);
        movementSpeed = JUMP_HORIZ_SPEED;
        isJumping = true;
        jumpStuckTime = JUMP_STUCK_TIME;
        animator.SetBool("IsJumping", false);
    }

    private void StopJumping()
    {
        isJumping = false;
        animator.SetBool("IsJumping", false);
    }

    /// <summary>
    /// Steers toward the landing x without the drop check, and holds still once within reach.
    /// </summary>
    private void JumpingStep(float targetX)
    {
        if (Mathf.Abs(mainCollider.bounds.center.x - targetX) > MIN_WAYPOINT_X_DISTANCE)
            MakeAStep(targetX, true);
        else
            Stop();
    }

    /// <summary>
    /// Tests a box spanning the collider's full width and height plus 0.02 below its bottom,
    /// shifted by xOffset. It is true when any collider on obstaclesMask overlaps the box.
    /// </summary>
    private bool IsGrounded(float xOffset = 0)
    {
        Vector2 checkPoint1 = new Vector2(mainCollider.bounds.center.x - mainCollider.bounds.extents.x + xOffset,
            mainCollider.bounds.center.y + mainCollider.bounds.extents.y);
        Vector2 checkPoint2 = new Vector2(mainCollider.bounds.center.x + mainCollider.bounds.extents.x + xOffset,
            mainCollider.bounds.center.y - (mainCollider.bounds.extents.y + GROUND_CHECK_OFFSET));
        return Physics2D.OverlapArea(checkPoint1, checkPoint2, obstaclesMask);
    }

    /// <summary>
    /// Clears both this route and the shared pathfinder state, then picks the waypoint the blob is
    /// facing.
    /// </summary>
    private void SwitchToPatrolling()
    {
        Debug.Log("Switched to patrolling");

        animator.SetTrigger("IsMoving");
        movementSpeed = patrolSpeed;
        ResetPath();
        ChooseWaypointToPatrol();
        blobStateType = BlobStateType.Patrolling;
    }

    private void SwitchToChasing()
    {
        Debug.Log("Switched to chasing");

        movementSpeed = chaseSpeed;
        ResetPath();
        pathTarget = Context.PlayerState.gameObject;
        blobStateType = BlobStateType.Chasing;
    }

    /// <summary>
    /// Keeps the current path, but speed 0 makes every step set zero velocity. CalculatePath also
    /// keeps speed at 0 while attacking.
    /// </summary>
    private void SwitchToAttack()
    {
        Debug.Log("Switched to attacking");

        animator.SetTrigger("IsAttacking");
        movementSpeed = 0f;
        FaceTarget(Context.PlayerState.transform.position.x);

        blobStateType = BlobStateType.Attacking;
    }

    public void KilledAnimationComplete()
    {
        base.Killed();
    }

    /// <summary>
    /// Called by an animation event: the jump force is applied only when the start-jump animation
    /// reaches this point.
    /// </summary>
    public void StartJumpingAnimationComplete()
    {
        InitJumping(mainCollider.bounds.center, currWaypointTarget.toNode.position);
    }

    public void SpittingAnimationStart()
    {
        collider2d.enabled = true;
    }

    /// <summary>
    /// After a spit the blob returns to patrolling; it chases again on the next patrol tick that
    /// sees the player.
    /// </summary>
    public void SpittingAnimationComplete()
    {
        collider2d.enabled = true;
        SwitchToPatrolling();
    }

    /// <summary>
    /// Except when stunned, the blob turns toward the player and restarts patrolling. A stunned
    /// blob replays the stun animation instead.
    /// </summary>
    private void OnHurtAnimationCompleted()
    {
        switch(blobStateType)
        {
            case BlobStateType.Patrolling:
                FaceTarget(Context.PlayerState.transform.position.x);
                SwitchToPatrolling();
                break;
            case BlobStateType.Chasing:
                FaceTarget(Context.PlayerState.transform.position.x);
                SwitchToPatrolling();
                break;
            case BlobStateType.Stunned:
                animator.SetTrigger("IsStunned");
                break;
            case BlobStateType.Attacking:
                FaceTarget(Context.PlayerState.transform.position.x);
                SwitchToPatrolling();
                break;
        }
    }
    
    public void EnableMoving()
    {
        isMoving = true;
    }

    public void DisableMoving()
    {
        isMoving = false;
    }

    public void SwitchToFalling()
    {
        // Plays the falling animation only while vertical speed is below 10.
        if (Mathf.Abs(rb2D.velocity.y) < UNSAFE_FALL_MAX_HEIGHT)
            animator.SetTrigger("IsFalling");
    }

    private void SpitPaintball()
    {
        float throwForce = SECOND_PAINTBALL_THROW_FORCE;//550f;
        int numberOfPaintballs = 1;

        // For example, with max health 30, three paintballs start at health 12 or lower.
        if(blobState.CurrentHealth <= THREE_PAINTBALLS_HEALTH_MULTIPLIER * blobState.MaxHealth)
            numberOfPaintballs = 3;

        for (int i = 0; i < numberOfPaintballs; i ++)
        {
            if (numberOfPaintballs == 3)
            {
                switch (i)
                {
                    case 0://First paintball fired
                        throwForce = FIRST_PAINTBALL_THROW_FORCE; //420f;
                        break;

                    case 1://Second paintball fired
                        throwForce = SECOND_PAINTBALL_THROW_FORCE; //550f;
                        break;

                    case 2://Third paintball fired
                        throwForce = THIRD_PAINTBALL_THROW_FORCE; //670f;
                        break;
                }
            }

            // Each paintball is launched toward +1 when scale x is exactly 1, otherwise toward -1.
            EnemyPaintball.Spawn(paintBall, spitBasePositionObject.transform.position, transform.localScale.x, blobState.AttackableColor,
            (transform.localScale.x == 1f) ? 1 : -1, SPIT_DAMAGE, throwForce);
        }
    }

    public void SpitAttack()
    {
        SpitPaintball();
    }

    /// <summary>
    /// Also resets the pathfinder singleton, so any other user of that instance loses its state
    /// too.
    /// </summary>
    private void ResetPath()
    {
        currentPath = null;
        currPathIndex = 0;
        Pathfinder.Instance.ResetState();
    }

    /// <summary>
    /// Flips when the target lies behind the current facing; a target at exactly the blob's x
    /// counts as being on the right. Y and z scale are forced to 1.
    /// </summary>
    private void FaceTarget(float targetX)
    {
        if ((transform.localScale.x == FACING_LEFT && targetX >= transform.position.x) ||
            (transform.localScale.x == FACING_RIGHT && targetX < transform.position.x))
        {
            transform.localScale = new Vector3(transform.localScale.x * -1, 1f, 1f);
        }
    }

    private bool IsInAttackRange()
    {
        // Uses the full 2D distance from the collider centre, which must be under 8.
        return ((Context.PlayerState.transform.position - mainCollider.bounds.center).magnitude < ATTACK_RANGE);
        
    }

    /// <summary>
    /// Sight needs all of the following: the player is past pursuitLimit[0] in x; the blob faces
    /// the player; the player is within 40 units horizontally; and a linecast to the player hits
    /// nothing on obstaclesMask.
    /// </summary>
    private bool IsInLineOfSight()
    {
        if (Context != null)
        {
            if (Context.PlayerState.transform.position.x > pursuitLimit[0].position.x)
            {
                // Mathf.Sign returns 1 for zero, so a player at the same x counts as being on the
                // left.
                if (transform.localScale.x == Mathf.Sign(mainCollider.bounds.center.x - Context.PlayerState.transform.position.x))
                {
                    if (Mathf.Abs(mainCollider.bounds.center.x - Context.PlayerState.transform.position.x) <= SIGHT_RANGE)
                    {
                        RaycastHit2D sightCheck = Physics2D.Linecast(mainCollider.bounds.center,
                            Context.PlayerState.transform.position, obstaclesMask);

                        if (sightCheck.transform == null)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    private void OnDrawGizmos()
    {
        if (!drawPath)
            return;

        if (currentPath != null)
        {
            Gizmos.color = Color.yellow;

            Vector2 from = mainCollider.bounds.center;

            for (int i = 0; i < currentPath.Length; i++)
            {
                // Draws each connection end to end, starting from the blob's centre.
                Gizmos.DrawLine(from, currentPath[i].toNode.position);
                from = currentPath[i].toNode.position;
            }
        }
    }
}
