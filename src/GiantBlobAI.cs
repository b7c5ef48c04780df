/*
 * Blob that stays in place and throws boomerangs at a visible player on a timer. IdleState
 * accumulates throwTimer and switches to Attacking once the player is in range, level and
 * unobstructed. SwitchToAttacking turns the blob to face the player, and FireBoomerang spawns a
 * projectile in the blob's AttackableColor. Hurts reset the timer, and the animation events return
 * the blob to Idle.
 */
using UnityEngine;

public class GiantBlobAI : BlobAI
{
    private const int FACING_LEFT = 1;
    private const int FACING_RIGHT = -1;
    private const int ATTACK_RANGE_HEIGHT = 2;
    private const int DAMAGE_DEAL_ON_HIT = 1;
    private const int DAMAGE_DEAL_ON_PAINTBALL = 1;
    [SerializeField]
    private float attackRange = 8;
    [SerializeField]
    private float throwInterval = 5.0f;
    [SerializeField]
    private float throwForce = 300f;
    [SerializeField]
    private float boomerangLifeTime = 5f;
    [SerializeField]
    private LayerMask obstaclesMask = 0;
    [SerializeField]
    private EnemyBoomerang boomerang;
    /// <summary>
    /// Seconds since the last throw or hurt; SwitchToAttacking and OnDamageTaken reset it.
    /// </summary>
    private float throwTimer = 0;
    private EdgeCollider2D edgeCollider;

    private void Start()
    {
        this.blobStateType = BlobStateType.Idle;
        this.edgeCollider = GetComponent<EdgeCollider2D>();
    }

    public override void StunBegan()
    {
        this.animator.SetTrigger("isHurt");
        // The collider is solid while stunned and goes back to trigger mode in StunEnded.
        this.edgeCollider.isTrigger = false;
        this.blobStateType = BlobStateType.Stunned;
    }

    public override void StunEnded()
    {
        this.edgeCollider.isTrigger = true;
        this.blobStateType = BlobStateType.Idle;
    }

    public override void IdleState()
    {
        this.throwTimer += Time.deltaTime;
        // The timer keeps counting while the player is hidden. For example, with throwInterval 5
        // and 7 s spent idle, the blob throws on the first frame the player becomes visible.
        if (this.IsPlayerVisible() && this.throwTimer >= this.throwInterval)
            this.SwitchToAttacking();
    }

    public void SwitchToAttacking()
    {
        this.animator.SetTrigger("isAttacking");
        this.throwTimer = 0;
        this.blobStateType = BlobStateType.Attacking;
        // Faces the player using the sign of player x minus own x, the reverse of the other blobs'
        // formula, so scale 1 here means the player is at larger x.
        this.transform.localScale = new Vector3(Mathf.Sign(Context.PlayerState.transform.position.x - this.transform.position.x), 1f, 1f);
    }

    public override void OnDamageTaken()
    {
        if (this.blobState.CurrentHealth > 0)
        {
            animator.SetTrigger("isHurt");
            this.throwTimer = 0;
        }
    }

    private bool IsPlayerVisible()
    {
        if (Context == null || Context.PlayerState == null || !Context.PlayerState.IsAlive)
            return false;
        return this.IsInRangeToPlayer() && this.IsNoObtaclesBetween();
    }

    private bool IsInRangeToPlayer()
    {
        // Range is a box: under attackRange on x and under ATTACK_RANGE_HEIGHT on y.
        return Mathf.Abs(Context.PlayerState.transform.position.x - this.transform.position.x) < this.attackRange 
            && Mathf.Abs(Context.PlayerState.transform.position.y - this.transform.position.y) < ATTACK_RANGE_HEIGHT;
    }

    private bool IsNoObtaclesBetween()
    {
        return Physics2D.Linecast(this.transform.position, Context.PlayerState.transform.position, this.obstaclesMask).collider == null;
    }

    public void FireBoomerang()
    {
        // With scale 1 the direction argument is -1, so the boomerang starts two units toward +x
        // (one unit here, one in Spawn) and flies toward +x. Scale -1 mirrors this.
        var dir = new Vector3(this.transform.localScale.x, 0f, 0f);
        EnemyBoomerang.Spawn(this.boomerang, this.transform.position + dir, this.transform.localScale.x, this.blobState.AttackableColor, this.transform.localScale.x == -1 ? 1 : -1, DAMAGE_DEAL_ON_HIT, this.throwForce, this.boomerangLifeTime);
    }

    //animation events
    private void OnHurtAnimationCompleated()
    {
        // After a hurt, Attacking is abandoned to Idle rather than resumed; Idle and Stunned
        // replay their own animations.
        switch (blobStateType)
        {
            case BlobStateType.Idle:
                {
                    animator.SetTrigger("isIdle");
                    break;
                }

            case BlobStateType.Stunned:
                {
                    animator.SetTrigger("isStunned");
                    break;
                }

            case BlobStateType.Attacking:
                {
                    animator.SetTrigger("isIdle");
                    this.blobStateType = BlobStateType.Idle;
                    break;
                }
        }
    }

    private void OnAttackAnimationCompleated()
    {
        this.blobStateType = BlobStateType.Idle;
    }
}
