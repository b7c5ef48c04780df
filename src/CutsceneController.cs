/*
 * Plays a dialogue cutscene one entry at a time, either as its own scene or inside a level. Play
 * starts a coroutine that sets up the background and then, for each entry, shows its bust and
 * action images, fades in its audio, types its text and waits for the player to advance.
 * CutsceneUI events drive skipping and advancing through the isAutoTyping, skipAutoTyping and
 * goToNextEntry flags. HandleCutsceneStart and HandleCutsceneEnd bracket playback: in a level they
 * hide the UI, block input, optionally pause the level and hide the player, and swap audio
 * listeners, then undo it; a standalone cutscene loads the next level when done.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CutsceneController : TPA_MonoBehaviour
{
    [SerializeField]
    [Header("Dialogue Data")]
    private CutsceneData cutsceneData;

    [SerializeField]
    [Header("UI")]
    private CutsceneUI cutsceneUI;

    [Header("Audio")]
    [SerializeField]
    private AudioListener audioListener;
    [SerializeField]
    private AudioSource audioSource;

    /// <summary>
    /// Only standalone cutscenes (this false) play themselves from Start; in-level ones wait for an
    /// outside call to Play.
    /// </summary>
    [SerializeField]
    [Header("Parameters")]
    private bool inLevelCutscene;
    /// <summary>
    /// Checked only when inLevelCutscene is also set.
    /// </summary>
    [SerializeField]
    private bool skipIfLevelIsCompleted;

    [Header("Events")]
    [SerializeField]
    private UnityEvent onCutsceneStart;
    [SerializeField]
    private UnityEvent onCutsceneEnd;

    /// <summary>
    /// Shared between the PlayInternal coroutine and the UI callbacks, which set them between
    /// frames.
    /// </summary>
    private bool isAutoTyping;
    private bool skipAutoTyping;
    private bool goToNextEntry;

    [SerializeField]
    private float audioFadeInTime = 0.2f;
    [SerializeField]
    private float audioFadeOutTime = 0.2f;

    [Header("Typing")]
    [SerializeField]
    private bool allowAutoTyping = true;
    /// <summary>
    /// Each character waits 1 / this many seconds; at 25 that is 0.04 s per character.
    /// </summary>
    [SerializeField]
    private int charactersPerSecond = 25;

    [SerializeField]
    private bool pauseLevel = true;
    [SerializeField]
    private bool hidePlayer = true;

    /// <summary>
    /// Unscaled time keeps typing, waits and fades running when the time scale is zero.
    /// </summary>
    private float DeltaTime
    {
        get
        {
            return Time.unscaledDeltaTime;
        }
    }

    private float GameTime
    {
        get
        {
            return Time.unscaledTime;
        }
    }

    /// <summary>
    /// With the skip flag set, it plays only while saved progress has not passed the loaded level
    /// index. Progress 3 at level index 2 means the level is done, so nothing plays and neither
    /// start nor end events fire.
    /// </summary>
    public void Play()
    {
        if (inLevelCutscene && skipIfLevelIsCompleted)
        {
            int levelProgress = SaveSystem.Session.Get<int>(SaveKeyCollection.GAME_LEVEL_PROGRESS, 0);

            if (levelProgress <= SceneNavigator.GlobalLoadedLevelIndex)
            {
                StartCoroutine(PlayInternal());
            }
        }
        else
        {
            StartCoroutine(PlayInternal());
        }
    }

    /// <summary>
    /// Stops every coroutine on this component, including typing and fades, then runs the end
    /// handling directly without fading the audio.
    /// </summary>
    public void Skip()
    {
        StopAllCoroutines();

        HandleCutsceneEnd();
    }

    public void SkipAutoTyping()
    {
        if (isAutoTyping)
        {
            skipAutoTyping = true;
        }
    }

    public void ShowNextDialogueEntry()
    {
        // Ignored while a line is still typing, so an advance press mid-line does not skip ahead.
        if (!isAutoTyping)
        {
            goToNextEntry = true;
        }
    }

    private void Start()
    {
        // The cutscene listener stays off until HandleCutsceneStart enables it.
        audioListener.enabled = false;

        if (!inLevelCutscene)
        {
            // A standalone cutscene with no assigned data takes a path left in temp state; if none
            // loads, the scene moves straight on to the next level.
            if (cutsceneData == null)
            {
                LoadDialogueDataFromResources();

                if (cutsceneData == null)
                {
                    SceneNavigator.LoadLevelAfterCutScene();
                }
            }

            if (cutsceneData != null)
            {
                Play();
            }
        }
    }

    private IEnumerator PlayInternal()
    {
        HandleCutsceneStart();

        // With no background sprite, the image is disabled instead of showing an empty sprite.
        cutsceneUI.Background.enabled = cutsceneData.background != null;
        cutsceneUI.Background.sprite = cutsceneData.background;
        cutsceneUI.Background.transform.localScale = cutsceneData.backgroundScale;

        cutsceneUI.ActionImageLeft.gameObject.SetActive(false);
        cutsceneUI.ActionImageCenter.gameObject.SetActive(false);
        cutsceneUI.ActionImageRight.gameObject.SetActive(false);

        for (int entryIndex = 0; entryIndex < cutsceneData.entries.Length; ++entryIndex)
        {
            DialogueEntry entry = cutsceneData.entries[entryIndex];

            cutsceneUI.BustImage.sprite = entry.bust;

            foreach (DialogueAction action in entry.actions)
            {
                ShowAction(action);
            }

            // Reset for each entry so input given during the previous entry does not carry over.
            isAutoTyping = true;
            skipAutoTyping = false;
            goToNextEntry = false;

            // The fade-in runs alongside typing and is not awaited; it does nothing if the source
            // is still playing or the entry has no clip.
            StartCoroutine(FadeInAudio(entry.audio, entry.audioVolume));

            // Without auto typing, the full text appears at once and isAutoTyping goes false on
            // the same frame.
            if (allowAutoTyping)
            {
                yield return StartCoroutine(TypeDialogueLine(entry.text));
            }
            else
            {
                cutsceneUI.TextLine.text = entry.text;
            }

            isAutoTyping = false;

            // Every entry but the last waits for an advance, fades out its audio and clears the
            // action images; the last entry's wait comes after the loop, so the end handling
            // follows it.
            if (entryIndex < cutsceneData.entries.Length - 1)
            {
                while (!goToNextEntry)
                {
                    yield return null;
                }

                if (audioSource.isPlaying)
                {
                    yield return StartCoroutine(FadeOutAudio());
                }

                cutsceneUI.ActionImageLeft.gameObject.SetActive(false);
                cutsceneUI.ActionImageRight.gameObject.SetActive(false);
                cutsceneUI.ActionImageCenter.gameObject.SetActive(false);
            }
        }

        // Also covers an empty entries array, which still waits for one advance before ending.
        while (!goToNextEntry)
        {
            yield return null;
        }

        if (audioSource.isPlaying)
        {
            yield return StartCoroutine(FadeOutAudio());
        }

        HandleCutsceneEnd();
    }

    private void ShowAction(DialogueAction action)
    {
        Image actionImage = null;

        // Any anchor other than Left or Right, Center included, uses the center image.
        switch (action.anchor)
        {
            case DialogueAction.Anchor.Left:
                actionImage = cutsceneUI.ActionImageLeft;
                break;
            case DialogueAction.Anchor.Right:
                actionImage = cutsceneUI.ActionImageRight;
                break;
            default:
                actionImage = cutsceneUI.ActionImageCenter;
                break;
        }

        // Two actions with the same anchor in one entry share an image, so the later one
        // overwrites the earlier.
        actionImage.gameObject.SetActive(true);
        actionImage.sprite = action.sprite;
        actionImage.rectTransform.anchoredPosition = action.offset;
        actionImage.rectTransform.localScale = action.scale;
    }

    /// <summary>
    /// Appends one character after each wait. A skip request is seen only after the next wait and
    /// character, then the whole line is filled in. An empty line leaves the text empty.
    /// </summary>
    private IEnumerator TypeDialogueLine(string dialogueLine)
    {
        cutsceneUI.TextLine.text = string.Empty;

        for (int charIndex = 0; charIndex < dialogueLine.Length; ++charIndex)
        {
            yield return StartCoroutine(Wait(1.0f / charactersPerSecond));

            cutsceneUI.TextLine.text += dialogueLine[charIndex];

            if (skipAutoTyping)
            {
                cutsceneUI.TextLine.text = dialogueLine;
                break;
            }
        }
    }

    /// <summary>
    /// Polls the unscaled clock once per frame until the duration has passed.
    /// </summary>
    private IEnumerator Wait(float seconds)
    {
        float startTime = GameTime;

        while (GameTime < (startTime + seconds))
        {
            yield return null;
        }
    }

    /// <summary>
    /// Fade speed is volume per second. For example, a volume of 0.8 over 0.2 s gives 4 per second.
    /// The fade stops early once the player moves on to the next entry, leaving the volume partway.
    /// </summary>
    private IEnumerator FadeInAudio(AudioClip clip, float volume)
    {
        if (audioSource.isPlaying || clip == null)
        {
            yield break;
        }

        float fadeSpeed = volume / audioFadeInTime;

        audioSource.clip = clip;
        audioSource.volume = 0.0f;

        audioSource.Play();

        while (audioSource.volume < volume)
        {
            audioSource.volume += fadeSpeed * DeltaTime;

            if (goToNextEntry)
            {
                yield break;
            }

            yield return null;
        }

        // Snaps to the target volume because the last step can overshoot it.
        audioSource.volume = volume;
    }

    private IEnumerator FadeOutAudio()
    {
        if (!audioSource.isPlaying)
        {
            yield break;
        }

        // The speed comes from the current volume so the fade takes about audioFadeOutTime; a
        // volume of 0.5 over 0.2 s drops by 2.5 per second.
        float fadeSpeed = audioSource.volume / audioFadeOutTime;

        while (audioSource.volume > 0.0f)
        {
            audioSource.volume -= fadeSpeed * DeltaTime;
            yield return null;
        }

        // The volume is left at or below zero; FadeInAudio sets it again before the next clip
        // plays.
        audioSource.Stop();
    }

    private void LoadDialogueDataFromResources()
    {
        // Temp state holds a Resources path. It is cleared after reading so a later cutscene scene
        // does not load the same data again.
        string cutsceneDataPath = SaveSystem.TempState.Get<string>("CutsceneData", null);

        if (!string.IsNullOrEmpty(cutsceneDataPath))
        {
            SaveSystem.TempState.Set("CutsceneData", string.Empty);
            // Resources.Load returns null when no asset matches, and Start then moves on to the
            // next level.
            cutsceneData = Resources.Load<CutsceneData>(cutsceneDataPath);
        }
    }

    /// <summary>
    /// For hidden players, the player's listener is disabled and the cutscene's enabled before the
    /// player object is deactivated, so the cutscene listener takes over.
    /// </summary>
    private void HandleCutsceneStart()
    {
        if (inLevelCutscene)
        {
            Context.UserInterface.Hide();
            Context.InputSelector.OnDisableInput();

            if (pauseLevel)
            {
                Context.LevelState.Pause();
            }

            if (hidePlayer)
            {
                AudioListener playerAudioListener = Context.PlayerState.GetComponent<AudioListener>();
                playerAudioListener.enabled = false;

                audioListener.enabled = true;

                Context.PlayerState.gameObject.SetActive(false);
            }
        }
        else
        {
            audioListener.enabled = true;
        }

        // Paired with the unsubscriptions in HandleCutsceneEnd.
        cutsceneUI.OnSkipCutscene += Skip;
        cutsceneUI.OnSkipLine += SkipAutoTyping;
        cutsceneUI.OnNextLine += ShowNextDialogueEntry;

        cutsceneUI.Show();

        onCutsceneStart.Invoke();
    }

    /// <summary>
    /// Reached both at the natural end of PlayInternal and from Skip; it undoes HandleCutsceneStart
    /// and then, for a standalone cutscene, loads the next level after the end event.
    /// </summary>
    private void HandleCutsceneEnd()
    {
        if (inLevelCutscene)
        {
            Context.UserInterface.Show();
            Context.InputSelector.OnEnableInput();

            if (pauseLevel)
            {
                Context.LevelState.UnPause();
            }

            if (hidePlayer)
            {
                AudioListener playerAudioListener = Context.PlayerState.GetComponent<AudioListener>();
                // Mirrors the start swap, giving the listener back to the player before the player
                // object is reactivated.
                audioListener.enabled = false;

                playerAudioListener.enabled = true;

                Context.PlayerState.gameObject.SetActive(true);
            }
        }

        cutsceneUI.OnSkipCutscene -= Skip;
        cutsceneUI.OnSkipLine -= SkipAutoTyping;
        cutsceneUI.OnNextLine -= ShowNextDialogueEntry;

        cutsceneUI.Hide();

        onCutsceneEnd.Invoke();

        if (!inLevelCutscene)
        {
            SceneNavigator.LoadLevelAfterCutScene();
        }
    }
}
