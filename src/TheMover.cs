/*
 * Enemy that idles, patrols, chases the player once it sees them and whips them up close. Idle
 * moves to Patrolling after idleTime, and Patrolling moves to Chasing on line of sight. Chasing
 * moves to Attacking within 0.8 × attackRange and back to Idle when sight is lost. Attacking
 * returns to Idle beyond 1.2 × attackRange. Each SwitchTo method sets the animator bools,
 * movementSpeed and blobStateType together, and damage forces an attack and recolors the enemy by
 * its remaining health.
 */
using UnityEngine;

public class TheMover : BlobAI
{
    /// <summary>
    /// Health thresholds for ColorUpdate: 15 or below turns it yellow, and 7 or below turns it
    /// blue.
    /// </summary>
    private const int SWITCH_TO_YELLOW = 15;
    private const int SWITCH_TO_BLUE = 7;
    private const int DAMAGE = 1;
    private const int ATTACK_RANGE_HEIGHT = 2;
    private const int ATTACK_SIGHT_RANGE = 18;
    /// <summary>
    /// Here a localScale.x of 1 means facing left, the reverse of SpeedyBlobAI.
    /// </summary>
    private const int FACING_LEFT = 1;
    private const int FACING_RIGHT = -1;

    /// <summary>
    /// Seconds spent in Idle, reset each time the enemy leaves for Patrolling.
    /// </summary>
    private float idleTimer;

    [SerializeField]
    private float patrolSpeed = 1.4f;
    [SerializeField]
    private float chaseSpeed = 3.0f;
    [SerializeField]
    private float attackRange = 3.2f;
    [SerializeField]
    private float idleTime = 2.0f;
    [SerializeField]
    private float knockDownTime = 2.5f;
    [SerializeField]
    private float knockDownPower = 2.0f;

    public override void Killed()
    {
        animator.SetTrigger("IsDead");
        blobStateType = BlobStateType.Dead;
    }

    public override void StunBegan()
    {
        // The collider is solid while stunned and goes back to a trigger in StunEnded.
        boxCollider.isTrigger = false;
    }

    public override void StunEnded()
    {
        boxCollider.isTrigger = true;

        // After a stun the enemy attacks or chases based only on distance. If the player is out of
        // sight, ChasingState drops to Idle on the next frame.
        if ((Context.PlayerState.transform.position - transform.position).magnitude < attackRange)
        {
            SwitchToAtttack();
        }
        else
        {
            SwitchToChasing();
        }
    }

    public override void OnDamageTaken()
    {
        if (blobState.CurrentHealth > 0)
        {
            animator.SetTrigger("IsHurt");
            ColorUpdate();
            // A hit forces the attack state at any distance; AttackingState then returns to Idle
            // if the player is beyond 1.2 × attackRange.
            SwitchToAtttack();
        }
    }

    public override void IdleState()
    {
        idleTimer += Time.deltaTime;
        if (idleTimer >= idleTime)
        {
            idleTimer = 0.0f;
            SwitchToPatrolling();
        }
    }

    public override void PatrollingState()
    {
        if (CheckLineOfSight())
        {
            SwitchToChasing();
        }
        else
        {
            // Turns toward the current waypoint before the base movement steps toward it.
            CheckFlip(patrolWaypoints[waypointGoal].position.x);
            MoveWayPoint();
        }
    }

    public override void AttackingState()
    {
        // The gap between this exit distance and the 0.8 × entry distance in ChasingState stops
        // flicker. With attackRange 3.2, attacking starts at 2.56 or closer and ends beyond 3.84.
        if ((Context.PlayerState.transform.position - transform.position).magnitude > attackRange * 1.2f)
        {
            SwitchToIdle();
        }
    }

