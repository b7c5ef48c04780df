using System;
using UnityEngine;

/// <summary>
/// The player's paint ball shot.
/// </summary>
[Serializable]
public class RangedAttack
{
    [SerializeField]
    private GameObject paintBallPrefab = null;

    [SerializeField]
    private float stunTime = 0.0f;

    [SerializeField]
    private int paintCost = 1;

    public int PaintCost
    {
        get { return paintCost; }
    }

    /// <summary>
    /// Fires from origin the way it faces.
    /// </summary>
    public void Use(Transform origin, AttackColor attackColor)
    {
        PaintBall.Spawn(paintBallPrefab, origin, attackColor, stunTime);
    }
}
