using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A single row in the encyclopedia list. Its button is only clickable once the painter's
/// collectible set is fully unlocked.
/// </summary>
public class UIEncyclopediaEntry : MonoBehaviour
{
    //-------------------- Events ------------------------//

    public event UnityEngine.Events.UnityAction<EncyclopediaEntry> OpenEntry;

    //--------------------- Fields ----------------------//

    [SerializeField]
    private Text painterName;
    [SerializeField]
    private Text perkInfo;
    [SerializeField]
    private Text progressInfo;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Color unlockedColor;
    [SerializeField]
    private Color lockedColor;

    private EncyclopediaEntry entry;
    private Button openEntryButton;

    //--------------------- Messages ---------------------//

    private void Awake ()
    {
        // Initialize our text to loading and disable the entry button
        painterName.text = "Unknown Painter";
        perkInfo.text = string.Empty;
        progressInfo.text = string.Empty;
        // The button is taken from the painterName object and is optional. Every later use of it
        // checks for null.
        openEntryButton = painterName.GetComponent<Button> ();
        if (openEntryButton != null)
        {
            openEntryButton.interactable = false;
            // The listener is registered once here. SetEntry only toggles whether the button is
            // interactable.
            openEntryButton.onClick.AddListener (RaiseOpenEntryEvent);
        }
    }

    //---------------------- Methods ---------------------//

    public void SetEntry (EncyclopediaEntry entry)
    {
        // Initialize our text to loading and disable the entry button
        painterName.text = "Unknown Painter";
        // These resets repeat Awake so that a reused row never shows stale data when entry or set
        // is null.
        perkInfo.text = string.Empty;
        progressInfo.text = string.Empty;
        if (openEntryButton != null)
            openEntryButton.interactable = false;

        // Load the correct info for the entry
        if (entry != null)
        {
            // Load the set info for the painter
            CollectibleSet set = entry.CollectibleSet;

            // Store the entry
            this.entry = entry;

            // Parse the sets text and collection info
            painterName.text = entry.Name;
            // The icon is updated only for a non-null entry, so a null entry keeps the previous
            // sprite.
            icon.overrideSprite = entry.Icon;

            // Don't apply this info unless we have a valid set
            if (set != null)
            {
                // Set the perk info
                perkInfo.text = set.Perk != null ? set.Perk.ToString () : string.Empty;

                // Set the progress info and color
                progressInfo.text = string.Format ("{0}/{1} Paintings Collected", set.NumberOfUnlockedCollectibles, set.CollectibleCount);
                progressInfo.color = set.IsFullyUnlocked ? unlockedColor : lockedColor;

                // Enable the entry button if the entry is unlocked
                if (openEntryButton != null)
                    openEntryButton.interactable = set.IsFullyUnlocked;
            }
        }
    }

    /// <summary>
    /// Does nothing if there are no subscribers or if SetEntry was never given a non-null entry.
    /// </summary>
    private void RaiseOpenEntryEvent ()
    {
        // Fire the open entry event
        if (OpenEntry != null && entry != null)
            OpenEntry (entry);
    }
	
	//---------------------- Editor ----------------------//

	private void Reset ()
	{
        // Reset our colors so it's obvious that we should be using the unlock/lock colors
        unlockedColor = Color.green;
        // Bright defaults make it obvious when the colors have not been set in the inspector.
        lockedColor = Color.red;
    }
}
