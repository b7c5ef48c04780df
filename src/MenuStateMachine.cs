using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stack-based menu navigator. The last entry in the stack is the top state; states below it are
/// drawn, hidden or updated according to the StackFlags of the states pushed over them.
/// </summary>
public class MenuStateMachine : MonoBehaviour
{
    //--------------------- Fields ----------------------//

    [SerializeField]
    private string startState;
    [SerializeField]
    private MenuState[] states;

    /// <summary>
    /// Created in Start, so calling ChangeState, PushState or PopState before Start has run would
    /// hit a null list.
    /// </summary>
    private List<MenuState> stateStack;
    /// <summary>
    /// Index of the lowest stack entry that Update still calls OnUpdate on. Everything below it is
    /// frozen.
    /// </summary>
    private int updateOrderStart;

    //---------------------- Methods ---------------------//

    // Navigates to a new menu state, and clears any states currently in the stack
    public void ChangeState (string stateID)
    {
        // Find the state
        MenuState stateObject = FindState (stateID);
        // The stack is cleared even when the ID is not found, so a bad ID leaves no state active
        // at all.
        ClearAll ();
        if (stateObject != null)
        {
            // Trigger the transition
            stateObject.OnEnter ();

            // Add it to the stack
            stateStack.Add (stateObject);
        }
        else
            Debug.LogErrorFormat (gameObject, "Could not find menu state with ID {0}", stateID);
    }

    // Navigates to a new menu state, holding the current one in the state stack
    public void PushState (string stateID)
    {
        // Find the state
        MenuState stateObject = FindState (stateID);
        if (stateObject != null)
        {
            // Handle stack flags
            switch (stateObject.StackFlags)
            {
                // A DrawOnly state keeps the states beneath it visible but takes focus from them.
                // Focus is removed from the top down through any None-flagged states and stops at
                // the first flagged one, which is included.
                case MenuStackFlags.DrawOnly:
                    // The parent state no longer has input focus
                    for (int i = stateStack.Count - 1; i >= 0; i--)
                    {
                        stateStack[i].OnFocusExit ();

                        // Break if we just left a no flags state
                        if (stateStack[i].StackFlags != MenuStackFlags.None)
                            break;
                    }
                    break;

                // Focus is removed in the same way as for DrawOnly. Then states are hidden from
                // the top down, up to and including the nearest HideAndDontUpdate state.
                case MenuStackFlags.HideAndDontUpdate:
                    // The parent state no longer has input focus
                    for (int i = stateStack.Count - 1; i >= 0; i--)
                    {
                        stateStack[i].OnFocusExit ();

                        // Break if we just left a no flags state
                        if (stateStack[i].StackFlags != MenuStackFlags.None)
                            break;
                    }

                    // Hide all states in the stack
                    for (int i = stateStack.Count - 1; i >= 0; i--)
                    {
                        stateStack[i].OnHide ();

                        // Break if we just hid a HideAndDontUpdate state
                        if (stateStack[i].StackFlags == MenuStackFlags.HideAndDontUpdate)
                            break;
                    }
                    break;

                // Unknown flag values fall through to None, so the new state is simply pushed and
                // the states below it keep focus.
                default:
                case MenuStackFlags.None:
                    // Nothing to do here
                    break;
            }

            // Trigger the transition
            stateObject.OnEnter ();

            // Add it to the stack
            stateStack.Add (stateObject);

            // Recompute update order
            CalculateUpdateOrder ();
        }
        else
            Debug.LogErrorFormat (gameObject, "Could not find menu state with ID {0}", stateID);
    }

