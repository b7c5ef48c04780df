/*
 * Two-state switch: each successful interaction plays an on or off animator trigger, calls
 * OnActivate or OnDeactivate, resets the color and flips IsActive. The sprite tint follows the
 * current attack color.
 */
using UnityEngine;

public abstract class InteractableSwitch : InteractableObject
{
    [SerializeField]
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private Animator animator;

    [SerializeField]
    [Tooltip("Whether the switch is active or not by default.")]
    private bool isActive;

    public bool IsActive
    {
        get
        {
            return isActive;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Puts the animator into the state matching the inspector flag without playing a
        // transition trigger.
        if (isActive)
        {
            animator.SetTrigger("SetOn");
        }
        else
        {
            animator.SetTrigger("SetOff");
        }

        // Called explicitly because the base Awake sets the color without the setter, so the tint
        // would not be applied otherwise.
        OnColorChanged();
    }

    protected override void OnInteract()
    {
        if (isActive)
        {
            animator.SetTrigger("TurnOff");
            OnDeactivate();

            // Restores the inspector color and clears any pending reset timer.
            ResetColor();
        }
        else
        {
            animator.SetTrigger("TurnOn");
            OnActivate();

            ResetColor();
        }

        // Flipped after the callbacks, so OnActivate and OnDeactivate still see the old IsActive
        // value.
        isActive = !isActive;
    }

    protected override void OnColorChanged()
    {
        spriteRenderer.color = ColorUtils.AttackColorToColor(CurrentAttackColor);
    }

    protected abstract void OnActivate();
    protected abstract void OnDeactivate();
}
