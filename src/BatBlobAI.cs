/*
 * Flying blob that patrols between waypoints in 2D and fires bursts of laserballs at the player.
 * Each frame the base Update runs PatrollingState, which after a cooldown switches to Attacking
 * and tilts the sprite toward the player. The attack animation then calls FirePaintball and
 * OnAttackingAnimationCompleted, so a burst of shotsQuantity shots is built from repeated
 * patrol-to-attack cycles. Being shot down lets it fall under physics, and the stun, take-off and
 * return steps then fly it back to where it fell before patrol and cooldown resume. shotsCounter,
 * timeOfReturn and the two saved positions carry state between these steps.
 */
using UnityEngine;

public class BatBlobAI : BlobAI {

    private const int FACING_LEFT = 1;
    private const int FACING_RIGHT = -1;
    private const int DAMAGE_DEAL_ON_HIT = 1;
    private const int DAMAGE_DEAL_ON_PAINTBALL = 1;
    [SerializeField] private float attackRange = 4f;
    [SerializeField] private float cooldownTime = 3f;
    [SerializeField] private float patrolSpeed = 1f;
    [SerializeField] private float returnSpeed = 2f;
    [SerializeField] private EnemyLaserball laserball;
    [SerializeField] private LayerMask obstaclesMask = 0;
    [SerializeField] private int shotsQuantity = 3;
    [SerializeField] private float ballSpeed = 1000f;
    /// <summary>
    /// Time the last burst ended or the last return finished; attacks wait cooldownTime after it.
    /// Since it starts at 0, the first attack can come cooldownTime seconds into play.
    /// </summary>
    private float timeOfReturn;
    /// <summary>
    /// Shots left in the current burst; a value equal to shotsQuantity means no burst has started
    /// yet.
    /// </summary>
    private int shotsCounter;
    /// <summary>
    /// Player position captured when an attack starts; FirePaintball aims at this point, not at
    /// where the player is when the shot fires.
    /// </summary>
    private Vector3 playerPositionSaved = Vector3.zero;
    /// <summary>
    /// Where the blob was when shot down; MoveReturn flies back to this point.
    /// </summary>
    private Vector3 patrolPositionSaved = Vector3.zero;
    
    public override void OnDamageTaken() {
        if (blobState.CurrentHealth > 0) {
            // Clears any aiming tilt left from an attack before the hurt animation plays;
            // OnHurtAnimationCompleted picks what follows.
            transform.eulerAngles = Vector3.zero;
            animator.SetTrigger("isHurt");
        }
    }
    
    public override void IdleState()
    {
        // Starts a fresh patrol from the first waypoint with a full burst available, then hands
        // over to Patrolling from the next frame.
        movementSpeed = patrolSpeed;
        waypointGoal = 0;
        blobStateType = BlobStateType.Patrolling;
        shotsCounter = shotsQuantity;
    }

