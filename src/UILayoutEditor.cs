using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets the player drag the three on-screen control arrows and set the UI scale, both stored in the
/// global save profile.
/// </summary>
public class UILayoutEditor : MenuState
{
    //--------------------- Fields ----------------------//

    [Header("Parameters")]
    [SerializeField]
    private UIControls userInterface;
    [SerializeField]
    private UIDragImage leftArrow;
    [SerializeField]
    private UIDragImage rightArrow;
    [SerializeField]
    private UIDragImage jumpArrow;
    [SerializeField]
    private Slider uiScale;

    [Header("Transitions")]
    [SerializeField]
    private UnityEngine.Events.UnityEvent onGoBack;

    //---------------------- Methods ---------------------//

    // Loads the last saved configuration
    public void ResetLayout ()
    {
        // Each arrow is handled independently. Arrows with no saved position fall back to their
        // default position.
        if (SaveSystem.GlobalState.Has (SaveKeyCollection.UI_LEFT_ARROW_POSITION))
            leftArrow.SetAnchoredPosition (SaveSystem.GlobalState.Get<Vector2> (SaveKeyCollection.UI_LEFT_ARROW_POSITION, Vector2.zero));
        else
            leftArrow.ResetPosition ();

        if (SaveSystem.GlobalState.Has (SaveKeyCollection.UI_RIGHT_ARROW_POSITION))
            rightArrow.SetAnchoredPosition (SaveSystem.GlobalState.Get<Vector2> (SaveKeyCollection.UI_RIGHT_ARROW_POSITION, Vector2.zero));
        else
            rightArrow.ResetPosition ();

        if (SaveSystem.GlobalState.Has (SaveKeyCollection.UI_JUMP_ARROW_POSITION))
            jumpArrow.SetAnchoredPosition (SaveSystem.GlobalState.Get<Vector2> (SaveKeyCollection.UI_JUMP_ARROW_POSITION, Vector2.zero));
        else
            jumpArrow.ResetPosition ();
    }

    // Puts the arrow back to its exact default position
    public void DefaultLayout ()
    {
        leftArrow.ResetPosition ();
        rightArrow.ResetPosition ();
        jumpArrow.ResetPosition ();
    }

    // Sets the snap size for objects being draged and dropped on the UI
    public void SetSnapSize (float snapSize)
    {
        // Set snap size
        leftArrow.SetSnapSize (snapSize);
        rightArrow.SetSnapSize (snapSize);
        jumpArrow.SetSnapSize (snapSize);
    }

    // Stores the selected position of the arrow
    public void SaveLayout ()
    {
        // Save the new values in the global profile
        SaveSystem.GlobalState.Set (SaveKeyCollection.UI_LEFT_ARROW_POSITION, leftArrow.AnchoredPosition);
        // The positions are written before InitializeLayout so that the game UI can pick up the
        // new values.
        SaveSystem.GlobalState.Set (SaveKeyCollection.UI_RIGHT_ARROW_POSITION, rightArrow.AnchoredPosition);
        SaveSystem.GlobalState.Set (SaveKeyCollection.UI_JUMP_ARROW_POSITION, jumpArrow.AnchoredPosition);

        // Initialize the game UI to the current layout
        userInterface.InitializeLayout ();
    }

    // Transition: OptionsState
    public void GoBack ()
    {
        onGoBack.Invoke ();
    }

    /// <summary>
    /// Each time the editor opens, unsaved drags are discarded and the arrows are reloaded from the
    /// save.
    /// </summary>
    public override void OnEnter ()
    {
        base.OnEnter ();

        // Reset the save position to the current layout
        ResetLayout ();
    }

    //--------------------- Messages ---------------------//

	private void Start ()
	{
        // Setup the ui scale value from the global save profile
        uiScale.value = SaveSystem.GlobalState.Get<float> (SaveKeyCollection.UI_SCALE, 1.0f);

        // Add a listener to our ui scale slider
        uiScale.onValueChanged.AddListener (
            (float value) => SaveKeyCollection.GlobalKeys.uiScale.Value = value);
    }
	
	//---------------------- Editor ----------------------//

	private void Reset ()
	{
        // The scale listener is added after the initial value is set. Changes are then saved
        // immediately, unlike arrow positions, which wait for SaveLayout.
        ID = nameof (UILayoutEditor);
	}
}
