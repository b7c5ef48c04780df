/*
 * When a collider tagged Player enters this trigger, sets the scene's CameraController size to
 * this zone's size.
 */
using UnityEngine;

public class CameraZone : MonoBehaviour {
	[SerializeField]
	private float size = 2.0f;
	
	private void OnTriggerEnter2D(Collider2D other) {
		if(other.tag == "Player") {
			var mainCamera = FindObjectOfType<CameraController>();

			if(mainCamera != null) {
				mainCamera.SetSize(size);
			}
		}
	}
}
