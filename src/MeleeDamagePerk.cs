using UnityEngine;

/// <summary>
/// A perk that grants a bonus to the player's melee damage.
/// </summary>
[CreateAssetMenu(menuName = "Luminosity/Perks/Melee Damage Perk")]
public class MeleeDamagePerk : Perk
{
  [Tooltip("Damage bonus as a percentage between 0 and 100.")]
  [SerializeField, Range(0, 100)]
  private int damageBonus = 0;

  public override void Apply()
  {
    // The percentage bonuses add together. Two +25 perks store 50, and the total can go above 100.
    var currDamageBonus = SaveSystem.Session.Get<int>(SaveKeyCollection.PERKS_MELEE_DAMAGE, 0);
    SaveSystem.Session.Set(SaveKeyCollection.PERKS_MELEE_DAMAGE, currDamageBonus + this.damageBonus);
  }

  public override string ToString()
  {
    return string.Format("+{0}% Brush Damage", damageBonus);
  }
}
