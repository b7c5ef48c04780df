/*
 * Holds an Animator bool parameter true for the span of a state or, with runOnStateMachine, of a
 * sub-state machine. It sets the parameter true on the matching enter callback and false on the
 * matching exit callback.
 */
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// StateMachineBehaviour that toggles a boolean parameter when the state is entered and exited.
/// </summary>
public class ToggleBooleanSMB : StateMachineBehaviour
{
    /// <summary>
    /// FormerlySerializedAs keeps values saved under the old m_ field names when assets load.
    /// </summary>
    [FormerlySerializedAs("m_parameterName")]
    [SerializeField]
    private string parameterName;

    [FormerlySerializedAs("m_runOnStateMachine")]
    [SerializeField]
    private bool runOnStateMachine;

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        if (runOnStateMachine)
        {
            animator.SetBool(parameterName, true);
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!runOnStateMachine)
        {
            animator.SetBool(parameterName, true);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!runOnStateMachine)
        {
            animator.SetBool(parameterName, false);
        }
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        // For a given flag value only one enter and exit pair acts, so the parameter is never set
        // by both pairs.
        if (runOnStateMachine)
        {
            animator.SetBool(parameterName, false);
        }
    }
}
