/*
 * Victory menu state that, after a delay, pauses the level and shows the completion time, best
 * time and earned stars for the loaded level. OnEnter starts the Open coroutine. OnExit unpauses,
 * re-enables input and shows the touch controls, and the buttons go to the next level, retry or
 * quit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIVictoryScreen : MenuState {

    [SerializeField, Header("Parameters")] LevelState levelState = null;
    [SerializeField] InputSelector inputSelector = null;
    [SerializeField] UIControls userInterface = null;

    [SerializeField] Sprite victoryStar = null;
    [SerializeField] Text elapsedTime = null;
    [SerializeField] Image goldStar = null;
    [SerializeField] Image[] silverStars;

    [SerializeField] Color goldStarColor;
    [SerializeField] Color silverStarColor;
    [SerializeField] float popupDelay;

    [SerializeField, Header("Events")] UnityEvent onOpen = null;

    [SerializeField, Header("Transitions")] UnityEvent onResume = null;
    [SerializeField] UnityEvent onQuitLevel = null;

    public void LoadNextLevel() {
        levelState.UnPause();
        levelState.GoToNextLevel();
    }

    public void RetryLevel() {
        levelState.UnPause();
        levelState.RestartLevel();
    }

    public void QuitLevel() {
        onQuitLevel.Invoke();
    }

    public override void OnEnter() {
        onOpen.Invoke();
        StartCoroutine(Open());
    }

    public override void OnExit() {
        base.OnExit();
        levelState.UnPause();
        inputSelector.OnEnableInput();
        userInterface.Show();
    }

    IEnumerator Open() {
        // Input is disabled at once, while the level keeps running until popupDelay seconds pass.
        inputSelector.OnDisableInput();

        yield return new WaitForSeconds(popupDelay);

        levelState.Pause();
        userInterface.Hide();

        LevelStats[] levelStats = SaveSystem.Session.Get<LevelStats[]>(SaveKeyCollection.GAME_LEVEL_STATS, null);
        int currentLevelIndex = SceneNavigator.GlobalLoadedLevelIndex;

        // A negative loaded level index has no stats entry, so fixed placeholder text is shown.
        if (currentLevelIndex >= 0) {
            SetUnlockedStars(levelStats[currentLevelIndex].UnlockedStars);
            float completionTime = levelState.CompletionTime;
            float fastestTime = levelStats[currentLevelIndex].FastestTime;

            // An infinite fastest time means no best time is recorded, so only the current time is
            // shown.
            if (fastestTime < Mathf.Infinity) {
                elapsedTime.text = string.Format("{0}\nSeconds\n\nFastest: {1}", completionTime.ToString("0.0"), fastestTime.ToString("0.0"));
            }
            else {
                elapsedTime.text = string.Format("{0}\nSeconds", completionTime.ToString("0.0"));
            }
        }
        else {
            elapsedTime.text = "0.0\nSeconds\n\nFastest: -";
        }

        OnShow();
    }

    void SetUnlockedStars(int unlockedStars) {
        // Bits 0 to 2 of unlockedStars mark the silver stars: 5 (binary 101) colors stars 0 and 2
        // and leaves star 1 white. At most three images are set.
        for (int i = 0; i < Mathf.Min(silverStars.Length, 3); i++) {
            silverStars[i].color = (unlockedStars & (1 << i)) == (1 << i) ? silverStarColor : Color.white;
        }

        // The gold star is checked against its own LevelStats.GOLD_STAR bit mask.
        goldStar.color = ((unlockedStars & LevelStats.GOLD_STAR) == LevelStats.GOLD_STAR) ? goldStarColor : Color.white;
    }

    void Reset() {
        ID = "UIVictoryScreen";
    }
}
