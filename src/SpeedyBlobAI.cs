/*
 * Blob that runs back and forth along patrolWaypoints and pauses for idleTime seconds at each one.
 * Start sets it patrolling toward the waypoint picked by FindWaypoint. When it gets within one
 * unit horizontally, PatrollingState advances the index (wrapping to 0), switches to Idle and
 * records timeOfStop. IdleState resumes patrolling once idleTime has passed. Animator triggers
 * follow each state change, and OnHurtAnimationCompleted restores the right animation after a hurt
 * animation.
 */
using UnityEngine;

public class SpeedyBlobAI : BlobAI
{
    private const int FACING_LEFT = -1;
    private const int FACING_RIGHT = 1;

    /// <summary>
    /// The Time.time at which the blob last reached a waypoint; IdleState measures the pause from
    /// it.
    /// </summary>
    private float timeOfStop;

    [SerializeField]
    private float patrolSpeed = 6.0f;

    [SerializeField]
    private float idleTime = 2.0f;

    private void Start()
    {
        waypointGoal = FindWaypoint();
        movementSpeed = patrolSpeed;
        Debug.Log(blobState);
        animator.SetTrigger("isRunning");
        blobStateType = BlobStateType.Patrolling;
    }

    public override void IdleState()
    {
        // For example, if the blob stops at time 10.0 with idleTime 2, it resumes on the first
        // frame after 12.0.
        if (Time.time > timeOfStop + idleTime)
        {
            blobStateType = BlobStateType.Patrolling;
            animator.SetTrigger("isRunning");
        }
    }

    public override void PatrollingState()
    {
        // Only the x distance counts here, so height differences between blob and waypoint are
        // ignored.
        if (Mathf.Abs(patrolWaypoints[waypointGoal].transform.position.x - transform.position.x) < 1.0f)
        {
            waypointGoal++;
            blobStateType = BlobStateType.Idle;
            animator.SetTrigger("isIdle");
            timeOfStop = Time.time;
            // Wraps the index after it passes the last waypoint, so the patrol loops.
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
    }

    public override void StunEnded()
    {
        blobStateType = BlobStateType.Patrolling;
        boxCollider.isTrigger = true;
        animator.SetTrigger("isRunning");
    }

    public override void OnDamageTaken()
    {
        if (blobState.CurrentHealth > 0)
        {
            animator.SetTrigger("isHurt");
        }
    }

    /// <summary>
    /// Flips the blob only when localScale.x is exactly -1 (facing left) or 1 (facing right) and
    /// the target x lies behind it. For example, at scale -1 with own x 3 and target x 5, the scale
    /// becomes 1. The flip also resets y and z scale to 1.
    /// </summary>
    private void CheckFlip(float check)
    {
        if ((transform.localScale.x == FACING_LEFT && check > transform.position.x) ||
            (transform.localScale.x == FACING_RIGHT && check < transform.position.x))
        {
            transform.localScale = new Vector3(transform.localScale.x * -1, 1, 1);
        }
    }

    /// <summary>
    /// Same waypoint stepping as PatrollingState, but without the idle pause, the animation change
    /// or the flip.
    /// </summary>
    public override void MoveWayPoint()
    {
        if (Mathf.Abs(patrolWaypoints[waypointGoal].transform.position.x - transform.position.x) < 1.0f)
        {
            waypointGoal++;
            if (waypointGoal == patrolWaypoints.Count)
            {
                waypointGoal = 0;
            }
        }
        else
        {
            if (patrolWaypoints[waypointGoal].transform.position.x < transform.position.x)
            {
                transform.Translate(Vector3.left * movementSpeed * Time.deltaTime);
            }
            else
            {
                transform.Translate(Vector3.right * movementSpeed * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Restores the animation for the current state; Stunned reuses the idle animation, and other
    /// states trigger nothing.
    /// </summary>
    private void OnHurtAnimationCompleted()
    {
        switch (blobStateType)
        {
            case BlobStateType.Idle:
                animator.SetTrigger("isIdle");
                break;
            case BlobStateType.Patrolling:
                animator.SetTrigger("isRunning");
                break;
            case BlobStateType.Stunned:
                animator.SetTrigger("isIdle");
                break;
        }
    }
}
