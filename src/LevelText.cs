/*
 * When an object tagged Player enters the 2D trigger, starts fading the Text's alpha. Once the
 * alpha reaches zero, destroys every GameObject in textDependants.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (BoxCollider2D))]
public class LevelText : MonoBehaviour 
{
	private const float FADE_AMOUNT = 0.01f;
	public GameObject[] textDependants;
	public Text levelText;
	private bool isFading;
	// Use this for initialization
	void Awake () 
	{
		isFading = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (isFading && levelText != null)
		{
			Color col = levelText.color;
			// Alpha drops 0.01 per frame, so fully opaque text fades out in about 100 frames
			// whatever the frame rate.
			levelText.color = new Color(col.r, col.g, col.b, col.a - FADE_AMOUNT);
			if (levelText.color.a <= 0)
			{
				isFading = false;
				DestroyDependants();
			}
		}
	}
	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.tag == "Player")
		{
			isFading = true;
		}
	}
	void DestroyDependants()
	{
		int i = 0;
		int count = textDependants.Length;
		while (i<count)
		{
			Destroy(textDependants[i]);
			i++;
		}
		return;
	}
}
