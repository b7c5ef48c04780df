// Stand-in of the Unity engine: Animator (trigger and bool parameters, speed), AnimatorStateInfo, StateMachineBehaviour.
// Clips and controllers are assets, so the state machine itself is the host's part: the host
// plays a state through the host-facing members marked below (not Unity API).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly HashSet<string> triggers = new HashSet<string>();
        private StateMachineBehaviour[] stateBehaviours = new StateMachineBehaviour[0];
        private AnimatorStateInfo stateInfo;

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            triggers.Remove(name);
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        // ---------------- Host-facing (not Unity API): the controller asset's part ----------------

        /// <summary>Host-facing: the state being played, or null.</summary>
        public string CurrentState { get; private set; }

        /// <summary>Host-facing: true when the trigger is set; a transition that takes it resets it.</summary>
        public bool TakeTrigger(string name)
        {
            return triggers.Remove(name);
        }

        /// <summary>Host-facing: leaves the current state and enters the named one of that clip length, with its behaviours.</summary>
        public void EnterState(string name, float length, params StateMachineBehaviour[] behaviours)
        {
            ExitState();
            CurrentState = name;
            stateInfo = new AnimatorStateInfo(length, 0f);
            stateBehaviours = behaviours ?? new StateMachineBehaviour[0];
            foreach (StateMachineBehaviour behaviour in stateBehaviours)
            {
                behaviour.OnStateEnter(this, stateInfo, 0);
            }
        }

        /// <summary>Host-facing: plays the current state on by that much time (times speed), calls OnStateUpdate, and leaves the state once its clip has played through.</summary>
        public void UpdateState(float seconds)
        {
            if (CurrentState == null)
            {
                return;
            }
            float advance = stateInfo.length > 0f ? seconds * speed / stateInfo.length : 1f;
            stateInfo = new AnimatorStateInfo(stateInfo.length, stateInfo.normalizedTime + advance);
            foreach (StateMachineBehaviour behaviour in stateBehaviours)
            {
                behaviour.OnStateUpdate(this, stateInfo, 0);
            }
            if (stateInfo.normalizedTime >= 1f)
            {
                ExitState();
            }
        }

        /// <summary>Host-facing: leaves the current state, calling OnStateExit.</summary>
        public void ExitState()
        {
            if (CurrentState == null)
            {
                return;
            }
            CurrentState = null;
            StateMachineBehaviour[] leaving = stateBehaviours;
            stateBehaviours = new StateMachineBehaviour[0];
            foreach (StateMachineBehaviour behaviour in leaving)
            {
                behaviour.OnStateExit(this, stateInfo, 0);
            }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly float clipLength;
        private readonly float time;

        internal AnimatorStateInfo(float length, float normalizedTime)
        {
            clipLength = length;
            time = normalizedTime;
        }

        /// <summary>Time in the state in clip lengths: 1 is one whole play of the clip.</summary>
        public float normalizedTime
        {
            get { return time; }
        }

        /// <summary>Length of the state's clip in seconds.</summary>
        public float length
        {
            get { return clipLength; }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
        {
        }

        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash)
        {
        }
    }
}
