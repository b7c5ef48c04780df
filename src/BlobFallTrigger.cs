using UnityEngine;
using UnityEngine.Events;

public class BlobFallTrigger : MonoBehaviour
{
    [SerializeField] private UnityEvent OnFellDown;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Do not counts collision is being hit from below
        if (Vector2.Angle(collision.contacts[0].normal, Vector2.up) >= 90)
            return;

        OnFellDown.Invoke();
    }
}
