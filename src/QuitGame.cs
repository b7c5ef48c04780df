/*
 * Hides the quit button on Android and iOS at Start, and exposes Quit, which calls
 * Application.Quit, for UI use.
 */
using UnityEngine;

/// <summary>
/// Quits the game
/// </summary>
public class QuitGame : MonoBehaviour 
{
	[SerializeField]
	private GameObject quitButton;

	private void Start()
	{
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			quitButton.SetActive(false);
		}
	}

	public void Quit()
	{
		Application.Quit();
	}
}
