/*
 * Shows a single encyclopedia entry as a menu state: Awake sets placeholder text, and SetEntry
 * later replaces the title with the entry's name and the body with its content asset's text, or
 * with empty text when there is no content asset.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEncyclopediaEntryScreen : MenuState
{
    //--------------------- Fields ----------------------//

    [Header("Parameters")]
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text content;

    [Header("Transitions")]
    [SerializeField]
    private UnityEngine.Events.UnityEvent onGoBack;

    //---------------------- Methods ---------------------//

    // Transition: UIEncyclopediaScreen
    public void GoBack ()
    {
        onGoBack.Invoke ();
    }

    protected override void Awake ()
    {
        // The base Awake runs before the placeholders are set.
        base.Awake();

        // Initialize the entry to loading
	title.text = "Unknown Painter";
        content.text = string.Empty;
    }
    
    public void SetEntry (EncyclopediaEntry entry)
    {
        // Load the correct info for the entry
        title.text = entry.Name;
        content.text = entry.Content != null ? entry.Content.text : string.Empty;
    }

    //---------------------- Editor ----------------------//

    private void Reset ()
    {
        ID = nameof (UIEncyclopediaEntryScreen);
    }
}
