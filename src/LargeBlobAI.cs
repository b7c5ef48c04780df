/*
 * Ranged blob that patrols using the base patrol logic and stops at intervals to throw paintballs.
 * PatrollingState turns toward the goal waypoint, moves, and accumulates throwTimer. Once the
 * player is in sight and the timer reaches throwInterval, it switches to attacking, which stops
 * movement, resets the timer and triggers the throw animation. FirePaintball launches the
 * projectile in the facing direction, and a finished hurt animation also turns toward the player
 * and throws.
 */
using UnityEngine;

public class LargeBlobAI : BlobAI
{
	const int FACING_LEFT = 1;
    const int FACING_RIGHT = -1;
    const int ATTACK_RANGE = 10;
    const int ATTACK_RANGE_HEIGHT = 2;
    const int DAMAGE_DEAL_ON_HIT = 1;
    const int DAMAGE_DEAL_ON_PAINTBALL = 1;

    [SerializeField]
    public EnemyPaintball paintball;

    [SerializeField]
    public float patrollingSpeed = 0.75f;
    [SerializeField]
    public float throwInterval = 5;

    /// <summary>
    /// Seconds of patrol since the last switch to attacking. It only grows in PatrollingState, so
    /// time spent stunned, hurt or attacking doesn't count.
    /// </summary>
    private float throwTimer;

    void Start()
    {
        SwitchToPatrolling();
    }

    public override void StunBegan()
    {
        blobStateType = BlobStateType.Stunned;
    }

    public override void StunEnded()
    {
        SwitchToPatrolling();
    }

    public override void PatrollingState()
    {
        CheckFlip(patrolWaypoints[waypointGoal].position.x);

        base.PatrollingState();

        throwTimer += Time.deltaTime;

        // Both conditions must hold. With throwInterval 5, a player seen 3 s after the last throw
        // is ignored until the timer passes 5.
        if ( CheckLineOfSight() && throwTimer >= throwInterval)
        {
            SwitchToAttacking();
        }

       
    }


    public void SwitchToPatrolling()
    {
        animator.SetBool("isWalking", true);
        waypointGoal = FindWaypoint();
        movementSpeed = patrollingSpeed;
        blobStateType = BlobStateType.Patrolling;
    }


    public void SwitchToAttacking()
    {
        movementSpeed = 0f;
        animator.SetBool("isWalking", false);
        animator.SetTrigger("isThrowing");
        throwTimer = 0f;
        blobStateType = BlobStateType.Attacking;
    }

    public override void OnDamageTaken()
    {
        if (blobState.CurrentHealth > 0)
        {
            animator.SetBool("isWalking", false);
            animator.SetTrigger("isHurt");
            // Speed is zeroed while the hurt animation plays. The following SwitchToAttacking or
            // SwitchToPatrolling sets it again.
            movementSpeed = 0f;
        }
    }

    

    #region Line Of Sight

    /// <summary>
    /// Checks if the blob is facing the correct way, and adjusts accordingly
    /// </summary>
    /// <param name="check">Target to focus</param>
    private void CheckFlip(float check)
    {

        // Same facing rule as CheckDirection uses: scale 1 is left and -1 is right, and flipping
        // resets y and z scale to 1.
        if ((transform.localScale.x == FACING_LEFT && check > transform.position.x) ||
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

        // The blob must face the player, be at most 10 units from them in x, and be under 2 units
        // away in y.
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
        if (dist <= ATTACK_RANGE && dist >= 0)
        {
            if (transform.localScale.x == direction)
            {
                return true;
            }
        }

        return false;
    }

    #endregion



    public void FirePaintball()
    {
        // Direction is 1 for scale 1 and -1 for any other scale. The paintball gets the blob's own
        // AttackableColor and a damage of 1.
        EnemyPaintball.Spawn(paintball, transform.position, transform.localScale.x, blobState.AttackableColor, transform.localScale.x == 1f ? 1 : -1, LargeBlobAI.DAMAGE_DEAL_ON_PAINTBALL, 1000);
    }

    public override void Killed()
    {
        animator.SetTrigger("isDead");
    }

    #region Animation Controllers

    private void OnHurtAnimationCompleated()
    {
           

        // Every handled state except Stunned ends in a throw, so being hurt skips the
        // throwInterval wait. Stunned re-triggers the stun animation instead.
        switch (blobStateType)
        {
            case BlobStateType.Patrolling:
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
    #endregion



}
