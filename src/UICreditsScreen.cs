/*
 * Shows the credits as a menu state: on Start the text component receives the full content of the
 * assigned text asset and the scrollbar value is set to 1, while GoBack only raises onGoBack.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICreditsScreen : MenuState
{
    //--------------------- Fields ----------------------//

    [SerializeField]
    [Header("Parameters")]
    private TextAsset creditsFile;
    [SerializeField]
    private Text text;
    [SerializeField]
    private Scrollbar scrollbar;

    [SerializeField]
    [Header("Transitions")]
    private UnityEngine.Events.UnityEvent onGoBack;

    //---------------------- Methods ---------------------//

    // Transition: OptionsScreen
    public void GoBack ()
    {
        onGoBack.Invoke ();
    }

    //--------------------- Messages ---------------------//

    private void Start ()
    {
        text.text = creditsFile.text;
        scrollbar.value = 1.0f;
    }

    //---------------------- Editor ----------------------//

    private void Reset ()
    {
        // Reset runs when the component is added or reset in the editor, so the state ID defaults
        // to the class name.
        ID = nameof (UICreditsScreen);
    }
}
