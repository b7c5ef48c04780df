/*
 * Menu state whose two methods each only raise their own inspector event, one toward the debug
 * screen and one back to the main menu. Reset names the state after the class.
 */
using UnityEngine;

public class UIExtrasScreen : MenuState
{
    //--------------------- Fields ----------------------//

    [Header("Transitions")]
    [SerializeField]
    private UnityEngine.Events.UnityEvent onShowDebugScreen;
    [SerializeField]
    private UnityEngine.Events.UnityEvent onShowMainMenuScreen;

    //---------------------- Methods ---------------------//

    public void ShowDebugScreen ()
    {
        onShowDebugScreen.Invoke ();
    }

    public void ShowMainMenuScreen ()
    {
        onShowMainMenuScreen.Invoke ();
    }
	
	//---------------------- Editor ----------------------//

	private void Reset ()
	{
        ID = nameof (UIExtrasScreen);
	}
}
