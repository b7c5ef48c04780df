/*
 * Base behaviour for blobs: Update runs each frame and calls the virtual handler for the current
 * blobStateType, so subclasses change behaviour by overriding handlers and setting that field.
 * Awake caches the sibling components and the BlobState, then keeps the sprite colour in step with
 * the attackable colour through the AttackColorChanged event, which OnDestroy unsubscribes. Shared
 * helpers pick the nearest waypoint, walk between waypoints along x and test the pursuit limits.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BlobAI : TPA_MonoBehaviour {
    [SerializeField] [Tooltip("The waypoints between which the blob patrols")]
    protected List<Transform> patrolWaypoints;
    [SerializeField] [Tooltip("The 2 limits between which the blob can pursue the player")]
    protected List<Transform> pursuitLimit;
    [SerializeField] protected GameObject parent;
    public Collider2D Collider { get; private set; }
    /// <summary>
    /// The state Update dispatches on; subclasses and animation callbacks change it.
    /// </summary>
    protected BlobStateType blobStateType;
    public BlobStateType BlobStateTYPE => blobStateType;
    /// <summary>
    /// Index into patrolWaypoints of the current target.
    /// </summary>
    protected int waypointGoal;
    protected float movementSpeed;
    protected BlobState blobState;
    protected SpriteRenderer spriteRenderer;
    protected Animator animator;
    protected Rigidbody2D rigidBody;
    protected BoxCollider2D boxCollider;
    private IBlobColorHandler colorHandler;

    public virtual void Killed()
    {
        animator.SetTrigger("isDead");
        blobStateType = BlobStateType.Dead;
    }

    public virtual  void StunBegan()
    {
        boxCollider.isTrigger = false;
        blobStateType = BlobStateType.Stunned;
    }

    public virtual void StunEnded()
    {
        boxCollider.isTrigger = true;
        // Base stun end returns to Idle; subclasses override this to pick their own state.
        blobStateType = BlobStateType.Idle;
    }

    public virtual void OnDamageTaken() {
    }

    public virtual void IdleState() {
    }

    public virtual void PatrollingState() {
        MoveWayPoint();
    }

    public virtual void StunnedState() {
    }

    public virtual void AttackingState() {
    }

    public virtual void ChasingState() {
    }

    public virtual void ReturnState() {
    }

    public virtual void DeadState() {
    }

    public virtual void FallingState() {
    }

    public virtual void ExplodeState() {
    }

    public virtual void TakeOffState() { 
    }

    public virtual void GroundingState() {
    }

    protected override void Awake() 
    {
        base.Awake();
        spriteRenderer = GetComponent<SpriteRenderer>();
        boxCollider = GetComponent<BoxCollider2D>();
        rigidBody = GetComponent<Rigidbody2D>();
        blobState = GetComponent<BlobState>();
        animator = GetComponent<Animator>();
        colorHandler = GetComponent<IBlobColorHandler>();

        // Applied once here so the starting colour shows before any change event.
        UpdateSpriteColor();
        blobState.AttackColorChanged += UpdateSpriteColor;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the subscription so BlobState no longer calls into this destroyed component.
        blobState.AttackColorChanged -= UpdateSpriteColor;
    }

    protected virtual void Update() {
        BlobState();
    }

    private void BlobState() {
        // Enum values without a case here do nothing each frame.
        switch(blobStateType) {
            case BlobStateType.Idle:
                IdleState();
                break;
            case BlobStateType.Patrolling:
                PatrollingState();
                break;
            case BlobStateType.Stunned:
                StunnedState();
                break;
            case BlobStateType.Attacking:
                AttackingState();
                break;
            case BlobStateType.Chasing:
                ChasingState();
                break;
            case BlobStateType.Return:
                ReturnState();
                break;
            case BlobStateType.Dead:
                DeadState();
                break;
            case BlobStateType.Falling:
                FallingState();
                break;
            case BlobStateType.Explode:
                ExplodeState();
                break;
            case BlobStateType.TakeOff:
                TakeOffState();
                break;
        }
    }

    protected bool WithinPursuitLimit() {
        // Needs two limits in either order, since min and max are taken. Example: limits at x 8
        // and 2 allow x from 2 to 8 inclusive.
        return transform.position.x >= Mathf.Min(pursuitLimit[0].position.x, pursuitLimit[1].position.x) &&
                transform.position.x <= Mathf.Max(pursuitLimit[0].position.x, pursuitLimit[1].position.x);
    }

    /// <summary>
    /// Nearest waypoint by horizontal distance only; ties keep the earlier index. Returns -1 for an
    /// empty list.
    /// </summary>
    protected int FindWaypoint() {
        if(patrolWaypoints.Count > 0) {
            float minDistance = Mathf.Infinity;
            int result = 0;

            for(int i = 0; i < patrolWaypoints.Count; i++) {
                float distance = Mathf.Abs(patrolWaypoints[i].transform.position.x - transform.position.x);
                if(distance < minDistance) {
                    minDistance = distance;
                    result = i;
                }
            }
            return result;
        }
        return -1;
    }

    public virtual void MoveWayPoint() {
        // Within 1 unit in x advances to the next waypoint, wrapping to 0, with no movement on
        // that frame; height is ignored.
        if(Mathf.Abs(patrolWaypoints[waypointGoal].transform.position.x - transform.position.x) < 1f) {
            waypointGoal++;
            if(waypointGoal == patrolWaypoints.Count) {
                waypointGoal = 0;
            }
        } else if(patrolWaypoints[waypointGoal].transform.position.x < transform.position.x) {
            transform.Translate(Vector3.left * movementSpeed * Time.deltaTime);
        } else {
            transform.Translate(Vector3.right * movementSpeed * Time.deltaTime);
        }
    }

    public void UpdateSpriteColor()
    {
        // A handler component, when present, does the colouring; otherwise the sprite is tinted
        // directly.
        if(colorHandler != null)
        {
            colorHandler.ApplyColor(blobState.AttackableColor);
        }
        else
        {
            spriteRenderer.color = ColorUtils.AttackColorToColor(blobState.AttackableColor);
        }
    }

    public virtual void OnDeadAnimationCompleted() {
        // Destroying the parent removes the blob together with its container object; with no
        // parent only this object goes.
        if(parent == null) {
            Destroy(gameObject);
        } else {
            Destroy(parent);
        }
    }
}
