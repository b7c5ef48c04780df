using System;
using UnityEngine;

/// <summary>
/// Scene data about the worlds: each world's title, description and year, the level select's
/// locked and unlocked icons, and the target completion time in seconds of each of its ten levels.
/// The first instance is the one Instance returns, and it lives across scenes.
/// </summary>
public class WorldData : MonoBehaviour
{
    [Serializable]
    private class World
    {
        public string title;
        public string description;
        public string year;
        public Sprite lockedIcon;
        public Sprite unlockedIcon;
        public int[] levelCompletionTimes;
    }

    [SerializeField]
    private World[] worlds;

    public static WorldData Instance { get; private set; }

    public string GetWorldTitle (int worldIndex)
    {
        return worlds[worldIndex].title;
    }

    public string GetWorldDescription (int worldIndex)
    {
        return worlds[worldIndex].description;
    }

    public string GetWorldYear (int worldIndex)
    {
        return worlds[worldIndex].year;
    }

    public Sprite GetLockedIcon (int worldIndex)
    {
        return worlds[worldIndex].lockedIcon;
    }

    public Sprite GetUnlockedIcon (int worldIndex)
    {
        return worlds[worldIndex].unlockedIcon;
    }

    /// <summary>
    /// Ten levels per world: global level 23 is world 2's level 3.
    /// </summary>
    public int GetLevelCompletionTime (int globalLevelIndex)
    {
        return worlds[globalLevelIndex / SceneNavigator.LEVELS_PER_WORLD].levelCompletionTimes[globalLevelIndex % SceneNavigator.LEVELS_PER_WORLD];
    }

    private void Awake ()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad (gameObject);
        }
        else
        {
            Destroy (gameObject);
        }
    }

    private void OnDestroy ()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
