/*
 * Wires its Button to route Play: with saved level progress above zero it swaps the main screen
 * for the level select screen, otherwise it loads level index 0.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PlayGameOnClick : MonoBehaviour {

    [SerializeField] GameObject mainScreen = null;
    [SerializeField] GameObject levelSelectScreen = null;

    private void Start() {
        Button button = GetComponent<Button>();
        button.onClick.AddListener(HandleButtonOnClick);
    }

    private void HandleButtonOnClick() {
        // A save with no progress key reads as 0, so a fresh game goes straight into the first
        // level.
        int levelProgress = SaveSystem.Session.Get<int>(SaveKeyCollection.GAME_LEVEL_PROGRESS, 0);

        if (levelProgress > 0) {
            mainScreen.SetActive(false);
            levelSelectScreen.SetActive(true);
        }
        else {
            SceneNavigator.LoadLevel(0);
        }
    }
}
