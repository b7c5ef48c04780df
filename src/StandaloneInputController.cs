/*
 * Keyboard and gamepad controller. Each gameplay update reads the horizontal axes and a set of
 * named buttons through GamepadAdapter and forwards them to PlayerController and PlayerState. It
 * also fires the pause event and, when the saved debug flag allows, the debug screen on Shift+F10.
 * In the level pan state only the skip button is read, and it stops the current pan.
 */
using UnityEngine;
using UnityEngine.Events;
using TeamUtility.IO;

/// <summary>
/// Input controller for standalone platforms.
/// </summary>
public class StandaloneInputController : InputController
{
    [SerializeField]
    [Header("Parameters")]
    private PlayerController playerController;

    [SerializeField]
    private PlayerState playerState;

    [Header("Events")]
    [SerializeField]
    private UnityEvent onOpenPauseMenu;

    [SerializeField]
    private UnityEvent onOpenDebugScreen;

    private bool canOpenDebugMenu;

    [Header("Input")]
    [SerializeField]
    private string horizontalAxis = "Horizontal";

    [SerializeField]
    private string alternativeHorizontalAxis = "Horizontal_Alt";

    [SerializeField]
    private string jumpButton = "Jump";

    [SerializeField]
    private string meleeAttackButton = "MeleeAttack";

    [SerializeField]
    private string rangedAttackButton = "RangedAttack";

    [SerializeField]
    private string rainbowAttackButton = "RainbowAttack";

    [SerializeField]
    private string cycleColorRightButton = "CycleColorRight";

    [SerializeField]
    private string cycleColorLeftButton = "CycleColorLeft";

    [SerializeField]
    private string redColorButton = "ColorRed";

    [SerializeField]
    private string blueColorButton = "ColorBlue";

    [SerializeField]
    private string yellowColorButton = "ColorYellow";

    [SerializeField]
    private string pauseButton = "PauseMenu";

    [SerializeField]
    private string skipCutsceneButton = "SkipCutscene";

    public override void OnStart()
    {
        base.OnStart();

        // Read only here, so a change to the saved flag takes effect only after OnStart runs
        // again.
        canOpenDebugMenu = SaveSystem.GlobalState.Get<bool>(SaveKeyCollection.DEBUG_ALLOW_DEBUG_MENU, true);
    }

    public override void OnInputDisabled()
    {
        // Zeroes movement so the player does not keep walking with the last axis value while input
        // is off.
        playerController.SetMoveInput(0f);
    }

    public override void OnInputEnabled() { }

    protected override void OnUpdateGameplayState()
    {
        float axisValue = GamepadAdapter.GetAxis(horizontalAxis);
        float alternativeAxisValue = GamepadAdapter.GetAxis(alternativeHorizontalAxis);

        // The primary axis wins whenever it is non-zero; otherwise the alternative axis is used,
        // even when that is zero. Example: primary 0 with alternative -1 moves left at full input,
        // while primary 0.3 with alternative -1 moves at 0.3.
        if (Mathf.Abs(axisValue) > 0.0f)
            playerController.SetMoveInput(axisValue);
        else
            playerController.SetMoveInput(alternativeAxisValue);

        // Each button is checked independently, so several actions pressed in the same frame all
        // fire, in this order.
        if (GamepadAdapter.GetButtonDown(jumpButton))
            playerController.Jump();

        if (GamepadAdapter.GetButtonDown(rainbowAttackButton))
            playerController.UseRainbowAttack();

        if (GamepadAdapter.GetButtonDown(meleeAttackButton))
            playerController.UseMeleeAttack();

        if (GamepadAdapter.GetButtonDown(rangedAttackButton))
            playerController.UseRangedAttack();

        if (GamepadAdapter.GetButtonDown(cycleColorRightButton))
            playerState.CycleColorRight();

        if (GamepadAdapter.GetButtonDown(cycleColorLeftButton))
            playerState.CycleColorLeft();

        if (GamepadAdapter.GetButtonDown(redColorButton))
            playerState.SetColor(AttackColor.RED);

        if (GamepadAdapter.GetButtonDown(blueColorButton))
            playerState.SetColor(AttackColor.BLUE);

        if (GamepadAdapter.GetButtonDown(yellowColorButton))
            playerState.SetColor(AttackColor.YELLOW);

        if (GamepadAdapter.GetButtonDown(pauseButton))
            onOpenPauseMenu.Invoke();

        // Shift must be held and F10 pressed this frame. These are fixed keys read through
        // InputManager, not inspector-configured names.
        if (canOpenDebugMenu && InputManager.GetKey(KeyCode.LeftShift) && InputManager.GetKeyDown(KeyCode.F10))
            onOpenDebugScreen.Invoke();
    }

    protected override void OnUpdateLevelPanState()
    {
        if (GamepadAdapter.GetButtonDown(skipCutsceneButton))
        {
            // Either LevelSetup or its LevelPan may be absent, in which case the press is ignored.
            LevelSetup levelSetup = GameContext.Instance.LevelSetup;
            if (levelSetup != null && levelSetup.LevelPan != null)
                levelSetup.LevelPan.StopPan();
        }
    }
}
