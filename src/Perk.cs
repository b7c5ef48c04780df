using UnityEngine;

/// <summary>
/// Represents an ability awarded to the player from defeating a boss through the player's state system.
/// Derived types should define specific goals depending on the abilitiy.
/// </summary>
public abstract class Perk : ScriptableObject
{
  /// <summary>
  /// Implementations write their effect into persistent state rather than changing the player
  /// directly.
  /// </summary>
  public abstract void Apply();
}
