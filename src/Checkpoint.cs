/*
 * Marks a respawn point ranked by a serialized index. Once the level has loaded, it registers
 * itself with the level state. It fires onCheckpointReached when a Player-tagged collider enters
 * its trigger, and it swaps sprites when told whether it is the active one. IsFurther compares
 * indices, so a listener can keep only the furthest checkpoint reached.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class Checkpoint : PRINEFEN_MonoBehaviour {
	[Serializable]
	public class CheckpointEvent : UnityEvent<Checkpoint> { }

	/// <summary>
	/// Wraps the serialized UnityEvent, so listeners added from code run alongside any wired up in
	/// the inspector.
	/// </summary>
	public event UnityAction<Checkpoint> OnCheckpointReached {
		add { onCheckpointReached.AddListener(value); }
		remove { onCheckpointReached.RemoveListener(value); }
	}

	public Vector3 SpawnPosition {
		get { return transform.position; }
	}

	[SerializeField]
	private bool drawGizmo;

	[SerializeField]
	private int index;

	[SerializeField]
	private Sprite inactiveSprite;

	[SerializeField]
	private Sprite activeSprite;

	[SerializeField]
	private SpriteRenderer spriteRenderer;

	[SerializeField]
	private CheckpointEvent onCheckpointReached;
	
	public bool IsFurther(Checkpoint other) {
		return index > other.index;
	}

	public void SetVisualState(bool isActive) {
		spriteRenderer.sprite = isActive ? activeSprite : inactiveSprite;
	}

	protected override void Awake() {
		base.Awake();

		spriteRenderer.sprite = inactiveSprite;
	}

	protected override void OnLevelLoadComplete() {
		Context.LevelState.RegisterCheckpoint(this);
	}

	private void OnTriggerEnter2D(Collider2D other) {
		if(other.tag == "Player") {
			onCheckpointReached.Invoke(this);
		}
	}

	private void OnDrawGizmos() {
		if(drawGizmo) {
			Color color = Color.blue;
			string text = index.ToString();

			// Index 0 is labelled as the player spawn and negative indices are drawn red. These
			// labels only appear in the scene view.
			if(index == 0) {
				color = Color.green;
				text = text + " (Player Spawn)";
			} else if(index < 0) {
				color = Color.red;
				text = text + " (ERROR, INDEX < 0";
			}

			GizmoHandle.Label(transform.position, text, color, 20);
		}
	}
}
