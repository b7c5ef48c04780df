/*
 * On pickup, heals the player by healAmount and removes itself; at full health the heart stays in
 * place.
 */
using UnityEngine;

/*
 * A heart that restores health
 */
public class HeartPickup : Pickup {
	[SerializeField] private int healAmount = 1;

	protected override void OnPickedUp () {
		PlayerState playerState = Context.PlayerState;
		if (!playerState.IsAtMaxHealth) {
			playerState.Heal (healAmount);
			SelfDestroy ();
		}
	}
}
