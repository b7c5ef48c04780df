/*
 * Static helpers for drawing labels, buttons and boxes at world positions, with two GUI styles
 * kept in static fields for the helpers to share.
 */
using UnityEngine;

public static class GizmoHandle
{
    private static GUIStyle style;
    private static GUIStyle buttonStyle;

    static GizmoHandle()
    {
    }

    public static void Label(Vector3 position, string text, Color color = new Color(), int fontSize = default(int))
    {
    }

    public static void LabelCentred(Vector3 position, string text, Color color = new Color(), int fontSize = default(int))
    {
    }

    public static bool GUIButton(Vector3 position, string text, Color color = new Color(), int size = default(int))
    {
        return false;
    }

    public static void GUIBox(Vector3 position, string text, Color color = new Color(), int size = default(int))
    {
    }
    
    /// <summary>
    /// Writes fontSize into the passed style before measuring, so the style keeps that size
    /// afterwards. Returns the screen size the style gives the text's content.
    /// </summary>
    private static Vector2 SizeOf(GUIStyle style, string text, int fontSize)
    {
        style.fontSize = fontSize;
        return style.CalcScreenSize(style.CalcSize(new GUIContent(text)));
    }
}
