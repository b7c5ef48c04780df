using System;
using UnityEngine;

/// <summary>
/// The player's rainbow blast: it holds every colour, so it hurts every blob the camera sees.
/// </summary>
[Serializable]
public class RainbowAttack
{
    [SerializeField]
    private int damage = 3;

    [SerializeField]
    private float stunTime = 0.0f;

    public void Use(Transform origin, Camera camera)
    {
        foreach (BlobState blob in UnityEngine.Object.FindObjectsOfType<BlobState>())
        {
            Vector3 viewportPoint = camera.WorldToViewportPoint(blob.transform.position);

            if (viewportPoint.x >= 0.0f && viewportPoint.x <= 1.0f && viewportPoint.y >= 0.0f && viewportPoint.y <= 1.0f)
            {
                blob.DealDamage(damage, blob.AttackableColor);
                blob.Stun(stunTime, blob.AttackableColor);
            }
        }
    }
}
