/*
 * Base for objects that respond to colored attacks. A matching color calls OnInteract; a different
 * color subtracts the attack color from the current one and starts a timer, after which Update
 * restores the inspector color. Subclasses react to tint changes through OnColorChanged, which the
 * property setter calls only when the value actually changes.
 */
using UnityEngine;

public abstract class InteractableObject : TPA_MonoBehaviour
{
    [SerializeField]
    [Header("Interaction")]
    private AttackColor attackColor;
    /// <summary>
    /// Runtime color, starting as attackColor and returning to it on reset.
    /// </summary>
    private AttackColor currentColor;

    [SerializeField]
    private float resetColorDelay = 3.0f;

    /// <summary>
    /// -1 means no reset is pending; Update then calls ResetColor every frame, which changes
    /// nothing while the color already matches.
    /// </summary>
    private float timeToResetColor;

    protected AttackColor CurrentAttackColor
    {
        get
        {
            return currentColor;
        }
        private set
        {
            if (value != currentColor)
            {
                currentColor = value;

                OnColorChanged();
            }
        }
    }

    public bool AllowInteraction { get; set; }

    protected override void Awake()
    {
        base.Awake();

        // Set directly, bypassing the setter, so OnColorChanged is not called here.
        currentColor = attackColor;
        timeToResetColor = -1.0f;

        AllowInteraction = true;
    }

    protected virtual void Update()
    {
        if (Time.time >= timeToResetColor)
        {
            ResetColor();
        }
    }

    public void Interact(AttackColor attackColor)
    {
        if (AllowInteraction)
        {
            if (attackColor == CurrentAttackColor)
            {
                OnInteract();
            }
            else
            {
                CurrentAttackColor = ColorUtils.SubtractColor(CurrentAttackColor, attackColor);
                // Each mismatched hit restarts the reset window, so the color returns
                // resetColorDelay seconds after the latest hit.
                timeToResetColor = Time.time + resetColorDelay;
            }
        }
    }

    protected abstract void OnInteract();
    protected abstract void OnColorChanged();

    protected void ResetColor()
    {
        timeToResetColor = -1.0f;

        // Goes through the setter, so OnColorChanged fires only if the color had changed.
        CurrentAttackColor = attackColor;
    }
}
