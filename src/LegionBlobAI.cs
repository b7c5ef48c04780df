/*
 * Legion blob that hops along its patrol and turns into a group of little blobs when hit. Base
 * patrol movement runs only between JumpBegin and JumpEnd. Any damage triggers the split
 * animation. OnSplitAnimationCompleted places and activates the legionMinions object, then
 * deactivates this blob. Stuns have no effect.
 */
using UnityEngine;

public class LegionBlobAI : BlobAI
{
    [SerializeField]
    private GameObject legionMinions;

    [SerializeField]
    private bool spawnMinionsRelative;

    [SerializeField]
    private float patrolSpeed = 1f;

    private bool isJumping;

    private Vector3 initialMinionsPosition;

    const int ATTACK_RANGE = 10;
    const int ATTACK_RANGE_HEIGHT = 2;
    const int DAMAGE_DEAL_ON_HIT = 1;
    const int MELEE_RANGE = 1;

    void Start()
    {
        SwitchToPatrolling();
        movementSpeed = patrolSpeed;
        // Captured in Start, before any split moves the minions, so the non-relative case can put
        // them back here.
        initialMinionsPosition = legionMinions.transform.position;
    }


    public override void StunBegan()
    {
        // legion blob cannot be stunned
    }

    public override void StunEnded()
    {
        // legion blob cannot be stunned
    }

    public void SwitchToPatrolling()
    {
        blobStateType = BlobStateType.Patrolling;
    }

    public override void PatrollingState()
    {
        if(isJumping)
        {
            base.PatrollingState();
        }
    }

    public override void OnDamageTaken()
    {
        animator.SetTrigger("isSplitting");
    }

    private void DealDamage()
    {
        Context.PlayerState.DealDamage(DAMAGE_DEAL_ON_HIT);
    }


    private void JumpBegin()
    {
        isJumping = true;
    }

    private void JumpEnd()
    {
        isJumping = false;
    }

    public void OnSplitAnimationCompleted()
    {
        if(spawnMinionsRelative)
        {
            // Moved up to this blob's parent, so minions under this blob stay active once it is deactivated.
            legionMinions.transform.parent = transform.parent;
            // Relative spawning places the minions at the blob's current position. Otherwise they
            // are detached to the scene root at the position recorded in Start.
            legionMinions.transform.position = transform.position;
        } 
        else
        {
            legionMinions.transform.parent = null;
            legionMinions.transform.position = initialMinionsPosition;
        }

        legionMinions.SetActive(true);
        gameObject.SetActive(false);
    }
}
