/*
 * Carries a level load across scenes. Start reads and removes a scene name from the temporary save
 * state; when one is found, the object survives the scene change and runs LoadScene. LoadScene
 * mutes sound effects, loads the level and then the player setup scene, and dispatches
 * OnLevelLoadComplete. After one second of real time it dispatches OnLevelStarted, unmutes sound
 * and destroys this object.
 */
using AudioMaster;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour 
{
    private AudioListener audioListener;

    private void Start()
    {
        // start scene check
        string nextLevel = SaveSystem.TempState.Get<string>("LevelToLoad", null);

        if (!string.IsNullOrEmpty(nextLevel))
        {
            SaveSystem.TempState.Delete("LevelToLoad");
            // Single mode unloads this scene, so the object must survive for the coroutine to
            // finish.
            DontDestroyOnLoad(gameObject);

            StartCoroutine(LoadScene(nextLevel));
        }

        audioListener = GetComponent<AudioListener>();
    }

    private System.Collections.IEnumerator LoadScene(string sceneName)
    {
        if (AudioManager.Exists)
        {
            AudioManager.SoundEffectPlayer.Mute = true;
        }

        AsyncOperation levelSceneOp = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);

        yield return levelSceneOp;
        yield return null;

        AsyncOperation setupSceneOp = SceneNavigator.LoadPlayerSetupScene();

        yield return setupSceneOp;
        yield return null;

        NotificationCenter.Dispatch("OnLevelLoadComplete", false);

        yield return null;

        // Real time is used so the one-second wait ignores Time.timeScale.
        float startTime = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < startTime + 1f)
        {
            yield return null;
        }
        
        if (audioListener != null)
        {
            audioListener.enabled = false;
        }

        NotificationCenter.Dispatch("OnLevelStarted", false);

        yield return null;

        if (AudioManager.Exists)
        {
            AudioManager.SoundEffectPlayer.Mute = false;
        }

        // For cross-scene objects
        Destroy(gameObject);
    }
}
