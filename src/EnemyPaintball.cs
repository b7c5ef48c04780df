/*
 * Straight-flying coloured projectile that damages the player on contact. It is removed when it
 * hits the player or ground, or after selfDistructTime seconds. Spawn instantiates and aims it,
 * Fire sets colour, damage and a single push, and Update counts the lifetime.
 */
using UnityEngine;

public class EnemyPaintball : MonoBehaviour
{
    [SerializeField]
    private float selfDistructTime = 5.0f;
    [SerializeField]
    private LayerMask groundLayer;
    private AttackColor attackColor;
    private Animator animator;
    private float timer;
    private int damage;

    /** public methods **/

    public AttackColor AttackColor => attackColor;

    /// <summary>
    /// throwForce defaults to 1000. Placement and rotation follow the boomerang's rule: direction 1
    /// starts one unit toward -x, and localScaleX -1 rotates it -180 degrees.
    /// </summary>
    public static void Spawn(EnemyPaintball prefab, Vector3 spawnBasePosition, float localScaleX, AttackColor attackColor, int direction, int damage, float throwForce = 1000)
    {
        //Set projectile to face forwards.
        var paintball = Instantiate(prefab, spawnBasePosition - Vector3.right * direction, Quaternion.identity);
        paintball.transform.eulerAngles = new Vector3(0, 0, localScaleX * 90 - 90);

        paintball.Fire(attackColor, direction, damage, throwForce);
    }

    public void DestroySelf()
    {
        // The GameObject is destroyed one second later, leaving time for the IsDead animation.
        // This component, the body and the collider are removed at once, which ends Update and
        // further trigger hits.
        animator.SetTrigger("IsDead");
        Destroy(this.gameObject, 1);
        Destroy(this);
        Destroy(this.GetComponent<Rigidbody2D>());
        Destroy(this.GetComponent<Collider2D>());
    }

    private void Fire(AttackColor attackColor, int direction, int damage, float throwForce)
    {
        this.attackColor = attackColor;
        this.damage = damage;
        animator = GetComponent<Animator>();
        // Turns on the animator bool named after the colour; for example, RED sets "RED".
        animator.SetBool(attackColor.ToString(), true);
        Vector3 targetDir = direction == 1 ? Vector3.left : Vector3.right;
        Rigidbody2D rigidBody = GetComponent<Rigidbody2D>();
        // A single push; nothing adds force to the paintball after this.
        rigidBody.AddForce(targetDir * throwForce);
        this.transform.right = targetDir;
        GetComponent<Collider2D>().enabled = true;
    }

    void Start()
    {
        this.timer = 0f;
    }

    void Update()
    {
        this.timer += Time.deltaTime;
        if(this.timer >= this.selfDistructTime)
        {
            this.DestroySelf(); 
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag != "Enemy")
        {
            if(other.tag == "Player")
            {
                other.GetComponent<PlayerState>().DealDamage(this.damage);
                this.DestroySelf();
            }
            else if ((1 << other.gameObject.layer & groundLayer) != 0)
            {
                this.DestroySelf();
            }
        }
    }
}
