/*
 * Blob enemy that patrols and cycles through its attackable colors on a timer. IdleState switches
 * straight to Patrolling with a fresh waypoint goal. PatrollingState runs the base movement only
 * while isJumping is set; JumpBegin sets that flag and JumpEnd clears it. Every patrol frame also
 * advances the color timer.
 */
using UnityEngine;

public class PsychedelicBlobAI : BlobAI
{
    /// <summary>
    /// Seconds spent patrolling since the last color change.
    /// </summary>
    private float time;
    private bool isJumping;

    [SerializeField]
    private float patrolSpeed = 2.0f;
    [SerializeField]
    private float changeTime = 2.0f;

    public override void OnDamageTaken()
    {
        if (blobState.CurrentHealth > 0)
        {
            animator.SetTrigger("isHurt");
        }
    }

    public override void IdleState()
    {
        waypointGoal = FindWaypoint();
        movementSpeed = patrolSpeed;
        blobStateType = BlobStateType.Patrolling;
    }

    public override void PatrollingState()
    {
        // Outside a jump the blob does not move, but its color timer keeps running.
        if (isJumping)
        {
            base.PatrollingState();
        }

        time += Time.deltaTime;
        // For example, with changeTime 2 and frames of about 0.016 seconds, the color changes
        // roughly every 125 frames; resetting to zero discards any overshoot.
        if(time >= changeTime)
        {
            time = 0.0f;
            ChangeColor();
        }
    }

    private void JumpBegin()
    {
        isJumping = true;
    }

    private void JumpEnd()
    {
        isJumping = false;
    }

    private void ChangeColor()
    {
        // Cycles RED, ORANGE, YELLOW, GREEN, BLUE, PURPLE and back to RED, and leaves any other
        // color unchanged.
        switch (blobState.AttackableColor)
        {
            case AttackColor.RED:
                blobState.AttackableColor = AttackColor.ORANGE;
                break;
            case AttackColor.ORANGE:
                blobState.AttackableColor = AttackColor.YELLOW;
                break;
            case AttackColor.YELLOW:
                blobState.AttackableColor = AttackColor.GREEN;
                break;
            case AttackColor.GREEN:
                blobState.AttackableColor = AttackColor.BLUE;
                break;
            case AttackColor.BLUE:
                blobState.AttackableColor = AttackColor.PURPLE;
                break;
            case AttackColor.PURPLE:
                blobState.AttackableColor = AttackColor.RED;
                break;
        }
    }
}
