/*
 * Abstract base for input controllers. OnStart decides once whether the controller may run on this
 * platform and puts it in the Gameplay state. Each OnUpdate call then routes to the subclass
 * handler for the current State. The owner must call OnStart before reading
 * IsSupportedOnCurrentPlatform, which stays false until then.
 */
using UnityEngine;

/// <summary>
/// Base for all input controllers.
/// </summary>
public abstract class InputController : MonoBehaviour
{
    public bool IsSupportedOnCurrentPlatform { get; private set; }

    [SerializeField]
    [Header("Platforms")]
    private bool isSupportedInEditor;

    [SerializeField]
    private RuntimePlatform[] supportedPlatforms;

    private InputState currentState;

    public abstract void OnInputEnabled();
    public abstract void OnInputDisabled();

    protected abstract void OnUpdateGameplayState();
    protected abstract void OnUpdateLevelPanState();

    public InputState State
    {
        get { return currentState; }
        set { currentState = value; }
    }

    public virtual void OnStart()
    {
        // True when running in the editor with isSupportedInEditor set, or when
        // Application.platform appears in supportedPlatforms.
        IsSupportedOnCurrentPlatform = (Application.isEditor && isSupportedInEditor) || IsSupportedOnPlatform(Application.platform);
        currentState = InputState.Gameplay;
    }

    public void OnUpdate()
    {
        switch (currentState)
        {
            case InputState.Gameplay:
                OnUpdateGameplayState();
                break;

            case InputState.LevelPan:
                OnUpdateLevelPanState();
                break;
        }
    }

    private bool IsSupportedOnPlatform(RuntimePlatform platform)
    {
        for (int i = 0; i < supportedPlatforms.Length; i++)
        {
            if (supportedPlatforms[i] == platform)
                return true;
        }

        return false;
    }
}