    public override void PatrollingState() {    
        // Example: with cooldownTime 3 and a burst ending at t=10, nothing in this block runs
        // until after t=13, but the blob keeps moving along its waypoints below.
        if ((Time.time > timeOfReturn + cooldownTime)) {
            // A full counter means a new burst, which needs range, facing and a clear line; once a
            // shot has fired, facing and a clear line are enough to keep firing.
            if (shotsCounter == shotsQuantity)
            {
                if (IsPlayerAttackable())
                {
                    blobStateType = BlobStateType.Attacking;
                    playerPositionSaved = Context.PlayerState.transform.position;
                    // Mathf.Sign gives 1 when the player is left of the blob or level with it, and
                    // -1 when right, so the sprite turns toward the player.
                    transform.localScale = new Vector3(Mathf.Sign(transform.position.x - Context.PlayerState.transform.position.x), 1f, 1f);
                    // The z tilt points the sprite at the player: with the player at (-3,-3)
                    // relative to the blob, scale.x is 1, the first term is 0 and SignedAngle from
                    // left to (-3,-3) is 45, giving 45 degrees; with scale.x at -1 the first term
                    // adds 180 for the flipped sprite.
                    transform.eulerAngles = new Vector3(0, 0, 90 * (1 - transform.localScale.x) + Vector2.SignedAngle(Vector3.left, Context.PlayerState.transform.position - transform.position));
                    animator.SetTrigger("isAttacking");
                }
            } else if (shotsCounter > 0) {
                if (IsPlayerVisible()) {
                    blobStateType = BlobStateType.Attacking;
                    playerPositionSaved = Context.PlayerState.transform.position;
                    transform.localScale = new Vector3(Mathf.Sign(transform.position.x - Context.PlayerState.transform.position.x), 1f, 1f);
                    transform.eulerAngles = new Vector3(0, 0, 90 * (1 - transform.localScale.x) + Vector2.SignedAngle(Vector3.left, Context.PlayerState.transform.position - transform.position));
                    animator.SetTrigger("isAttacking");
                }
                else {
                    // Losing sight mid-burst ends it early: the counter refills, the tilt clears
                    // and the cooldown restarts from now.
                    shotsCounter = shotsQuantity;
                    blobStateType = BlobStateType.Patrolling;
                    transform.eulerAngles = Vector3.zero;
                    timeOfReturn = Time.time;
                }
            } else
            {
                // The counter reached zero, so the burst is over; refill and start the cooldown.
                shotsCounter = shotsQuantity;
                blobStateType = BlobStateType.Patrolling;
                transform.eulerAngles = Vector3.zero;
                timeOfReturn = Time.time;
            }
        }
        // Movement runs on every patrolling frame, including the frame an attack starts, and it
        // rewrites localScale to face the current waypoint.
        MoveWayPoint();
    }

    public override void MoveWayPoint() {
        // A waypoint counts as reached within one unit of full 2D distance; patrolWaypoints must
        // not be empty.
        if ((patrolWaypoints[waypointGoal].transform.position - transform.position).magnitude < 1f) {
            waypointGoal++;
            if (waypointGoal == patrolWaypoints.Count) {
                waypointGoal = 0;
            }
        }
        // Moves straight toward the waypoint in both x and y at movementSpeed units per second.
        transform.Translate((patrolWaypoints[waypointGoal].transform.position - transform.position).normalized * movementSpeed * Time.deltaTime);
        // Faces the waypoint with the same sign rule used for the player, so IsFacedToPlayer holds
        // when the player is on the same side as the waypoint ahead.
        transform.localScale = new Vector3(Mathf.Sign(transform.position.x - patrolWaypoints[waypointGoal].transform.position.x), 1f, 1f);
    }

    public override void ReturnState() {
        MoveReturn();
    }

    public override void StunBegan()
    {
        blobStateType = BlobStateType.Stunned;
        boxCollider.isTrigger = false;
        animator.SetTrigger("isGrounded");
    }

    public override void StunEnded()
    {
        animator.SetTrigger("isTakingOff");
        // Back to a trigger collider with a kinematic body, so physics stops moving it; TakeOff
        // then waits for OnTakeOffAnimationCompleted to start the return.
        boxCollider.isTrigger = true;
        rigidBody.isKinematic = true;
        blobStateType = BlobStateType.TakeOff;
    }

    /*
     * Player is in range, there are no obstacles between, and the player is on the same side as the direction towards blob is facing.
     */
    private bool IsPlayerAttackable()
    {
        if(Context == null || Context.PlayerState == null || !Context.PlayerState.IsAlive)
        {
            return false;
        }

        // The linecast runs only when facing and range have already passed.
        return IsFacedToPlayer() && IsInRangeToPlayer() && IsNoObtaclesBetween();
    }

    private bool IsPlayerVisible()
    {
        if (Context.PlayerState == null || !Context.PlayerState.IsAlive)
        {
            return false;
        }

        return IsFacedToPlayer() && IsNoObtaclesBetween();
    }

