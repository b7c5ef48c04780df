using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Moves the player from the input controllers and starts the attacks. The attacks run as animator
/// states: their state machine behaviours call MeleeAttack, RangedAttack and RainbowAttack.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class PlayerController : MonoBehaviour
{
    public UnityEvent onRespawn;

    [SerializeField]
    private float moveSpeed = 5.0f;

    [SerializeField]
    private float jumpSpeed = 10.0f;

    [SerializeField]
    private float knockDownSpeed = 5.0f;

    [SerializeField]
    [Tooltip("Layers the player can stand and jump on.")]
    private LayerMask groundMask;

    [SerializeField]
    private Animator animator = null;

    [SerializeField]
    private MeleeAttack meleeAttack = null;

    [SerializeField]
    private RangedAttack rangedAttack = null;

    [SerializeField]
    private RainbowAttack rainbowAttack = null;

    private Rigidbody2D body;
    private Collider2D bodyCollider;
    private PlayerState playerState;
    private float moveInput;
    private float knockDownEndTime;
    private float knockDownDirection;

    public MeleeAttack MeleeAttack
    {
        get { return meleeAttack; }
    }

    public RangedAttack RangedAttack
    {
        get { return rangedAttack; }
    }

    public RainbowAttack RainbowAttack
    {
        get { return rainbowAttack; }
    }

    /// <summary>
    /// Alive and not knocked down.
    /// </summary>
    private bool CanAct
    {
        get { return playerState.IsAlive && Time.time >= knockDownEndTime; }
    }

    private void Awake()
    {
        body = GetComponent<Rigidbody2D>();
        bodyCollider = GetComponent<Collider2D>();
        playerState = GetComponent<PlayerState>();
    }

    private void Start()
    {
        meleeAttack.OnInitialize();
        meleeAttack.SetDamageBonus(SaveSystem.Session.Get<int>(SaveKeyCollection.PERKS_MELEE_DAMAGE, 0));
    }

    private void FixedUpdate()
    {
        if (!playerState.IsAlive)
        {
            body.velocity = new Vector2(0.0f, body.velocity.y);
        }
        else if (Time.time < knockDownEndTime)
        {
            body.velocity = new Vector2(knockDownDirection * knockDownSpeed, body.velocity.y);
        }
        else
        {
            animator.SetBool("IsKnockedDown", false);
            body.velocity = new Vector2(moveInput * moveSpeed, body.velocity.y);
        }
    }

    /// <summary>
    /// -1 is full left, 1 full right; the player turns to face the way it moves.
    /// </summary>
    public void SetMoveInput(float moveInput)
    {
        this.moveInput = Mathf.Clamp(moveInput, -1.0f, 1.0f);

        if (CanAct && this.moveInput != 0.0f)
        {
            Vector3 scale = transform.localScale;
            scale.x = Mathf.Sign(this.moveInput) * Mathf.Abs(scale.x);
            transform.localScale = scale;
        }
    }

    public void Jump()
    {
        if (CanAct && IsGrounded())
        {
            body.velocity = new Vector2(body.velocity.x, jumpSpeed);
            animator.SetTrigger("Jump");
        }
    }

    public void UseMeleeAttack()
    {
        if (CanAct && meleeAttack.CanUse)
        {
            animator.SetTrigger("MeleeAttack");
        }
    }

    /// <summary>
    /// Each shot costs its paint, taken when the attack starts.
    /// </summary>
    public void UseRangedAttack()
    {
        PaintMeter paintMeter = playerState.PaintMeter;

        if (CanAct && paintMeter.IsUnlocked && paintMeter.CurrentPaint >= rangedAttack.PaintCost)
        {
            paintMeter.Deplete(rangedAttack.PaintCost);
            animator.SetTrigger("RangedAttack");
        }
    }

    /// <summary>
    /// Needs a full paint meter and empties it.
    /// </summary>
    public void UseRainbowAttack()
    {
        PaintMeter paintMeter = playerState.PaintMeter;

        if (CanAct && paintMeter.IsUnlocked && paintMeter.IsFull)
        {
            paintMeter.Deplete(paintMeter.MaxPaint);
            animator.SetTrigger("RainbowAttack");
        }
    }

    /// <summary>
    /// Pushes the player along x at knockDownSpeed times direction (its sign is the side, its size
    /// the strength) and ignores input for time seconds.
    /// </summary>
    public void KnockDown(float direction, float time)
    {
        if (playerState.IsAlive)
        {
            knockDownDirection = direction;
            knockDownEndTime = Time.time + time;
            animator.SetBool("IsKnockedDown", true);
        }
    }

    /// <summary>
    /// Called by PlayerState.Respawn.
    /// </summary>
    public void OnRespawned()
    {
        body.velocity = Vector2.zero;
        knockDownEndTime = 0.0f;
        onRespawn.Invoke();
    }

    /// <summary>
    /// Something of the ground layers lies just under the collider's bottom edge.
    /// </summary>
    private bool IsGrounded()
    {
        Bounds bounds = bodyCollider.bounds;
        Vector2 cornerA = new Vector2(bounds.min.x + 0.01f, bounds.min.y);
        Vector2 cornerB = new Vector2(bounds.max.x - 0.01f, bounds.min.y - 0.05f);
        return Physics2D.OverlapArea(cornerA, cornerB, groundMask) != null;
    }
}
