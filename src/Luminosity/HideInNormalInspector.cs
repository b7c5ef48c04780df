using UnityEngine;

namespace Luminosity
{
    /// <summary>
    /// Keeps a serialized field out of the normal inspector; it is still saved with its object.
    /// </summary>
    public class HideInNormalInspector : PropertyAttribute
    {
    }
}
