/*
 * Hides the waypoint's sprite when the object awakes, for example at play start.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class WayPointRenderer : MonoBehaviour
{
    void Awake()
    {
        GetComponent<SpriteRenderer>().enabled = false;
    }
}
