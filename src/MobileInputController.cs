/*
 * Mobile variant of InputController, driven by on-screen buttons that call AddMoveInput, Jump, the
 * attack methods and OpenPauseMenu. Each gameplay update eases the actual move input toward the
 * accumulated target before passing it to PlayerController. The pause button and controls objects
 * are shown only when the platform check in OnStart passes.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Events;

/// <summary>
/// Input controller for mobile devices.
/// </summary>
public class MobileInputController : InputController
{
    [Header("Parameters")]
    [SerializeField]
    private GameObject pauseButton;

    [SerializeField]
    private GameObject controls;

    [SerializeField]
    private PlayerController playerController;

    [SerializeField]
    private float moveInputSensitivity;

    [FormerlySerializedAs("onPauseGame")]
    [Header("Events")]
    [SerializeField]
    private UnityEvent onOpenPauseMenu;

    private float targetMoveInput;
    private float moveInput;

    public override void OnStart()
    {
        base.OnStart();

        pauseButton.SetActive(IsSupportedOnCurrentPlatform);
        controls.SetActive(IsSupportedOnCurrentPlatform);

        targetMoveInput = 0f;
        moveInput = 0f;
    }

    public override void OnInputDisabled()
    {
        targetMoveInput = 0f;
        moveInput = 0f;

        playerController.SetMoveInput(0f);
    }

    public override void OnInputEnabled() { }

    protected override void OnUpdateGameplayState()
    {
        // The lerp factor is sensitivity times frame time. With sensitivity 10 at 60 fps,
        // moveInput closes about a sixth of the remaining gap each frame.
        moveInput = Mathf.Lerp(moveInput, targetMoveInput, moveInputSensitivity * Time.deltaTime);
        playerController.SetMoveInput(moveInput);
    }

    protected override void OnUpdateLevelPanState() { }

    public void AddMoveInput(float moveInput)
    {
        // Additive, so paired calls such as +1 then -1 cancel back to zero; OnInputDisabled also
        // clears it.
        targetMoveInput += moveInput;
    }

    public void Jump()
    {
        playerController.Jump();
    }

    public void MeleeAttack()
    {
        playerController.UseMeleeAttack();
    }

    public void RangedAttack()
    {
        playerController.UseRangedAttack();
    }

    public void RainbowAttack()
    {
        playerController.UseRainbowAttack();
    }

    public void OpenPauseMenu()
    {
        onOpenPauseMenu.Invoke();
    }
}
