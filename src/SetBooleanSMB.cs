/*
 * Sets one Animator bool parameter to a fixed value at exactly one of four callback points, chosen
 * by transitionState; the other three callbacks do nothing.
 */
using UnityEngine;

/// <summary>
/// StateMachineBehaviour that sets a boolean parameter at specified times.
/// </summary>
public class SetBooleanSMB : StateMachineBehaviour
{
    [SerializeField]
    private string parameterName;

    [SerializeField]
    private bool parameterValue;

    [SerializeField]
    private TransitionState transitionState;

    /// <summary>
    /// Enums are serialized by index, so reordering these members would change which callback
    /// existing assets use.
    /// </summary>
    private enum TransitionState
    {
        OnStateMachineEnter,
        OnStateMachineExit,
        OnStateEnter,
        OnStateExit
    }

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        // parameterName must match a bool parameter in the Animator. The value is written each
        // time the chosen callback fires, not toggled.
        if (transitionState == TransitionState.OnStateMachineEnter)
            animator.SetBool(parameterName, parameterValue);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (transitionState == TransitionState.OnStateEnter)
            animator.SetBool(parameterName, parameterValue);
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        if (transitionState == TransitionState.OnStateMachineExit)
            animator.SetBool(parameterName, parameterValue);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (transitionState == TransitionState.OnStateExit)
            animator.SetBool(parameterName, parameterValue);
    }
}
