/*
 * Options menu state that edits sound and music volume, resolution, window mode and vsync. Start
 * fills the three option lists and binds both sliders to their saved global keys, so each volume
 * is written as its slider moves. OnEnter selects the entries that match the current screen and
 * shows an overlay, which OnExit hides. ApplyChanges saves and applies the screen settings only
 * outside the editor. GoBack saves the global state before raising onGoBack.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOptionsScreen : MenuState
{
    //--------------------- Fields ----------------------//
    
    private const int FULLSCREEN    = 0;
    /// <summary>
    /// These values are positions in the lists built by InitializeFullscreen and InitializeVSync:
    /// Fullscreen is item 0 and Windowed item 1, while Off is item 0 and On item 1.
    /// </summary>
    private const int WINDOWED      = 1;
    private const int VSYNC_ON      = 1;
    private const int VSYNC_OFF     = 0;

    [SerializeField]
    [Header("Options Screen")]
    private UIList resolution;
    [SerializeField]
    private UIList fullscreen;
    [SerializeField]
    private UIList vSync;
    [SerializeField]
    private Slider soundSlider;
    [SerializeField]
    private Slider musicSlider;
    [SerializeField]
    private Image overlay;

    [Header("Transitions")]
    [SerializeField]
    private UnityEngine.Events.UnityEvent onGoBack;

    /// <summary>
    /// Filled from Screen.resolutions in Start; the resolution list's selected index picks from
    /// this array.
    /// </summary>
    private Resolution[] supportedResolutions;

    //---------------------- Methods ---------------------//

    // Button: BackButton
    public void GoBack ()
    {
        // Store the configuration into the global save profile
        SaveSystem.SaveGlobalState ();

        // Transition out of OptionsState
        onGoBack.Invoke ();
    }
    
    // Button: ApplyChangesButton
    public void ApplyChanges ()
    {
        // Screen settings are not supported in editor
		if (!Application.isEditor)
		{
            // Change our resolution and fullscreen settings if need be
            Resolution res      = supportedResolutions[resolution.Value];
            bool isFullscreen   = fullscreen.Value == FULLSCREEN;
            // Resolution and mode are saved and applied only when one of them differs from the
            // current screen, so applying unchanged settings does nothing.
            if (res.width != Screen.width || res.height != Screen.height || isFullscreen != Screen.fullScreen)
            {
                SaveSystem.GlobalState.Set (SaveKeyCollection.OPTIONS_WINDOW_WIDTH, res.width);
                SaveSystem.GlobalState.Set (SaveKeyCollection.OPTIONS_WINDOW_HEIGHT, res.height);
                SaveSystem.GlobalState.Set (SaveKeyCollection.OPTIONS_FULLSCREEN, isFullscreen);
                Screen.SetResolution (res.width, res.height, isFullscreen);
            }

            // Set vsync
            if (vSync.Value != QualitySettings.vSyncCount)
            {
                // The saved vsync setting is a bool that is true only for On, while vSyncCount is
                // set to the list index, so it becomes 0 or 1.
                SaveSystem.GlobalState.Set (SaveKeyCollection.OPTIONS_VSYNC, vSync.Value == VSYNC_ON);
                QualitySettings.vSyncCount = vSync.Value;
            }
        }
    }

    public override void OnEnter ()
    {
        base.OnEnter ();

        // Show the overlay
        if (overlay != null)
            overlay.gameObject.SetActive (true);

        // Editor settings are different
        if (Application.isEditor)
        {
            // In the editor the lists get fixed values and the current-screen lookup is skipped,
            // which matches ApplyChanges doing nothing there.
            fullscreen.Value = WINDOWED;
            vSync.Value = VSYNC_OFF;
            resolution.Value = 0;
            return;
        }

        // Initialize our fullscreen/vsync toggles
        fullscreen.Value = Screen.fullScreen ? FULLSCREEN : WINDOWED;
        // Clamping maps any vSyncCount above 1 to the On entry. For example, a count of 2 shows
        // On, and ApplyChanges then sees 1 differ from 2 and sets the count to 1.
        vSync.Value = Mathf.Clamp (QualitySettings.vSyncCount, VSYNC_OFF, VSYNC_ON);

        // Select the appropriate resolution in our list
        resolution.Value = FindCurrentResolutionIndex ();
    }

    public override void OnExit()
    {
        base.OnExit();

        // Hide the overlay
        if (overlay != null)
            overlay.gameObject.SetActive (false);
    }

    //--------------------- Messages ---------------------//

    private void Start ()
    {
        // Initialize sliders
        InitializeSlider (soundSlider, SaveKeyCollection.GlobalKeys.sfxVolume);
        InitializeSlider (musicSlider, SaveKeyCollection.GlobalKeys.musicVolume);

        // Setup resolution/window mode/vsync
        InitializeResolutions ();
        InitializeFullscreen ();
        InitializeVSync ();
    }

    //--------------------- Helpers ----------------------//

    private void InitializeSlider (Slider slider, SaveKey<float> saveKey)
    {
        // Initialize the slider from a given save key
        slider.value = saveKey.Value;
        
        // Write to the save key whenever our slider value changes
        slider.onValueChanged.AddListener (
            (float value) => saveKey.Value = value);
    }

    private void InitializeResolutions ()
    {
        supportedResolutions = Screen.resolutions;
        resolution.Clear ();
        foreach (Resolution resolution in supportedResolutions)
            this.resolution.Add (string.Format ("{0}x{1} @ {2}Hz", resolution.width, resolution.height, resolution.refreshRate));
    }

    private void InitializeFullscreen ()
    {
        fullscreen.Clear ();
        fullscreen.Add ("Fullscreen");
        fullscreen.Add ("Windowed");
    }

    private void InitializeVSync ()
    {
        vSync.Clear ();
        vSync.Add ("Off");
        vSync.Add ("On");
    }

    private int FindCurrentResolutionIndex ()
    {
        for (int i = 0; i < supportedResolutions.Length; i++)
        {
            // Only width and height are compared, so the first entry with the matching size is
            // chosen whatever its refresh rate. If none matches, entry 0 is selected.
            if (supportedResolutions[i].width == Screen.width && supportedResolutions[i].height == Screen.height)
                return i;
        }

        return 0;
    }
    
    //---------------------- Editor ----------------------//

    private void Reset ()
    {
        ID = nameof (UIOptionsScreen);
    }
}
