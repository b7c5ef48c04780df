/*
 * A projectile that Spawn creates at an origin and turns toward that origin's facing. Fire picks
 * the nearest BlobState ahead of the ball, pushes the ball toward it with a single force and
 * starts a self-destruct timer. Hitting an Enemy-tagged collider deals damage and stun and
 * destroys the ball at once. Touching the ground layer starts one more delayed destruction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(CircleCollider2D))]
public class PaintBall : MonoBehaviour
{
    [SerializeField]
    private int damage = 3;

    [SerializeField]
    private float force = 1000f;

    [SerializeField]
    private LayerMask groundLayer;

    private AttackColor attackColor;
    private Animator animator;
    private float stunTime;

    [SerializeField]
    private float selfDistructTime = 5.0f;

    /// <summary>
    /// Facing comes from the sign of origin.localScale.x: 1 gives 0 degrees, -1 gives -180, so
    /// the ball points left.
    /// </summary>
    public static void Spawn(GameObject prefab, Transform origin, AttackColor attackColor, float stunTime)
    {
        GameObject obj = Instantiate(prefab, origin.position, Quaternion.identity);
        PaintBall paintBall = obj.GetComponent<PaintBall>();
        paintBall.transform.eulerAngles = new Vector3(0, 0, origin.localScale.x * 90 - 90);
        paintBall.Fire(attackColor, stunTime);
    }

    private void Fire(AttackColor attackColor, float stunTime)
    {
        this.attackColor = attackColor;
        this.stunTime = stunTime;

        animator = GetComponent<Animator>();

        // The animator parameter name is the AttackColor value's name, so the controller needs a
        // bool for each color.
        animator.SetBool(attackColor.ToString(), true);

        Vector3 direction = transform.right;
        Vector3 ballPosition = transform.position;
        BlobState[] state = FindObjectsOfType<BlobState>();
        // Only blobs within 90 degrees of the ball's facing count, and the closest wins. Example:
        // facing right from (0,0), a blob at (-1,0) lies at 180 degrees and is skipped, so one at
        // (3,0) is chosen.
        BlobState blob = state.Where(it => Vector3.Angle(it.transform.position - ballPosition, transform.right) < 90).OrderBy(it => Vector3.Distance(it.transform.position, ballPosition)).FirstOrDefault();

        if (blob)
        {
            direction = (blob.transform.position - ballPosition).normalized;
        }

        Rigidbody2D body = GetComponent<Rigidbody2D>();
        // The force is applied once, and after that the body moves under physics alone.
        body.AddForce(direction * force);

        transform.right = direction;

        GetComponent<Collider2D>().enabled = true;

        StartCoroutine(DestroySelfDelayed());
    }

    private void DestroySelf()
    {
        // The script, body and collider are removed straight away so the ball stops moving and
        // hitting, while the GameObject stays one more second for the death animation.
        animator.SetTrigger("IsDead");

        Destroy(gameObject, 1f);
        Destroy(this);
        Destroy(GetComponent<Rigidbody2D>());
        Destroy(GetComponent<Collider2D>());
        StopAllCoroutines();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Every Enemy-tagged collider is assumed to carry a BlobState.
        if (other.tag == "Enemy")
        {
            BlobState state = other.GetComponent<BlobState>();
            state.DealDamage(damage, attackColor);
            state.Stun(stunTime, attackColor);
            DestroySelf();
        }
        else if ((1 << other.gameObject.layer & groundLayer) != 0)
        {
            // This runs beside the timer started in Fire, and whichever finishes first destroys
            // the ball.
            StartCoroutine(DestroySelfDelayed());
        }
    }

    private IEnumerator DestroySelfDelayed()
    {
        yield return new WaitForSeconds(selfDistructTime);
        DestroySelf();
    }
}
