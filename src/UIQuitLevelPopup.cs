/*
 * Confirmation popup for leaving a level: Confirm unpauses and then quits the level, and Cancel
 * fires the go-back transition.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIQuitLevelPopup : MenuState {

    [SerializeField, Header("Parameters")] LevelState levelState = null;

    [SerializeField, Header("Transitions")] UnityEvent onGoBack = null;

    public void Confirm() {
        levelState.UnPause();
        levelState.QuitLevel();
    }

    public void Cancel() {
        onGoBack.Invoke();
    }

    void Reset() {
        ID = "UIQuitLevelPopup";
    }
}
