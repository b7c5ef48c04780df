using UnityEngine;

/// <summary>
/// A perk that grants a number of extra health to the player's hit point pool.
/// </summary>
[CreateAssetMenu(menuName = "Luminosity/Perks/Health Perk")]
public class HealthPerk : Perk
{ 
  [SerializeField]
  [Tooltip("Number of extra hearts to award to the player.")]
  private int extraHealth = 0;

  public override void Apply()
  {
    // Perk bonuses accumulate in the session store. Applying the same perk twice adds its hearts
    // twice.
    var currExtraHealth = SaveSystem.Session.Get<int>(SaveKeyCollection.PERKS_EXTRA_HEARTS, 0);
    SaveSystem.Session.Set(SaveKeyCollection.PERKS_EXTRA_HEARTS, currExtraHealth + this.extraHealth);
  }

  public override string ToString()
  {
    return string.Format("+{0} Heart(s)", extraHealth);
  }
}
