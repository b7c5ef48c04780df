/*
 * Fires the player's ranged attack once per state entry, when the state's time reaches delay. It
 * uses the player transform and the current attack color from PlayerState.
 */
using UnityEngine;

/// <summary>
/// StateMachineBehaviour to call on the player's ranged weapon.
/// </summary>
public class UseRangedAttackSMB : StateMachineBehaviour
{
    [SerializeField]
    private float delay;

    [SerializeField]
    private bool useNormalizedTime;

    private bool hasBeenUsed;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        hasBeenUsed = false;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        float animTime = GetCurrentTime(stateInfo);

        // The color is read at firing time, so a color change made before delay is reached still
        // applies to the shot.
        if (animTime >= delay && !hasBeenUsed)
        {
            PlayerController playerController = GameContext.Instance.PlayerController;
            PlayerState playerState = GameContext.Instance.PlayerState;
            playerController.RangedAttack.Use(playerController.transform, playerState.AttackColor);

            hasBeenUsed = true;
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
            // Otherwise delay is in seconds: a 1.2 s clip at normalizedTime 0.5 gives 0.6.
            return stateInfo.normalizedTime * stateInfo.length;
        }
    }
}
