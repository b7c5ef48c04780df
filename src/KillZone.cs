/*
 * Forces its own collider into trigger mode on Awake, then kills any entering object that carries
 * a PlayerState component.
 */
using UnityEngine;
using UnityEngine.Events;

public class KillZone : MonoBehaviour {
	private Collider2D collider;

	private void Awake() {
		collider = GetComponent<Collider2D>();
		collider.isTrigger = true;
	}

	private void OnTriggerEnter2D(Collider2D other) {
		var playerState = other.GetComponent<PlayerState>();

		if(playerState != null) {
			playerState.Kill();
		}
	}
}
