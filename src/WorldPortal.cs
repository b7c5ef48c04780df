using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The level's exit. Once open, the player reaching it ends the level: progress is saved and
/// onPlayerEntered opens the victory screen.
/// </summary>
public class WorldPortal : MonoBehaviour
{
    [Header("Events")]
    [SerializeField]
    private UnityEvent onPlayerEntered;

    private bool isOpen;

    public void Open()
    {
        isOpen = true;
    }

    public void SetPortalDirection(PortalDirection direction)
    {
        Vector3 scale = transform.localScale;
        scale.x = (direction == PortalDirection.Left) ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        transform.localScale = scale;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (isOpen && other.tag == "Player")
        {
            GameContext.Instance.LevelState.SaveProgress();
            onPlayerEntered.Invoke();
        }
    }
}
