/*
 * Fades a set of helper sprites. They sit at alpha 0.1 until an object tagged Player enters this
 * object's trigger, show fully while it stays inside, and fade back when it leaves.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(BoxCollider2D))]
public class TutorialLevelHelpers : MonoBehaviour
{
    public SpriteRenderer[] helpers;

    private void Awake()
    {
        SetState(0.1f);
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            SetState(1f);
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            SetState(0.1f);
        }
    }

    private void SetState(float alpha)
    {
        for (int i = 0; i < helpers.Length; i++)
        {
            // Only alpha changes; the color channels are kept.
            Color c = helpers[i].color;
            helpers[i].color = new Color(c.r, c.g, c.b, alpha);
        }
    }
}
