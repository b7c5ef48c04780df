/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public static class Utility
{
    /// <summary>
    /// Number of bits set in value, e.g. 0b1011 gives 3.
    /// </summary>
    public static int CountSetBits(int value)
    {
        int count = 0;
        while (value != 0)
        {
            value &= value - 1;
            count++;
        }
        return count;
    }

    /// <summary>
    /// The component of type T on the component's GameObject, added first if there is none.
    /// </summary>
    public static T GetOrAddComponent<T>(this UnityEngine.Component component) where T : UnityEngine.Component
    {
        T found = component.GetComponent<T>();
        return found != null ? found : component.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Draws an arrow gizmo from position along direction, with two head lines of
    /// arrowHeadLength turned arrowHeadAngle degrees either side of the way back.
    /// </summary>
    public static void GizmoDrawArrow(UnityEngine.Vector3 position, UnityEngine.Vector3 direction, float arrowHeadLength, float arrowHeadAngle)
    {
        UnityEngine.Vector3 tip = position + direction;
        UnityEngine.Vector3 back = -direction.normalized * arrowHeadLength;
        UnityEngine.Gizmos.DrawLine(position, tip);
        UnityEngine.Gizmos.DrawLine(tip, tip + UnityEngine.Quaternion.Euler(0f, 0f, arrowHeadAngle) * back);
        UnityEngine.Gizmos.DrawLine(tip, tip + UnityEngine.Quaternion.Euler(0f, 0f, -arrowHeadAngle) * back);
    }
}
