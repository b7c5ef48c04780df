/*
 * Copies a TextAsset's text into a UI Text on Start, or on demand from the component's context
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadUITextFromFile : MonoBehaviour
{
	[SerializeField] private TextAsset file;
	[SerializeField] private Text uiText;

	private void Start()
	{
		LoadText();
	}

	[ContextMenu("Load Text")]
	private void LoadText()
	{
		uiText.text = file.text;
	}
}
