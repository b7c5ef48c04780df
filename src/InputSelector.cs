/*
 * At Start, calls OnStart on every listed controller and keeps the first one whose platform check
 * passes. Only that one receives per-frame updates and enable or disable notifications; later
 * supported controllers are started but never updated. Input state changes are pushed to all
 * controllers, not only the active one.
 */
using UnityEngine;

/// <summary>
/// Selects the best input controller available for the platform. Chooses the first that can run.
/// </summary>
public class InputSelector : MonoBehaviour
{
    [SerializeField]
    private GameObject inputManagerPrefab;

    [SerializeField]
    private InputController[] inputControllers;

    private InputController activeInputController;

    public void OnEnableInput()
    {
        if (activeInputController != null)
            activeInputController.OnInputEnabled();

        // Setting enabled switches this behaviour's Update on or off, so while disabled the active
        // controller gets no OnUpdate calls.
        enabled = true;
    }

    public void OnDisableInput()
    {
        if (activeInputController != null)
            activeInputController.OnInputDisabled();

        enabled = false;
    }

    public void SetInputState(InputState state)
    {
        for (int i = 0; i < inputControllers.Length; i++)
        {
            inputControllers[i].State = state;
        }
    }

    void Start()
    {
        for (int i = 0; i < inputControllers.Length; i++)
        {
            inputControllers[i].OnStart();

            if (inputControllers[i].IsSupportedOnCurrentPlatform && activeInputController == null)
                activeInputController = inputControllers[i];
        }
    }

    void Update()
    {
        if (activeInputController != null)
            activeInputController.OnUpdate();
    }
}
