/*
 * Medium blob whose IdleState sets patrol speed, picks a waypoint with FindWaypoint and switches
 * to patrolling on its first idle frame.
 */
using UnityEngine;

public class MediumBlobAI : BlobAI
{

    [SerializeField]
    private float patrolSpeed = 0.75f;

    public override void OnDamageTaken()
    {
        if (blobState.CurrentHealth > 0)
        {
            animator.SetTrigger("isHurt");
        }
    }

    public override void IdleState()
    {
        movementSpeed = patrolSpeed;
        waypointGoal = FindWaypoint();
        blobStateType = BlobStateType.Patrolling;
    }
}
