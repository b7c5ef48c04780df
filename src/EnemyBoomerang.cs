/*
 * Projectile thrown by a blob that flies out, reverses at half its lifetime and is removed at full
 * lifetime. Spawn instantiates and orients it, then Fire sets colour, damage and the first push.
 * Update and OnTriggerEnter2D then share isFlyingBack and isHitBack to decide further pushes. A
 * melee hit of matching colour can knock it back early, and only a knocked-back boomerang can stun
 * a GiantBlobState it touches.
 */
using UnityEngine;

public class EnemyBoomerang : TPA_MonoBehaviour
{
    [SerializeField]
    private LayerMask groundLayer;
    /// <summary>
    /// May be absent, in which case UpdateSpriteColor tints the SpriteRenderer directly.
    /// </summary>
    private IBlobColorHandler colorHandler;
    private AttackColor attackColor;
    private Vector3 targetDir = Vector3.zero;
    private Animator animator;
    private SpriteRenderer spriteRenderer;
    private Rigidbody2D rigidBody;
    private Collider2D colliderB;
    private float throwForce;
    private float boomerangLifeTime;
    private float timer;
    private int damage;
    private bool isFlyingBack;
    /// <summary>
    /// Set only by a matching melee hit before the natural turn. It allows the giant-blob stun and
    /// blocks the later outward melee push.
    /// </summary>
    private bool isHitBack;
    private GiantBlobState giantBlobState;

    /** public methods **/

    public AttackColor AttackColor => attackColor;

    /** methods of TPA_MonoBehavior **/

    protected override void Awake()
    {
        base.Awake();
        this.spriteRenderer = GetComponent<SpriteRenderer>();
        this.animator = GetComponent<Animator>();
        this.rigidBody = GetComponent<Rigidbody2D>();
        this.colliderB = GetComponent<Collider2D>();
        this.colorHandler = GetComponent<IBlobColorHandler>();
    }

    /** custom methods **/

    public static void Spawn(EnemyBoomerang prefab, Vector3 spawnBasePosition, float localScaleX, AttackColor attackColor, int direction, int damage, float throwForce, float boomerangLifeTime)
    {
        //Set boomerang to face forwards.
        var boomerang = Instantiate(prefab, spawnBasePosition - Vector3.right * direction, Quaternion.identity);
        // The instance starts one unit toward -x per unit of direction, so direction 1 puts it one
        // unit left. Its z rotation is 0 degrees for localScaleX 1 and -180 for -1.
        boomerang.transform.eulerAngles = new Vector3(0, 0, localScaleX * 90 - 90);

        boomerang.Fire(attackColor, direction, damage, throwForce, boomerangLifeTime);
    }

    public void DestroySelf()
    {
        //Turn around when flying back.
        if(this.isFlyingBack)
        {
            this.transform.localScale = new Vector3(-this.transform.localScale.x, 1f, 1f);
        }
        animator.SetTrigger("isDead");
        // Removing the body and collider stops further hits while the death animation plays, and
        // turning Update off stops the flight and lifetime; the object itself is destroyed in
        // OnDeadAnimationCompleted.
        Destroy(this.rigidBody);
        Destroy(this.colliderB);
        enabled = false;
    }

    private void Fire(AttackColor attackColor, int direction, int damage, float throwForce, float boomerangLifeTime)
    {
        // Direction 1 flies toward -x, and any other value toward +x.
        targetDir = direction == 1 ? Vector3.left : Vector3.right;
        this.throwForce = throwForce;
        this.attackColor = attackColor;
        this.damage = damage;
        this.boomerangLifeTime = boomerangLifeTime;
        this.timer = 0f;
        this.isFlyingBack = false;
        this.isHitBack = false;
        this.UpdateSpriteColor();
        // The only outward push. Each reversal adds twice this force the other way; for example,
        // throwForce 300 gives +300 out, then -600, for a net -300 back.
        this.rigidBody.AddForce(targetDir * throwForce);
        this.transform.right = targetDir;
        this.colliderB.enabled = true;
    }

    void Update()
    {
        this.timer += Time.deltaTime;
        if(!this.isFlyingBack)
        {
            // At half the lifetime (2.5 s of 5 s, for example) the reverse push fires once, and
            // isFlyingBack stops it repeating.
            if(this.timer >= this.boomerangLifeTime / 2)
            {
                this.rigidBody.AddForce(targetDir * -2 * this.throwForce);
                this.isFlyingBack = true;
            }
        }
        else
        {
            // The full lifetime is checked only after the turn, which always comes first because
            // half the lifetime is reached earlier.
            if(this.timer >= this.boomerangLifeTime)
            {
                Destroy(this.gameObject);
            }
        }
    }

    private void UpdateSpriteColor()
    {
        if (colorHandler != null)
        {
            this.colorHandler.ApplyColor(this.attackColor);
        }
        else
        {
            this.spriteRenderer.color = ColorUtils.AttackColorToColor(this.attackColor);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Enemy colliders matter only once the boomerang has been knocked back. For anything else,
        // the player takes damage, a matching-colour melee pushes it, and the ground ends it.
        if(other.tag != "Enemy")
        {
            if(other.tag == "Player")
            {
                Context.PlayerState.DealDamage(this.damage);
                this.DestroySelf();
            }
            else if (other.tag == "MeleeDamage" && Context.PlayerState.AttackColor == this.attackColor)
            {
                // Before the turn, a matching melee reverses it early and marks it knocked back.
                // After a natural turn, it is pushed outward again with another 2x force, so a net
                // -300 becomes +300.
                if(!isFlyingBack)
                {
                    this.rigidBody.AddForce(targetDir * -2 * this.throwForce);
                    this.isFlyingBack = true;
                    this.isHitBack = true;
                }
                else if(!this.isHitBack)
                {
                    this.rigidBody.AddForce(targetDir * 2 * this.throwForce);
                }
            }
            else if ((1 << other.gameObject.layer & groundLayer) != 0)
            {
                this.DestroySelf();
            }
        }
        else
        {
            if(this.isHitBack)
            {
                // Only an object carrying GiantBlobState is stunned; other enemies let the
                // boomerang pass.
                if(other.gameObject.GetComponent<GiantBlobState>())
                {
                    this.giantBlobState = other.gameObject.GetComponent<GiantBlobState>();
                    this.giantBlobState.BoomerangStun();
                    this.DestroySelf();
                }
            }
        }
    }

    private void OnDeadAnimationCompleted()
    {
        Destroy(this.gameObject);
    }
}
