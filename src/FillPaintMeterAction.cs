/*
 * Pickup that adds a full meter of paint when the player touches it, then deactivates itself; it
 * can also remove itself at load when the level is already completed.
 */
using UnityEngine;

public class FillPaintMeterAction : TPA_MonoBehaviour
{
    [SerializeField]
    private bool onlyIfLevelNotCompleted = true;

    protected override void OnLevelLoadComplete()
    {
        if (onlyIfLevelNotCompleted)
        {
            int levelProgress = SaveSystem.Session.Get<int>(SaveKeyCollection.GAME_LEVEL_PROGRESS, 0);

            // Progress above this level's index means the level was completed; progress 4 at index
            // 2 hides the pickup.
            if (levelProgress > SceneNavigator.GlobalLoadedLevelIndex)
            {
                gameObject.SetActive(false);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            // Adds MaxPaint, a full meter's worth, whatever the current amount.
            Context.PlayerState.PaintMeter.Add(Context.PlayerState.PaintMeter.MaxPaint);
            gameObject.SetActive(false);
        }
    }
}
