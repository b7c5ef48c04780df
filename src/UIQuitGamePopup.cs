/*
 * Confirmation popup: Confirm exits the application, and Cancel fires the go-back transition
 * event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIQuitGamePopup : MenuState {

    [SerializeField, Header("Transitions")] UnityEvent onGoBack = null;

    public void Confirm() {
        Application.Quit();
    }

    public void Cancel() {
        onGoBack.Invoke();
    }

    void Reset() {
        ID = "UIQuitGamePopup";
    }
}
