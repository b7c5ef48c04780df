using System;
using UnityEngine;

/// <summary>
/// Marks an enum field as a mask of flags, so the inspector lets several values be chosen.
/// </summary>
public class EnumMaskAttribute : PropertyAttribute
{
}

public static class EnumMaskExtensions
{
    /// <summary>
    /// Whether the mask holds every bit of the flag, e.g. (KeyboardAndMouse | Touch).Has(Touch).
    /// </summary>
    public static bool Has<T>(this T mask, T flag) where T : struct, Enum
    {
        long flagBits = Convert.ToInt64(flag);
        return (Convert.ToInt64(mask) & flagBits) == flagBits;
    }
}
