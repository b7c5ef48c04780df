/*
 * Shows details for one level as a menu state: SetLevelIndex stores the global level index, builds
 * a world-and-level title, shows the completion time from WorldData and colors the stars from the
 * saved level stats. Play saves the session and then loads the stored level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelSelectPopup : MenuState
{
    //--------------------- Fields ----------------------//

    [Header("Parameters")]
    [SerializeField]
    private Color goldStarColor;
    [SerializeField]
    private Color silverStarColor;
    [SerializeField]
    private Text levelTitle;
    [SerializeField]
    private Text completionTime;
    [SerializeField]
    private Image goldStar;
    [SerializeField]
    private Image[] silverStars;

    [Header("Transitions")]
    [SerializeField]
    private UnityEngine.Events.UnityEvent onGoBack;

    /// <summary>
    /// Global index across all worlds, set by SetLevelIndex; Play loads whatever value it holds.
    /// </summary>
    private int levelIndex;

    //---------------------- Methods ---------------------//

    // Transition: LevelSelectState
    public void GoBack ()
    {
        onGoBack.Invoke ();
    }

    // Button: Play
    public void Play ()
    {
        SaveSystem.SaveSession ();
        SceneNavigator.LoadLevel (levelIndex);
    }

    public void SetLevelIndex (int globalLevelIndex)
    {
        LevelStats[] levelStats = SaveSystem.Session.Get<LevelStats[]> (SaveKeyCollection.GAME_LEVEL_STATS, null);

        levelIndex = globalLevelIndex;
        SetLevelTitle (LevelIndexToLevelTitle (globalLevelIndex));
        SetCompletionTime (WorldData.Instance.GetLevelCompletionTime (globalLevelIndex));
        // The saved stats array is indexed by the global level index.
        SetUnlockedStars (levelStats[levelIndex].UnlockedStars);
    }

    //--------------------- Helpers ----------------------//

    private void SetCompletionTime (int completionTime)
    {
        this.completionTime.text = string.Format ("Beat in {0} seconds", completionTime);
    }

    private void SetLevelTitle (string title)
    {
        levelTitle.text = title;
    }

    private void SetUnlockedStars (int unlockedStars)
    {
        for (int i = 0; i < Mathf.Min (silverStars.Length, 3); i++)
        {
            // Bit i of unlockedStars lights silver star i. For example, a mask of 5 (binary 101)
            // colors stars 0 and 2 silver and leaves star 1 white. At most three stars are
            // checked, even if more images are assigned.
            silverStars[i].color = (unlockedStars & (1 << i)) == (1 << i) ? silverStarColor : Color.white;
        }
        goldStar.color = (unlockedStars & LevelStats.GOLD_STAR) == LevelStats.GOLD_STAR ? goldStarColor : Color.white;
    }

    private string LevelIndexToLevelTitle (int globalLevelIndex)
    {
        // Example: if LEVELS_PER_WORLD were 5, global index 7 gives world 1 and level 2, shown
        // one-based as Level 2 - 3.
        int worldIndex = globalLevelIndex / SceneNavigator.LEVELS_PER_WORLD;
        int levelIndex = globalLevelIndex % SceneNavigator.LEVELS_PER_WORLD;

        return string.Format ("Level {0} - {1}", worldIndex + 1, levelIndex + 1);
    }
	
	//---------------------- Editor ----------------------//

	private void Reset ()
	{
        ID = nameof (UILevelSelectPopup);
	}
}
