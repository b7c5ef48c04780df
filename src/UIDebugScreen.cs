/*
 * Provides a debug menu state that, while entered, pauses the level, disables input, hides the
 * game controls and shows an overlay, and undoes each of these on exit. Its buttons flip the
 * static god mode flag and three saved global settings, refreshing that button's label after each
 * flip. Other buttons clear the session save data, set level progress, fill the paint meter, heal
 * the player or kill every blob found in the scene. Close only raises onClose, so the next state
 * depends on what is wired to that event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIDebugScreen : MenuState
{
    //--------------------- Fields ----------------------//

    [Header("Parameters")]
    [SerializeField]
    private LevelState levelState;
    [SerializeField]
    private InputSelector inputSelector;
    [SerializeField]
    private UIControls userInterface;
    [SerializeField]
    private Image overlay;
    [SerializeField]
    private Button godModeButton;
    [SerializeField]
    private Button inkBleedEffectButton;
    [SerializeField]
    private Button parallaxEffectButton;
    [SerializeField]
    private Button versionButton;

    [Header("Transitions")]
    [SerializeField]
    private UnityEngine.Events.UnityEvent onClose;

    //---------------------- Methods ---------------------//

    public override void OnEnter ()
    {
        // The labels are rebuilt from the current values on every entry, so changes made elsewhere
        // since the last visit show up here.
        base.OnEnter ();

        // Setup the initial button texts
        UpdateGodModeButtonText ();
        UpdateInkBleedEffectButtonText ();
        UpdateParallaxEffectButtonText ();
        UpdateVersionButtonText ();

        // Game logic 
        if (levelState != null)
            levelState.Pause ();
        // Each scene reference is null-checked, so the screen still works in a scene that lacks
        // any of these objects.
        if (inputSelector != null)
            inputSelector.OnDisableInput ();
        if (userInterface != null)
            userInterface.Hide ();
        if (overlay != null)
            overlay.gameObject.SetActive (true);
    }

    /// <summary>
    /// Reverses each step of OnEnter in the same order and with the same null checks.
    /// </summary>
    public override void OnExit ()
    {
        base.OnExit ();

        // Game logic
        if (levelState != null)
            levelState.UnPause ();
        if (inputSelector != null)
            inputSelector.OnEnableInput ();
        if (userInterface != null)
            userInterface.Show ();
        if (overlay != null)
            overlay.gameObject.SetActive (false);
    }

    // Transition: MainMenuState
    // Transition: GameState
    public void Close ()
    {
        onClose.Invoke ();
    }

    // Button: GodModeButton
    public void ToggleGodMode ()
    {
        // Invert the GodMode
        PlayerState.GodMode = !PlayerState.GodMode;

        // Update the button text
        UpdateGodModeButtonText ();
    }
    
    // Button: InkBleedEffectButton
    public void ToggleInkBleedEffect ()
    {
        // The setting is inverted by reading and then writing the save key's Value, and the label
        // is refreshed only after the write so it shows the new state.
        SaveKeyCollection.GlobalKeys.useInkBleed.Value = !SaveKeyCollection.GlobalKeys.useInkBleed.Value;

        // Update the button text
        UpdateInkBleedEffectButtonText ();
    }

    // Button: ParallaxEffectButton
    public void ToggleParallaxEffect ()
    {
        SaveKeyCollection.GlobalKeys.useParallax.Value = !SaveKeyCollection.GlobalKeys.useParallax.Value;

        // Update the button text
        UpdateParallaxEffectButtonText ();
    }

    // Button: VersionButton
    public void ToggleVersionString ()
    {
        SaveKeyCollection.GlobalKeys.showVersion.Value = !SaveKeyCollection.GlobalKeys.showVersion.Value;

        // Update the button test
        UpdateVersionButtonText ();
    }

    // Button: DeleteSaveDataButton
    public void DeleteSaveData ()
    {
        // Delete the session data
        SaveSystem.ClearSession ();
    }

    // Button: UnlockLevelsButton
    public void UnlockAllLevels ()
    {
        // A progress value of 80 matches the size of the stats array written by SaveSystem.ClearSession.
        SaveSystem.Session.Set (SaveKeyCollection.GAME_LEVEL_PROGRESS, SceneNavigator.TOTAL_LEVELS);
    }

    // Button: FillPaintMeterButton
    public void FillPaintMeter ()
    {
        // The cheat does nothing unless GameContext.Exists is true.
        if (GameContext.Exists)
        {
            PlayerState playerState = GameContext.Instance.PlayerState;
            // Adds the whole MaxPaint amount, not just the part that is missing.
            playerState.PaintMeter.Add (playerState.PaintMeter.MaxPaint);
        }
    }

    // Button: RestoreHealthButton
    public void RestoreHealth ()
    {
        if (GameContext.Exists)
        {
            PlayerState playerState = GameContext.Instance.PlayerState;
            playerState.Heal (playerState.MaxHealth);
        }
    }

    // Button: KillAllEnemiesButton
    public void KillAllEnemies ()
    {
        // Each blob is dealt damage equal to its own MaxHealth, and its own AttackableColor is
        // passed as the damage color.
        Action<BlobState> blobKill = (blob) =>
        {
            blob.DealDamage (blob.MaxHealth, blob.AttackableColor);
        };

        // Search all blob objects to kill
        BlobState[] blobs = FindObjectsOfType<BlobState> ();
        // FindObjectsOfType returns only active objects, so blobs on inactive objects are not
        // touched.
        blobs.ForEach (blobKill);
    }

    //--------------------- Helpers ----------------------//

    private void UpdateGodModeButtonText ()
    {
        // The label Text is looked up on the button's own object every time, and the update is
        // skipped when the button field is unset.
        if (godModeButton != null)
        {
            Text buttonText = godModeButton.GetComponent<Text> ();
            buttonText.text = string.Format ("God Mode: {0}", PlayerState.GodMode ? "On" : "Off");
        }
    }

    private void UpdateInkBleedEffectButtonText ()
    {
        if (inkBleedEffectButton != null)
        {
            Text buttonText = inkBleedEffectButton.GetComponent<Text> ();
            buttonText.text = string.Format ("Ink Bleed Effect: {0}", SaveKeyCollection.GlobalKeys.useInkBleed.Value ? "On" : "Off");
        }
    }

    private void UpdateParallaxEffectButtonText ()
    {
        if (parallaxEffectButton != null)
        {
            Text buttonText = parallaxEffectButton.GetComponent<Text> ();
            buttonText.text = string.Format ("Parallax Effect: {0}", SaveKeyCollection.GlobalKeys.useParallax.Value ? "On" : "Off");
        }
    }

    private void UpdateVersionButtonText ()
    {
        if (versionButton != null)
        {
            Text buttonText = versionButton.GetComponent<Text> ();
            // Unlike the other labels, this one reads Yes or No instead of On or Off.
            buttonText.text = string.Format ("Show Version: {0}", SaveKeyCollection.GlobalKeys.showVersion.Value ? "Yes" : "No");
        }
    }

    //---------------------- Editor ----------------------//

    private void Reset ()
    {
        // Gives the state its class name as its ID when the component is added or reset in the
        // editor.
        ID = nameof (UIDebugScreen);
    }
}
