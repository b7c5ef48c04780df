using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pages through worlds ten levels at a time and forwards level clicks as global indices.
/// </summary>
public class UILevelSelectScreen : MenuState
{
    //---------------------- Classes ---------------------//

    [Serializable]
	public class LoadLevelEvent : UnityEngine.Events.UnityEvent<int> { }

	//--------------------- Fields ----------------------//
    
    [SerializeField]
    [Header("Level Select Screen")]
    private Text worldTitle;
    [SerializeField]
    private Text worldYear;
    [SerializeField]
    private Text worldDescription;
    [SerializeField]
    private GameObject nextButton;
    [SerializeField]
    private GameObject previousButton;
    [SerializeField]
    private LevelSelectButton[] levelButtons;

    [Header("Transitions")]
    [SerializeField]
    private UnityEngine.Events.UnityEvent onShowHomeScreen;
    [SerializeField]
    private LoadLevelEvent onLoadLevel;

    private int worldIndex;

    //---------------------- Methods ---------------------//

	public override void OnEnter ()
	{
        base.OnEnter ();

        // Reset the world index to look at the first world
        worldIndex = 0;

        // Update the text of the level buttons
        UpdateLevelSelectButtons ();
        // Focus is set for the current input device so that gamepad navigation has a selected
        // button.
        SetSelectedGameObject (TeamUtility.IO.GamepadAdapter.inputDevice);

        // Disable the previous button since it doesn't make sense for a new level select screen
        previousButton.SetActive (false);
        nextButton.SetActive (true);

        // It is possible for a player to have completed all levels mid-play session, but we should never create new profiles into this
        if (worldIndex == SceneNavigator.NumberOfPlayableWorlds - 1)
            nextButton.SetActive (false);
    }

    // Button: NextButton
    public void ShowNextWorld ()
    {
        // Copmute the world index to show
        if (worldIndex < SceneNavigator.NumberOfPlayableWorlds - 1)
        {
            // Buttons are refreshed only after the index changes. The bounds check keeps the index
            // within 0 to NumberOfPlayableWorlds - 1.
            worldIndex++;

            // Update the text of the level buttons
            UpdateLevelSelectButtons ();

            // Check if we're at the last world and disable the next button if so
            if (worldIndex == SceneNavigator.NumberOfPlayableWorlds - 1)
                nextButton.SetActive (false);

            // Since we certainly have a previous world by now, enable that button
            previousButton.SetActive (true);

            // Handle Input focus
            SetSelectedGameObject (TeamUtility.IO.GamepadAdapter.inputDevice);
        }
    }

    // Button: PreviousButton
    public void ShowPreviousWorld ()
    {
        // Compute the world index to show
        if (worldIndex > 0)
        {
            worldIndex--;

            // Update the text of the level buttons
            UpdateLevelSelectButtons ();

            // This is the first world so disable the previous button
            if (worldIndex == 0)
                previousButton.SetActive (false);

            // Enable the next button since there are now certainly worlds after this
            nextButton.SetActive (true);

            // Handle Input focus
            SetSelectedGameObject (TeamUtility.IO.GamepadAdapter.inputDevice);
        }
    }

    // Button: BackButton
    public void ShowHomeScreen ()
    {
        onShowHomeScreen.Invoke ();
    }

    //--------------------- Messages ---------------------//

    protected override void Awake ()
    {
        // Call base class's Awake
        base.Awake ();

        // Hookup events for our level buttons
        for (int i = 0; i < levelButtons.Length; i++)
        {
            // Subscribed once in Awake. Re-entering the screen does not add the handler again.
            levelButtons[i].LevelSelected += HandleLevelSelected;
        }
    }

    //--------------------- Helpers ----------------------//

    // Updates the content of all the level buttons
    private void UpdateLevelSelectButtons ()
    {
        WorldData data = WorldData.Instance;

        // Setup title / desc
        worldTitle.text = data.GetWorldTitle (worldIndex);
        worldDescription.text = data.GetWorldDescription (worldIndex);
        worldYear.text = data.GetWorldYear (worldIndex);

        // Update the icons of each button
        for (int i = 0; i < levelButtons.Length; i++)
        {
            // Initialize this button
            int levelIndex = i + worldIndex * SceneNavigator.LEVELS_PER_WORLD;
            // This assumes levelButtons holds ten entries. Example: world 2, button 3 becomes
            // global level 23.
            levelButtons[i].Initialize (levelIndex, data.GetLockedIcon(worldIndex), data.GetUnlockedIcon (worldIndex));
        }
    }

    private void HandleLevelSelected (int globalLevelIndex)
	{
        onLoadLevel.Invoke (globalLevelIndex);
	}
	
	//---------------------- Editor ----------------------//

	private void Reset ()
	{
        ID = nameof (UILevelSelectScreen);
	}
}
