/*
 * Fades the screen to and from a profile color by animating a GUITexture shown through its own
 * camera. Awake makes this the static instance, hides both objects and indexes the profiles by
 * name. The static FadeOut and FadeIn calls resolve a profile and start a coroutine on that
 * instance; they return null when there is no instance or no profile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScreenFader : MonoBehaviour 
{
	[System.Serializable]
	public class FadeProfile
	{
		public string name;
		public Color color;
		public float duration;
	}
	
	[SerializeField]
	private GUITexture fadeGUITexture;
	
	[SerializeField]
	private Camera fadeCamera;

	[SerializeField]
	private bool ignoreTimescale;

	[SerializeField]
	private string defaultProfile;
	
	[SerializeField]
	private FadeProfile[] fadeProfiles;

	private FadeProfile DefaultProfile
	{
		get {
			FadeProfile profile = null;
			// There is no fallback here: a defaultProfile name missing from the lookup yields
			// null, and the coroutine then exits at once.
			if (profileLookup.TryGetValue(defaultProfile, out profile))
				return profile;

			return null;
		}
	}
	
	private static ScreenFader instance;

	private Dictionary<string, FadeProfile> profileLookup;

	/// <summary>
	/// Counts the fades started; a fade that is no longer the latest stops, so two never run at once.
	/// </summary>
	private int fadeCount;
	
	void Awake() 
	{
		// The last fader to wake becomes the target of every static call.
		instance = this;
		
		fadeGUITexture.gameObject.SetActive(false);
		fadeCamera.gameObject.SetActive(false);

		profileLookup = new Dictionary<string, FadeProfile>();
		for (int i = 0; i < fadeProfiles.Length; i++)
		{
			// When names are duplicated, the first profile wins and later ones are ignored.
			if (!profileLookup.ContainsKey(fadeProfiles[i].name))
			{
				profileLookup.Add(fadeProfiles[i].name, fadeProfiles[i]);
			}
		}
	}
	
	private FadeProfile FindProfile(string profileName)
	{
		FadeProfile profile = null;
		// Unknown names fall back to the default profile, so a named fade starts unless neither
		// name is registered.
		if (profileLookup.TryGetValue(profileName, out profile))
		   return profile;

		if (profileLookup.TryGetValue(defaultProfile, out profile))
			return profile;

		return null;
	}
	
	public static Coroutine FadeOut()
	{
		if (instance != null) {
			return instance.StartCoroutine(instance.FadeOutInternal(instance.DefaultProfile));
		}
		return null;
	}
	
	public static Coroutine FadeOut(string profileName)
	{
		if (instance != null)
		{
			FadeProfile profile = instance.FindProfile(profileName);
			if (profile != null)
			{
				return instance.StartCoroutine(instance.FadeOutInternal(profile));
			}
			
		}
		return null;
	}
	
	IEnumerator FadeOutInternal(FadeProfile profile)
	{
		if (profile == null)
			yield break;

		// This is the coroutine's ticket. Once any other fade increments the count, the loop test
		// fails on this coroutine's next frame.
		int fade = ++fadeCount;
		Color colorFadeIn = profile.color;
		Color colorFadeOut = profile.color;
		colorFadeIn.a = 0.0f;
		colorFadeOut.a = 1.0f;
		
		fadeGUITexture.gameObject.SetActive(true);
		fadeCamera.gameObject.SetActive(true);
		// Starting transparent means a fade out ramps alpha from 0 to 1, and the overlay stays
		// active when it ends.
		fadeGUITexture.color = colorFadeIn;
		
		float lerp = 0.0f;
		// Example: duration 0.5 gives speed 2, so at 60 fps lerp grows by about 0.033 a frame and
		// the fade ends after about 30 frames. Duration 0 gives infinite speed, and because
		// Color.Lerp clamps, the first step lands on the end color.
		float speed = 1.0f / profile.duration;
		while (lerp < 1.0f && fade == fadeCount) {
			// Unscaled time lets the fade keep running while timeScale is 0.
			lerp += speed * (ignoreTimescale ? Time.unscaledDeltaTime : Time.deltaTime);
			fadeGUITexture.color = Color.Lerp(colorFadeIn, colorFadeOut, lerp);
			yield return null;
		}
	}
	
	public static Coroutine FadeIn ()
	{
		if (instance != null) {
			return instance.StartCoroutine(instance.FadeInInternal(instance.DefaultProfile));
		}
		return null;
	}
	
	public static Coroutine FadeIn(string profileName)
	{
		if (instance != null) {
			
			FadeProfile profile = instance.FindProfile(profileName);
			if (profile != null) {
				return instance.StartCoroutine(instance.FadeInInternal(profile));
			}
			
		}
		return null;
	}
	
	IEnumerator FadeInInternal(FadeProfile profile)
	{
		if (profile == null)
			yield break;

		int fade = ++fadeCount;
		Color colorFadeIn = profile.color;
		Color colorFadeOut = profile.color;
		colorFadeIn.a = 0.0f;
		colorFadeOut.a = 1.0f;
		
		fadeGUITexture.gameObject.SetActive(true);
		fadeCamera.gameObject.SetActive(true);
		fadeGUITexture.color = colorFadeOut;
		
		float lerp = 0.0f;
		float speed = 1.0f / profile.duration;
		while (lerp < 1.0f && fade == fadeCount) {
			lerp += speed * (ignoreTimescale ? Time.unscaledDeltaTime : Time.deltaTime);
			fadeGUITexture.color = Color.Lerp(colorFadeOut, colorFadeIn, lerp);
			yield return null;
		}
		
		// Hidden only when the fade finishes; a fade stopped midway or followed by another leaves it shown.
		if (fade == fadeCount) {
			fadeGUITexture.gameObject.SetActive(false);
			fadeCamera.gameObject.SetActive(false);
		}
	}
	
    // Stop all fading coroutines and turn off the fade.
	public static void ClearFade()
	{
	    if (instance != null)
	    {
	        // Stopped coroutines never reach their own hiding code, so both objects are hidden
	        // here directly.
	        instance.StopAllCoroutines();
            instance.fadeGUITexture.gameObject.SetActive(false);
            instance.fadeCamera.gameObject.SetActive(false);
	    }
	}
}
