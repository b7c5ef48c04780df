/*
 * Loads the main menu after the inspector delay, either on Start or whenever LoadMainMenu is
 * called.
 */
using System.Collections;
using UnityEngine;

public class LoadMainMenuAction : MonoBehaviour
{
    [SerializeField]
    private float delay;
    [SerializeField]
    private bool loadOnStart;

    private void Start()
    {
        if (loadOnStart)
        {
            LoadMainMenu();
        }
    }

    public void LoadMainMenu()
    {
        StartCoroutine(LoadMainMenuWithDelay(delay));
    }

    public IEnumerator LoadMainMenuWithDelay(float delay)
    {
        // WaitForSeconds uses scaled time, so a time scale of zero holds the load back.
        yield return new WaitForSeconds(delay);
        SceneNavigator.LoadMainMenu();
    }
}
