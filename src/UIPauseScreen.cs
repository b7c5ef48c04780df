/*
 * Pause menu state: entering pauses the level, disables input, hides the touch controls and shows
 * the optional overlay, and exiting undoes each step. The buttons hand transitions to inspector
 * events.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIPauseScreen : MenuState {

    [SerializeField, Header("Parameters")] LevelState levelState = null;
    [SerializeField] InputSelector inputSelector = null;
    [SerializeField] UIControls userInterface = null;
    [SerializeField] Image overlay = null;

    [SerializeField, Header("Transitions")] UnityEvent onResume = null;
    [SerializeField] UnityEvent onShowOptionsScreen = null;
    [SerializeField] UnityEvent onQuitLevel = null;

    public override void OnEnter() {
        base.OnEnter();
        levelState.Pause();
        inputSelector.OnDisableInput();
        userInterface.Hide();
        // The overlay is optional; a null reference skips it.
        if (overlay != null) {
            overlay.gameObject.SetActive(true);
        }
    }

    public override void OnExit() {
        base.OnExit();
        levelState.UnPause();
        inputSelector.OnEnableInput();
        userInterface.Show();
        if (overlay != null) {
            overlay.gameObject.SetActive(false);
        }
    }

    public void Resume() {
        onResume.Invoke();
    }

    public void Restart() {
        levelState.UnPause();
        levelState.RestartLevel();
    }

    public void ShowOptionsScreen() {
        onShowOptionsScreen.Invoke();
    }

    public void QuitLevel() {
        onQuitLevel.Invoke();
    }

    void Reset() {
        // Unity calls Reset when the component is added or reset in the editor, giving the state
        // its default ID.
        ID = "UIPauseScreen";
    }
}
