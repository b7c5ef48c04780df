/*
 * Home screen menu state: its four public methods, meant for buttons, each only raise an
 * inspector-assigned event for level select, options, extras or quitting. The actual transitions
 * and the quit therefore come from whatever is wired to those events.
 */
using UnityEngine;

public class UIHomeScreen : MenuState
{
    //--------------------- Fields ----------------------//

    [Header("Transitions")]
    [SerializeField]
    private UnityEngine.Events.UnityEvent onShowLevelSelectScreen;
    [SerializeField]
    private UnityEngine.Events.UnityEvent onShowOptionsScreen;
    [SerializeField]
    private UnityEngine.Events.UnityEvent onShowExtrasScreen;
    [SerializeField]
    private UnityEngine.Events.UnityEvent onQuitGame;

    //---------------------- Methods ---------------------//

    public void ShowLevelSelectScreen ()
    {
        onShowLevelSelectScreen.Invoke ();
    }

    public void ShowOptionsScreen ()
    {
        onShowOptionsScreen.Invoke ();
    }

    public void ShowExtrasScreen ()
    {
        onShowExtrasScreen.Invoke ();
    }

    public void QuitGame ()
    {
        onQuitGame.Invoke ();
    }
	
	//---------------------- Editor ----------------------//

	private void Reset ()
	{
        ID = nameof (UIHomeScreen);
	}
}
