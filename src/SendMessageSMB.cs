/*
 * Animator behaviour that sends the onEnter and onExit message names to the Animator's GameObject
 * through SendMessage. Depending on runOnStateMachine, the messages go out either on entering and
 * leaving a sub-state machine or on entering and leaving the state itself.
 */
using UnityEngine;

/// <summary>
/// StateMachineBehaviour that sends a message to the Animator at specified times.
/// </summary>
public class SendMessageSMB : StateMachineBehaviour
{
    [SerializeField]
    private string onEnter;

    [SerializeField]
    private string onExit;

    [SerializeField]
    private bool runOnStateMachine;

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        // An empty name skips the call; SendMessage with no receiver logs an error by default.
        if (runOnStateMachine && !string.IsNullOrEmpty(onEnter))
            animator.SendMessage(onEnter);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!runOnStateMachine && !string.IsNullOrEmpty(onEnter))
            animator.SendMessage(onEnter);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!runOnStateMachine && !string.IsNullOrEmpty(onExit))
            animator.SendMessage(onExit);
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        if (runOnStateMachine && !string.IsNullOrEmpty(onExit))
            animator.SendMessage(onExit);
    }
}
