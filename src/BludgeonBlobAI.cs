/*
 * Ground blob that walks between waypoints, chases a player it sees on its facing side and strikes
 * in melee. Patrolling flips the sprite toward the waypoint and switches to Chasing on sight;
 * Chasing walks toward the player until in melee range, then Attacking stops it and starts the
 * attack animation. WhipAttack applies the hit only if the player is still close, and taking
 * damage or ending a stun sends it back to attack or patrol.
 */
using UnityEngine;

public class BludgeonBlobAI : BlobAI {

    /// <summary>
    /// localScale.x of 1 means facing left and -1 facing right; CheckFlip and CheckDirection
    /// compare against these exact values.
    /// </summary>
    private const int FACING_LEFT = 1;
    private const int FACING_RIGHT = -1;
    private const int ATTACK_RANGE = 10;
    private const int ATTACK_RANGE_HEIGHT = 2;
    private const int DAMAGE_DEAL_ON_HIT = 1;
    private const int MELEE_RANGE = 2;
    [SerializeField] private float patrollingSpeed = 0.5f;
    [SerializeField] private float chasingSpeed = 1.75f;
    [SerializeField] private float knockDownTime = 2.5f;
    
    private void Start() {
        // Starts patrol from the waypoint nearest in x.
        SwitchToPatrolling();
    }

    public override void StunEnded()
    {
        SwitchToPatrolling();
        boxCollider.isTrigger = true;
    }

    public override void PatrollingState() {
        CheckFlip(patrolWaypoints[waypointGoal].position.x);
        base.PatrollingState();
        if(CheckLineOfSight()) {
            SwitchToChasing();
        }
    }

    public override void ChasingState() {
        // Losing sight or leaving the pursuit limits drops back to patrol from the nearest
        // waypoint.
        if(!CheckLineOfSight() || !WithinPursuitLimit()) {
            SwitchToPatrolling();
        } else if(Mathf.Abs(Context.PlayerState.transform.position.x - transform.position.x) <= MELEE_RANGE) {
            SwitchToAttacking();
        } else if(Context.PlayerState.transform.position.x < transform.position.x) {
            // Chasing never flips the sprite; CheckLineOfSight needs it already facing the player.
            transform.Translate(Vector3.left * movementSpeed * Time.deltaTime);
        } else {
            transform.Translate(Vector3.right * movementSpeed * Time.deltaTime);
        }
    }

    public void SwitchToChasing() {
        movementSpeed = chasingSpeed;
        animator.speed = 1.25f;
        animator.SetBool("isWalking", true);
        blobStateType = BlobStateType.Chasing;
    }

    public void SwitchToPatrolling() {
        // Re-targets the nearest waypoint by x each time patrol resumes.
        waypointGoal = FindWaypoint();
        movementSpeed = patrollingSpeed;
        animator.speed = 1f;
        animator.SetBool("isWalking", true);
        blobStateType = BlobStateType.Patrolling;
    }

    public void SwitchToAttacking() {
        movementSpeed = 0;
        animator.speed = 1f;
        animator.SetBool("isWalking", false);
        animator.SetTrigger("isAttacking");
        blobStateType = BlobStateType.Attacking;
    }

    public override void OnDamageTaken() {
        if (blobState.CurrentHealth > 0) {
            animator.SetBool("isWalking", false);
            animator.SetTrigger("isHurt");
            // Stops movement during the hurt animation; OnHurtAnimationCompleted then turns toward
            // the player and attacks.
            movementSpeed = 0;
        }
    }
    
    private void CheckFlip(float check) {
        // Flips only when facing away from the target; a target level in x never causes a flip.
        if(IsFacedRightWrongDir(check) || IsFacedLeftWrongDir(check)) {
           transform.localScale = new Vector3(transform.localScale.x * -1, 1, 1);
        }
    }

    private bool IsFacedRightWrongDir(float check)
    {
        return transform.localScale.x == FACING_LEFT && check > transform.position.x;
    }

    private bool IsFacedLeftWrongDir(float check)
    {
        return transform.localScale.x == FACING_RIGHT && check < transform.position.x;
    }

    private bool CheckLineOfSight() {
        if(Context == null || Context.PlayerState == null || !Context.PlayerState.IsAlive) {
            return false;
        }
        // Example: blob at x 5 facing left (scale 1), player at x 0: the left check gets distance
        // 5, within 10, so the player is seen if the height gap is under 2; a player at x 10 is
        // behind and unseen.
        return (CheckDirection(FACING_LEFT, -(Context.PlayerState.transform.position.x - transform.position.x)) || 
            CheckDirection(FACING_RIGHT, Context.PlayerState.transform.position.x - transform.position.x)) &&
            Mathf.Abs(Context.PlayerState.transform.position.y - transform.position.y) < ATTACK_RANGE_HEIGHT;
    }

    private bool CheckDirection(int direction, float dist) {
        // Distance must lie from 0 to 10 inclusive; a negative value means the player is on the
        // other side.
        if(dist <= ATTACK_RANGE && dist >= 0) {
            if(transform.localScale.x == direction) {
                return true;
            }
        }
        return false;
    }
    
    public void WhipAttack() {
        if(Mathf.Abs(Context.PlayerState.transform.position.x - transform.position.x) < MELEE_RANGE) {
            if(Mathf.Abs(Context.PlayerState.transform.position.y - transform.position.y) < ATTACK_RANGE_HEIGHT) {
                DealDamage();
            }
        }
    }

    private void OnHurtAnimationCompleted() {
        switch (blobStateType) {
            case BlobStateType.Patrolling:
                // A hurt in patrol, chase or attack turns toward the player and strikes back.
                CheckFlip(Context.PlayerState.transform.position.x);
                SwitchToAttacking();
                break;
            case BlobStateType.Chasing:
                CheckFlip(Context.PlayerState.transform.position.x);
                SwitchToAttacking();
                break;
            case BlobStateType.Stunned:
                animator.SetTrigger("isStunned");
                break;
            case BlobStateType.Attacking:
                CheckFlip(Context.PlayerState.transform.position.x);
                SwitchToAttacking();
                break;
        }
    }

    private void DealDamage()
    {
        Context.PlayerState.DealDamage(DAMAGE_DEAL_ON_HIT);
		// With scale.x 1 (facing left) the knock-down direction is -1, and 1 when facing right.
		Context.PlayerController.KnockDown(-Mathf.Sign(transform.localScale.x), knockDownTime);
    }
}
