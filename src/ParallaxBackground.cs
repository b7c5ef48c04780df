/*
 * Scrolls background layers against a camera to fake depth. When parallax is enabled, it first
 * follows the level's pan camera, then switches to the main camera once the pan hands control
 * back. It also re-syncs after a respawn. Each frame the root moves with the camera, and each
 * layer object is pushed back by that movement times its scroll speed.
 */
using System;
using UnityEngine;

[Serializable]
public class ParallaxLayer {
	public string name;
	public Vector2 offset;
	[Tooltip("0.0 - static; 1.0 - scrolls at the same rate as the camera")]
	public Vector2 scrollSpeed;
	public Transform[] objects;
}

public class ParallaxBackground : PRINEFEN_MonoBehaviour {
	[SerializeField]
	private ParallaxLayer[] layers;

	private Transform mainCamera;
	private Transform tempCamera;

	private Vector3 startPosition;
	private Vector3 lastTargetPosition;
	private Vector3 targetOffset;

	public void OnInitialize() {
		// Without this setting no camera is assigned, so GetActiveCamera returns null and Update
		// does nothing.
		if(SaveKeyCollection.GlobalKeys.useParallax.Value) {
			// grab the cameras that are to used for the parallax
			var cameraPan = Context.LevelSetup.GetComponentInChildren<CameraPan>();

			SetMainCamera(Context.CameraController.transform);
			SetTemporaryCamera(cameraPan.transform);

			// register cam pan events
			cameraPan.onSplashScreen.AddListener(HandleCameraPanEnded);
			Context.PlayerController.onRespawn.AddListener(OnPlayerRespawned);
		}
	}

	private void HandleCameraPanEnded() {
		ClearTemporaryCamera();
	}

	private void Update() {
		var cam = GetActiveCamera();

		if(cam != null) {
			var delta = cam.position - lastTargetPosition;

			targetOffset = cam.position - startPosition;
			lastTargetPosition = cam.transform.position;

			transform.localPosition += delta;

			if(delta.sqrMagnitude > 0) {
				for(int i = 0; i < layers.Length; i++) {
					for(int j = 0; j < layers[i].objects.Length; j++) {
						// With scrollSpeed.x 0.25 and the camera moving 4 units right, the root
						// moves 4 and the object moves back 1, so it shifts 3 in world space.
						// Speed 0 follows the camera and speed 1 stays fixed in the world.
						layers[i].objects[j].localPosition -= Vector3.right * delta.x * layers[i].scrollSpeed.x;
						layers[i].objects[j].localPosition -= Vector3.up * delta.y * layers[i].scrollSpeed.y;
					}
				}
			}
		}
	}

	private Transform GetActiveCamera() {
		return tempCamera != null ? tempCamera : mainCamera;
	}

	private void SetMainCamera(Transform camera) {
		mainCamera = camera;
		lastTargetPosition = camera.position;
		startPosition = camera.position;
		targetOffset = Vector3.zero;

		ResetLayerPositions();
	}

	private void SetTemporaryCamera(Transform camera) {
		tempCamera = camera;
		lastTargetPosition = camera.position;
		startPosition = camera.position;
		targetOffset = Vector3.zero;

		ResetLayerPositions();
	}

	private void ClearTemporaryCamera() {
		tempCamera = null;
		lastTargetPosition = mainCamera.position;
		startPosition = mainCamera.position;
		targetOffset = Vector3.zero;

		ResetLayerPositions();
	}

	/// <summary>
	/// startPosition is kept, so the layers jump straight to the layout the camera's new total
	/// offset implies.
	/// </summary>
	private void OnPlayerRespawned() {
		lastTargetPosition = mainCamera.position;
		targetOffset = mainCamera.position - startPosition;

		ResetLayerPositions();
	}

	/// <summary>
	/// Rebuilds in one step the x and y layout that Update reaches by adding up deltas. The root
	/// goes to the total offset, and each object goes to its layer offset minus that offset times
	/// its scroll speed.
	/// </summary>
	private void ResetLayerPositions() {
		var offset = targetOffset;
		offset.z = 0.0f;

		transform.localPosition = offset;

		for(int i = 0; i < layers.Length; i++) {
			for(int j = 0; j < layers[i].objects.Length; j++) {
				layers[i].objects[j].localPosition = layers[i].offset;
				layers[i].objects[j].localPosition -= Vector3.right * targetOffset.x * layers[i].scrollSpeed.x;
				layers[i].objects[j].localPosition -= Vector3.up * targetOffset.y * layers[i].scrollSpeed.y;
			}
		}
	}

	private void OnDrawGizmos() {
		var cam = GetActiveCamera();

		if(cam != null) {
			Gizmos.DrawLine(startPosition, startPosition + targetOffset);
		}
	}
}
