/*
 * An enemy projectile: Spawn instantiates the prefab and calls Fire, which stores color and
 * damage, sets the animator flag, pushes the Rigidbody2D and enables the collider. The projectile
 * then ends itself after selfDistructTime seconds, on hitting the player after dealing damage, or
 * on touching a ground-layer collider, ignoring enemies.
 */
using UnityEngine;

public class EnemyLaserball : MonoBehaviour
{
    GameObject player;

    AttackColor attackColor;

    Animator animator;

    float timer;
    int damage;

    [SerializeField]
    float selfDistructTime = 5f;
    [SerializeField]
    LayerMask groundLayer = 0;

    public AttackColor AttackColor { get { return attackColor; } }

    public static void Spawn(EnemyLaserball prefab, Vector3 spawnBasePosition, float localScaleX, 
                    AttackColor attackColor, Vector3 targetDir, int damage ,float throwForce)
    {
        EnemyLaserball spawnedObj = Instantiate(prefab, spawnBasePosition, Quaternion.identity);
        spawnedObj.transform.eulerAngles = new Vector3(0f, 0f, localScaleX * 90f - 90f);
        spawnedObj.Fire(attackColor, targetDir, damage, throwForce);
    }

    public void DestroySelf()
    {
        animator.SetTrigger("IsDead");
        // Removing this script, the body and the collider at once stops further updates and hits
        // while the death animation plays; the object itself goes one second later.
        Destroy(gameObject, 1f);
        Destroy(this);
        Destroy(GetComponent<Rigidbody2D>());
        Destroy(GetComponent<Collider2D>());
    }

    void Fire(AttackColor attackColor, Vector2 targetDir, int damage, float throwForce)
    {
        this.attackColor = attackColor;
        this.damage = damage;
        animator = GetComponent<Animator>();
        // The animator bool is chosen by the color's enum name.
        animator.SetBool(attackColor.ToString(), true);
        Rigidbody2D rb2d = GetComponent<Rigidbody2D>();
        rb2d.AddForce(targetDir * throwForce);
        transform.right = targetDir;
        GetComponent<Collider2D>().enabled = true;
    }

    // Use this for initialization
    void Awake () {
        animator = GetComponent<Animator>();
    }
	
	void Start () {
        timer = 0f;
    }

    private void Update()
    {
        timer += Time.deltaTime;
        if (timer >= selfDistructTime) DestroySelf();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag != "Enemy")
        {
            if (other.tag == "Player")
            {
                other.GetComponent<PlayerState>().DealDamage(damage);
                DestroySelf();
            }
            else
            {
                // Bit test: an object on layer 3 yields 8, which passes only if bit 3 is set in
                // groundLayer.
                if ((1 << other.gameObject.layer & groundLayer) != 0) DestroySelf();
            }
        }
    }
}
