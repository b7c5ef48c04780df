/*
 * Drives the player's melee hit window from an animation state. It calls OnBegin when the state's
 * time reaches startTime and OnEnd(false) once the time reaches endTime. If the state exits while
 * the attack is still enabled, it calls OnEnd(true). The PlayerController is looked up from
 * GameContext on first entry and cached.
 */
using UnityEngine;

/// <summary>
/// StateMachineBehaviour to call on the player's melee weapon.
/// </summary>
public class UseMeleeAttackSMB : StateMachineBehaviour
{
    [SerializeField]
    private float startTime;

    [SerializeField]
    private float endTime;

    [SerializeField]
    private bool useNormalizedTime;

    private PlayerController playerController;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (playerController == null)
            playerController = GameContext.Instance.PlayerController;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        float animTime = GetCurrentTime(stateInfo);

        // The end check runs first and returns, so once past endTime the attack cannot begin again
        // within this state.
        if (animTime >= endTime)
        {
            if (playerController.MeleeAttack.IsEnabled)
                playerController.MeleeAttack.OnEnd(false);

            return;
        }

        if (animTime >= startTime && !playerController.MeleeAttack.IsEnabled)
            playerController.MeleeAttack.OnBegin();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (playerController.MeleeAttack.IsEnabled)
        {
            playerController.MeleeAttack.OnEnd(true);
        }
    }

    private float GetCurrentTime(AnimatorStateInfo stateInfo)
    {
        if (useNormalizedTime)
        {
            return stateInfo.normalizedTime;
        }
        else
        {
            // Without normalization, time is in seconds: normalizedTime 0.5 of a 0.8 s clip gives
            // 0.4.
            return stateInfo.normalizedTime * stateInfo.length;
        }
    }
}