    // Returns to the last menu state in the stack
    public void PopState ()
    {
        // Make sure we can pop
        if (stateStack.Count > 0)
        {
            // Exit the top state
            MenuState topState = stateStack[stateStack.Count - 1];
            // The top state is exited before it is removed, and before any parent gets focus or is
            // shown again.
            topState.OnExit ();

            // Remove it from the stack
            stateStack.RemoveAt (stateStack.Count - 1);

            // Handle stack flags
            switch (topState.StackFlags)
            {
                // This mirrors the DrawOnly branch of PushState. Focus returns down the stack
                // until the first state that is not None-flagged.
                case MenuStackFlags.DrawOnly:
                    // The parent state gains input focus
                    for (int i = stateStack.Count - 1; i >= 0; i--)
                    {
                        stateStack[i].OnFocusEnter ();

                        // Break if we just gained focus on a no flags state
                        if (stateStack[i].StackFlags != MenuStackFlags.None)
                            break;
                    }
                    break;

                // This mirrors the HideAndDontUpdate branch of PushState. Focus is restored, then
                // states are shown again down to the nearest HideAndDontUpdate state.
                case MenuStackFlags.HideAndDontUpdate:
                    // The parent state gains input focus
                    for (int i = stateStack.Count - 1; i >= 0; i--)
                    {
                        stateStack[i].OnFocusEnter ();

                        // Break if we just gained focus on a no flags state
                        if (stateStack[i].StackFlags != MenuStackFlags.None)
                            break;
                    }

                    // Show all states in the stack
                    for (int i = stateStack.Count - 1; i >= 0; i--)
                    {
                        stateStack[i].OnShow ();

                        // Break if we just showed a HideAndDontUpdate state
                        if (stateStack[i].StackFlags == MenuStackFlags.HideAndDontUpdate)
                            break;
                    }
                    break;

                default:
                case MenuStackFlags.None:
                    // Nothing to do here
                    break;
            }

            // Recompute update order
            CalculateUpdateOrder ();
        }
    }

    // Clears out all states in the stack
    public void ClearAll ()
    {
        // Every state gets OnExit from the bottom up, with no hide callbacks. A state that lost
        // focus under an overlay gets it back first, so it has focus when it is entered again.
        for (int i = 0; i < stateStack.Count; i++)
        {
            if (!stateStack[i].HasFocus)
                stateStack[i].OnFocusEnter ();
            stateStack[i].OnExit ();
        }

        stateStack.Clear ();
        updateOrderStart = 0;
    }

    //--------------------- Messages ---------------------//

    private void Start ()
    {
        updateOrderStart = 0;
        stateStack = new List<MenuState> ();

        // An empty startState leaves the stack empty until something calls ChangeState.
        if (!string.IsNullOrEmpty (startState))
            ChangeState (startState);
    }

    private void Update ()
    {
        // Update from the last menu state that isn't updated to the top (to support pop-ups / overlays / etc.)
        for (int i = updateOrderStart; i < stateStack.Count; i++)
        {
            stateStack[i].OnUpdate ();
        }
    }

    /// <summary>
    /// Picks the topmost state whose flags are not None. Example: with flags [None,
    /// HideAndDontUpdate, None], the start index is 1, so state 0 is not updated.
    /// </summary>
    private void CalculateUpdateOrder ()
    {
        // It'll probably be zero most of the time, but lets search for a state that's not marked StackFlags.None
        updateOrderStart = 0;
        // If every state is None-flagged, the start index stays 0 and the whole stack is updated.
        for (int i = stateStack.Count - 1; i >= 0; i--)
        {
            if (stateStack[i].StackFlags != MenuStackFlags.None)
            {
                updateOrderStart = i;
                break;
            }
        }
    }
    
    //--------------------- Helpers ----------------------//
    
    private MenuState FindState (string stateID)
    {
        // Searching on an empty string is a bad idea
        if (!string.IsNullOrEmpty (stateID))
        {
            for (int i = 0; i < states.Length; i++)
            {
                // The first state with a matching ID wins, so duplicate IDs shadow any later
                // states with the same ID.
                if (states[i].ID == stateID)
                    return states[i];
            }
        }

        // Return null if not found
        return null;
    }
}
