/*
 * After a level loads, picks a music track by world index. Level index 9 gets that world's boss
 * theme if one exists; otherwise the world theme plays, and a warning is logged when neither
 * applies.
 */
using UnityEngine;

public class MusicSelector : PRINEFEN_MonoBehaviour
{
    [SerializeField]
    private string[] worldThemes;
    [SerializeField]
    private string[] bossThemes;

    protected override void OnLevelLoadComplete()
    {
        if (!AudioMaster.AudioManager.Exists)
            return;

        int currWorldIndex = SceneNavigator.LoadedWorldIndex;
        int currLevelIndex = SceneNavigator.LoadedLevelIndex;

        if (currWorldIndex >= 0 && currLevelIndex >= 0)
        {
            // A world with no boss entry falls through to its world theme. For example, world
            // index 2 with two boss themes plays worldThemes[2].
            if (currLevelIndex == 9 && currWorldIndex < bossThemes.Length)
            {
                //Boss music theme
                AudioMaster.AudioManager.PlayMusic(bossThemes[currWorldIndex]);
                // Logged world numbers are one-based.
                Debug.LogFormat("Playing boss theme for world {0}!", currWorldIndex + 1);
            }
            else if (currWorldIndex < worldThemes.Length)
            {
                AudioMaster.AudioManager.PlayMusic(worldThemes[currWorldIndex]);
                Debug.LogFormat("Playing world {0} music theme!", currWorldIndex + 1);
            }
            else
            {
                Debug.LogWarning("Could not find a sound clip for this level!");
            }
        }
        else
        {
            Debug.LogWarning("Could not find a sound clip for this level!");
        }
    }
}
