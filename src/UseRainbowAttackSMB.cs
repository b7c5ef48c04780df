/*
 * Fires the player's rainbow attack once per state entry, as soon as the state's time reaches
 * delay. It passes the player transform and the camera from GameContext.
 */
using UnityEngine;

/// <summary>
/// StateMachineBehaviour to call on the player's rainbow weapon.
/// </summary>
public class UseRainbowAttackSMB : StateMachineBehaviour
{
    [SerializeField]
    private float delay;

    [SerializeField]
    private bool useNormalizedTime;

    private bool hasBeenUsed;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Resetting on each entry makes a re-entered state fire again; without it the attack would
        // fire only on the first visit.
        hasBeenUsed = false;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        float animTime = GetCurrentTime(stateInfo);

        if (animTime >= delay && !hasBeenUsed)
        {
            PlayerController playerController = GameContext.Instance.PlayerController;
            CameraController cameraController = GameContext.Instance.CameraController;
            playerController.RainbowAttack.Use(playerController.transform, cameraController.Camera);

            hasBeenUsed = true;
        }
    }

    private float GetCurrentTime(AnimatorStateInfo stateInfo)
    {
        if (useNormalizedTime)
        {
            // With useNormalizedTime set, delay is a fraction of the clip, so 0.25 fires a quarter
            // of the way through.
            return stateInfo.normalizedTime;
        }
        else
        {
            return stateInfo.normalizedTime * stateInfo.length;
        }
    }
}
