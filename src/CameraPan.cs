/*
 * Runs a one-shot intro on a secondary camera. StartPan starts a coroutine that takes the color
 * mask viewport and audio from the main camera and glides this object to the end transform. It
 * then fades in the world info splash, holds it, and hands rendering and audio back to the main
 * camera and player. Finally it fades the splash out and deactivates itself. isPanning blocks
 * overlapping runs. cancelPan, set by StopPan, cuts short only the movement; the fades still run.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Camera))]
public class CameraPan : MonoBehaviour {
	public bool IsPanning {
		get { return isPanning; }
	}

	[SerializeField]
	private AudioListener audioListener;

	[SerializeField]
	private Transform end;

	[Header("Events")]
	public UnityEvent onStart;
	public UnityEvent onComplete;
	public UnityEvent onSplashScreen;

	private bool isPanning;
	private bool cancelPan;

	[SerializeField]
	private float panSpeed = 1.0f;

	[SerializeField]
	private float fadeSpeed = 1.5f;

	[SerializeField]
	private float splashScreenDuration = 2.0f;

	/// <summary>
	/// Activates the object first because a coroutine cannot be started on an inactive GameObject.
	/// A call made while a pan runs only logs a warning.
	/// </summary>
	public void StartPan() {
		if(!isPanning) {
			if(!gameObject.activeSelf) {
				gameObject.SetActive(true);
			}

			StartCoroutine(StartPanInternal());
		} else {
			Debug.LogWarning("You can't start a level pan while another pan is in progress");
		}
	}

	/// <summary>
	/// Only sets a flag that the movement loop checks once per frame. The pan stops on the next
	/// frame and the splash screen still follows.
	/// </summary>
	public void StopPan() {
		cancelPan = true;
	}

	private IEnumerator StartPanInternal() {
		var mainCamera = GameContext.Instance.CameraController;
		var colorMaskViewport = GameContext.Instance.ColorMaskViewport;
		var worldInfo = GameContext.Instance.WorldInfoSplashScreen;
		var camera = GetComponent<Camera>();
		var endPos = end.position;

		isPanning = true;
		cancelPan = false;

		colorMaskViewport.SetTarget(camera);
		mainCamera.gameObject.SetActive(false);
		audioListener.enabled = true;
		onStart.Invoke();

		// do the pan
		while(transform.position != endPos && !cancelPan) {
			// MoveTowards never overshoots, so the position ends exactly on endPos and the != test
			// ends the loop. For example, panSpeed 1 at 60 fps moves about 0.0167 units per frame.
			transform.position = Vector3.MoveTowards(transform.position, endPos, panSpeed * Time.deltaTime);
			yield return null;
		}

		// show the world info stuff
		worldInfo.Alpha = 0.0f;
		worldInfo.Show();

		while(worldInfo.Alpha < 1.0f) {
			worldInfo.Alpha = Mathf.MoveTowards(worldInfo.Alpha, 1.0f, fadeSpeed * Time.deltaTime);
			yield return null;
		}

		yield return new WaitForSeconds(splashScreenDuration);

		// hide the world info stuff
		audioListener.enabled = false;
		colorMaskViewport.SetTarget(mainCamera.Camera);
		mainCamera.gameObject.SetActive(true);
		onSplashScreen.Invoke();

		// enable the audio listener on the player
		var mainAudioListener = GameContext.Instance.PlayerController.GetComponent<AudioListener>();

		if(mainAudioListener != null) {
			mainAudioListener.enabled = true;
		}

		while(worldInfo.Alpha > 0.0f) {
			worldInfo.Alpha = Mathf.MoveTowards(worldInfo.Alpha, 0.0f, fadeSpeed * Time.deltaTime);
			yield return null;
		}

		worldInfo.Hide();

		gameObject.SetActive(false);

		onComplete.Invoke();

		isPanning = false;
	}
}
