/*
 * Defines the seven attack colours and helpers that turn one into a display Color32, test for the
 * three primaries and take a primary out of a secondary colour. The other files use the enum to
 * match a projectile's colour, the player's colour and a blob's attackable colour. They use
 * AttackColorToColor to tint a sprite when no colour handler is attached.
 */
using UnityEngine;

public enum AttackColor
{
    WHITE,
    RED,
    ORANGE,
    YELLOW,
    GREEN,
    BLUE,
    PURPLE
}

public static class ColorUtils
{
    public static Color32 White = new Color32(255, 255, 255, 255);
    public static Color32 Red = new Color32(201, 0, 09, 255);
    public static Color32 Orange = new Color32(255, 127, 38, 255);
    public static Color32 Yellow = new Color32(255, 242, 0, 255);
    public static Color32 Green = new Color32(33, 177, 77, 255);
    public static Color32 Blue = new Color32(0, 162, 231, 255);
    public static Color32 Purple = new Color32(163, 73, 165, 255);

    /// <summary>
    /// Maps each enum value to its static colour. WHITE, and any value outside the enum, falls to
    /// the default branch and returns White.
    /// </summary>
    public static Color32 AttackColorToColor(AttackColor color)
    {
        switch (color)
        {
            case AttackColor.RED:
                return Red;
            case AttackColor.ORANGE:
                return Orange;
            case AttackColor.YELLOW:
                return Yellow;
            case AttackColor.GREEN:
                return Green;
            case AttackColor.BLUE:
                return Blue;
            case AttackColor.PURPLE:
                return Purple;
            default:
                return White;
        }
    }

    /// <summary>
    /// True only for RED, YELLOW and BLUE, the colours SubtractColor can remove.
    /// </summary>
    public static bool IsPrimaryColor(AttackColor color)
    {
        return color == AttackColor.BLUE || color == AttackColor.YELLOW || color == AttackColor.RED;
    }

    /// <summary>
    /// Only ORANGE, GREEN and PURPLE change, and only when the subtracted colour is one of their
    /// two parts. For example, PURPLE minus BLUE gives RED, but PURPLE minus YELLOW returns PURPLE
    /// unchanged. A primary or WHITE source is also returned unchanged.
    /// </summary>
    public static AttackColor SubtractColor(AttackColor source, AttackColor colorToSubtract)
    {
        var result = source;
        if (source == AttackColor.ORANGE)
        {
            if (colorToSubtract == AttackColor.YELLOW)
            {
                result = AttackColor.RED;
            }
            else if (colorToSubtract == AttackColor.RED)
            {
                result = AttackColor.YELLOW;
            }
        }
        else if (source == AttackColor.GREEN)
        {
            if (colorToSubtract == AttackColor.YELLOW)
            {
                result = AttackColor.BLUE;
            }
            else if (colorToSubtract == AttackColor.BLUE)
            {
                result = AttackColor.YELLOW;
            }
        }
        else if (source == AttackColor.PURPLE)
        {
            if (colorToSubtract == AttackColor.BLUE)
            {
                result = AttackColor.RED;
            }
            else if (colorToSubtract == AttackColor.RED)
            {
                result = AttackColor.BLUE;
            }
        }
        return result;
    }
}