    private bool IsFacedToPlayer() {
        // Mathf.Sign returns 1 for zero, so a player directly above or below counts as faced only
        // while scale.x is 1.
        return Mathf.Sign(transform.position.x - Context.PlayerState.transform.position.x) ==
            transform.localScale.x;
    }

    private bool IsInRangeToPlayer() {
        return (transform.position - Context.PlayerState.transform.position).magnitude < attackRange;
    }

    private bool IsNoObtaclesBetween() {
        // Any collider on obstaclesMask along the segment blocks the shot; a mask of 0 matches no
        // layers, so nothing blocks until a mask is set.
        return Physics2D.Linecast(transform.position, Context.PlayerState.transform.position, obstaclesMask).collider == null;
    }
    
    private void MoveReturn() {       
        // Arrival is any distance of 0.1 or less; it restores patrol speed and restarts the attack
        // cooldown.
        if ((patrolPositionSaved - transform.position).magnitude > 0.1) {
            transform.Translate((patrolPositionSaved - transform.position).normalized * movementSpeed * Time.deltaTime);
        } else {           
            movementSpeed = patrolSpeed;
            blobStateType = BlobStateType.Patrolling;
            timeOfReturn = Time.time;
        }
    }

    /*
     * Is fired by the animation when firing frame is played
     */
    public void FirePaintball() {
        // Direction comes from playerPositionSaved, so every shot heads from the blob's current
        // position toward the point captured when that attack began.
        EnemyLaserball.Spawn(
            laserball,      // prefab
            transform.position, // position
            DAMAGE_DEAL_ON_PAINTBALL, //damage to deal
            blobState.AttackableColor,
            (playerPositionSaved - transform.position).normalized,
            1,
            ballSpeed);             // speed
        // Reaching 0 makes the next PatrollingState end the burst.
        shotsCounter--;
    }

    /**
     * Starts taking down blob
     */ 
    public void OnShotDown() {
        // Only states in the air can be shot down; while Falling, Stunned or Dead the call does
        // nothing, so repeated hits do not move patrolPositionSaved.
        if (blobStateType == BlobStateType.Patrolling || 
            blobStateType == BlobStateType.Return || 
            blobStateType == BlobStateType.Attacking ||
            blobStateType == BlobStateType.TakeOff)
        {          
            // Turning off kinematic lets gravity take the body down; the saved position is the
            // return target.
            rigidBody.isKinematic = false;
            patrolPositionSaved = transform.position;
            blobStateType = BlobStateType.Falling;
        }
    }
    private void OnTakeOffAnimationCompleted()
    {
        // Flies back at returnSpeed, facing the fall point; MoveReturn restores patrolSpeed on
        // arrival.
        blobStateType = BlobStateType.Return;
        movementSpeed = returnSpeed;
        transform.localScale = new Vector3(Mathf.Sign(transform.position.x - patrolPositionSaved.x), 1f, 1f);
    }

    private void OnHurtAnimationCompleted() {
        // States not listed here leave the animator as it is.
        switch (blobStateType) {
            case BlobStateType.Patrolling:
                animator.SetTrigger("isFlying");
                break;
            case BlobStateType.Falling:
                animator.SetTrigger("isFalling");
                break;
            case BlobStateType.Stunned:
                animator.SetTrigger("isStunned");
                break;
            case BlobStateType.Attacking:
                animator.SetTrigger("isFlying");
                // An interrupted attack is dropped; if FirePaintball had not yet run, shotsCounter
                // is unchanged and the next patrol frame can start the attack again.
                blobStateType = BlobStateType.Patrolling;
                break;
            case BlobStateType.Return:
                animator.SetTrigger("isFlying");
                break;
            case BlobStateType.TakeOff:
                animator.SetTrigger("isFlying");
                // A hurt during take-off finishes the take-off here, moving straight to Return.
                OnTakeOffAnimationCompleted();
                break;
        }    
    }
    
    public void OnAttackingAnimationCompleted()
    {
        // PatrollingState then decides whether the burst continues.
        blobStateType = BlobStateType.Patrolling;
    }
}