    public override void ChasingState()
    {
        if ((Context.PlayerState.transform.position - transform.position).magnitude <= attackRange * 0.8f)
        {
            SwitchToAtttack();
        }
        else if (!CheckLineOfSight())
        {
            // Losing sight while chasing goes to Idle, not straight back to Patrolling.
            SwitchToIdle();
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

    private void Start()
    {
        idleTimer = 0.0f;
    }

    private void ColorUpdate()
    {
        // For example, health 10 gives yellow, health 7 gives blue, and health 16 or more leaves
        // the color as it is.
        if (blobState.CurrentHealth <= SWITCH_TO_YELLOW && blobState.CurrentHealth > SWITCH_TO_BLUE && blobState.AttackableColor != AttackColor.YELLOW)
        {
            blobState.AttackableColor = AttackColor.YELLOW;
        }
        else if (blobState.CurrentHealth <= SWITCH_TO_BLUE && blobState.AttackableColor != AttackColor.BLUE)
        {
            blobState.AttackableColor = AttackColor.BLUE;
        }

    }

    private void SwitchToAtttack()
    {
        animator.SetBool("IsAttacking", true);
        animator.SetBool("IsMoving", false);
        // Zero speed stops the base movement while attacking or idle.
        movementSpeed = 0.0f;
        CheckFlip(Context.PlayerState.transform.position.x);
        blobStateType = BlobStateType.Attacking;
    }

    private void SwitchToChasing()
    {
        animator.SetBool("IsAttacking", false);
        animator.SetBool("IsMoving", true);
        movementSpeed = chaseSpeed;
        blobStateType = BlobStateType.Chasing;
    }

    private void SwitchToPatrolling()
    {
        animator.SetBool("IsMoving", true);
        animator.SetBool("IsAttacking", false);
        movementSpeed = patrolSpeed;
        // Picks a fresh patrol target each time patrolling resumes.
        waypointGoal = FindWaypoint();
        blobStateType = BlobStateType.Patrolling;
    }

    private void SwitchToIdle()
    {
        animator.SetBool("IsAttacking", false);
        animator.SetBool("IsMoving", false);
        movementSpeed = 0.0f;
        blobStateType = BlobStateType.Idle;
    }

    public void AttackingAnimationComplete()
    {
        // Turns to face the player again after each attack animation.
        CheckFlip(Context.PlayerState.transform.position.x);
    }

    private void DealDamage()
    {
        Context.PlayerState.DealDamage(DAMAGE);
        // The knock-down pushes along the way the enemy faces: scale 1 (left) gives -2 with the
        // default power, and scale -1 gives +2.
        Context.PlayerController.KnockDown(-knockDownPower * Mathf.Sign(transform.localScale.x), knockDownTime);
    }

    public void WhipAttack()
    {
        float dx = Mathf.Abs(Context.PlayerState.transform.position.x - transform.position.x);
        float dy = Mathf.Abs(Context.PlayerState.transform.position.y - transform.position.y);

        // The whip hits within attackRange horizontally and 2 units vertically.
        if (dx <= attackRange && dy <= ATTACK_RANGE_HEIGHT)
        {
            DealDamage();
        }
    }

    private void CheckFlip(float check)
    {
        // Same flip rule as SpeedyBlobAI, but with this class's reversed facing values.
        if ((transform.localScale.x == FACING_LEFT && check > transform.position.x) ||
            (transform.localScale.x == FACING_RIGHT && check < transform.position.x))
        {
            transform.localScale = new Vector3(transform.localScale.x * -1, 1, 1);
        }
    }

    private bool CheckLineOfSight()
    {
        if (Context == null || Context.PlayerState == null)
        {
            return false;
        }
        // Each distance is signed so that it is positive when the player is in front for that
        // facing. For example, facing left at x 10 with the player at x 0 gives 10, which is seen
        // if the player is also less than 2 units off vertically.
        return (CheckDirection(FACING_LEFT, transform.position.x - Context.PlayerState.transform.position.x) || CheckDirection(FACING_RIGHT, Context.PlayerState.transform.position.x - transform.position.x))
            && Mathf.Abs(Context.PlayerState.transform.position.y - transform.position.y) < ATTACK_RANGE_HEIGHT;
    }

    private bool CheckDirection(int direction, float dist)
    {
       // A negative distance means the player is behind, so they are not seen at all.
       if(dist <= ATTACK_SIGHT_RANGE && dist >= 0)
        {
            if (transform.localScale.x == direction)
            {
                return true;
            }
        }

        return false;
    }

}
