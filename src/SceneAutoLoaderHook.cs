/*
 * When sceneToLoad is set, keeps this object alive across scene loads and runs a coroutine that
 * loads that level and then the player setup scene. The coroutine dispatches OnLevelLoadComplete,
 * waits one real-time second, disables the AudioListener, dispatches OnLevelStarted and finally
 * destroys this object. If an AudioManager exists, sound effects stay muted from the start of
 * loading until after OnLevelStarted.
 */
using System.Collections;
using AudioMaster;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Handles the loading of the levels with extra setup scene. Also keeps
/// any MonoBehaviour & Audio Listener alive in that scene until the level is ready to play.
/// </summary>
public class SceneAutoLoaderHook : MonoBehaviour
{
    [SerializeField]
    [HideInInspector]
    private string sceneToLoad;

    private AudioListener audioListener;

    public string SceneToLoad
    {
        get { return sceneToLoad; }

        set
        {
            sceneToLoad = value;
        }
    }

    void Start()
    {
        if (!string.IsNullOrEmpty(sceneToLoad))
        {
            // Without this, the single-mode level load would destroy this object and stop the
            // coroutine partway.
            DontDestroyOnLoad(gameObject);
            StartCoroutine(LoadScene(sceneToLoad));
        }

        audioListener = GetComponent<AudioListener>();
    }

    private IEnumerator LoadScene(string sceneName)
    {
        if (AudioManager.Exists) {
            AudioManager.SoundEffectPlayer.Mute = true;
        }

        AsyncOperation levelSceneOp = SceneManager.LoadSceneAsync(sceneName);
        yield return levelSceneOp;
        yield return null;

        AsyncOperation setupSceneOp = SceneNavigator.LoadPlayerSetupScene();
        yield return setupSceneOp;
        yield return null;

        NotificationCenter.Dispatch("OnLevelLoadComplete", false);

        yield return null;

        var startTime = Time.realtimeSinceStartup;
        // Real time is used so the one-second wait still ends while timeScale is zero.
        while (Time.realtimeSinceStartup < startTime + 1f)
        {
            yield return null;
        }

        if (audioListener != null) {
            audioListener.enabled = false;
        }

        NotificationCenter.Dispatch("OnLevelStarted", false);

        yield return null;

        if (AudioManager.Exists) {
            AudioManager.SoundEffectPlayer.Mute = false;
        }

        Destroy(gameObject);
    }
}
