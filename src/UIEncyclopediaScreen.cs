/*
 * Builds the encyclopedia list as a menu state: Awake clones a template row for each entry,
 * parents the clone under the list root and fills it. Each row's OpenEntry event is forwarded
 * through onOpenEntry, so inspector listeners receive the chosen entry. The back button raises
 * onGoBack.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEncyclopediaScreen : MenuState
{
    //---------------------- Classes ---------------------//

    [System.Serializable]
    public class OpenEntryEvent : UnityEngine.Events.UnityEvent<EncyclopediaEntry> { }

    //--------------------- Fields ----------------------//

    [SerializeField]
    [Header("Parameters")]
    private Encyclopedia encyclopedia;
    [SerializeField]
    private GameObject entryTemplate;
    [SerializeField]
    private RectTransform entryRoot;
    
    [SerializeField]
    [Header("Transitions")]
    private OpenEntryEvent onOpenEntry;
    [SerializeField]
    private UnityEngine.Events.UnityEvent onGoBack;

    //---------------------- Methods ---------------------//

    // Button: BackButton
    public void GoBack ()
    {
        onGoBack.Invoke ();
    }

    //--------------------- Messages ---------------------//

    protected override void Awake ()
    {
        // Call base class's Awake
        base.Awake ();

        // Enable the entry template
        entryTemplate.SetActive (true);

        // Foreach entry in our encyclopedia
        foreach (EncyclopediaEntry entry in encyclopedia.Entries)
        {
            // Create a copy
            CreateEntery (entry);
        }

        // Remove the entry template from the game
        entryTemplate.SetActive (false);
    }

    //--------------------- Helpers ----------------------//

    // Creates a new encyclopedia entry
    private void CreateEntery (EncyclopediaEntry entry)
    {
        // The template is active at this point, so each clone starts active even though the
        // template itself is deactivated after the loop.
        GameObject entryGO = Instantiate (entryTemplate);
        UIEncyclopediaEntry entryControl = entryGO.GetComponent<UIEncyclopediaEntry> ();
        // Passing false keeps the clone's local layout values instead of preserving its world
        // position under the new parent.
        entryGO.transform.SetParent (entryRoot, false);
        entryControl.SetEntry (entry);
        entryControl.OpenEntry += (obj) => onOpenEntry.Invoke (obj);
    }
    
    //---------------------- Editor ----------------------//

    private void Reset ()
    {
        ID = nameof (UIEncyclopediaScreen);
    }
}
