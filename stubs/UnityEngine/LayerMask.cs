// Stand-in of the Unity engine: LayerMask.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A bit mask of the 32 layers (bit n set = layer n included); converts to and from int.
    /// Layer names are Unity's built-in ones: 0 Default, 1 TransparentFX, 2 Ignore Raycast,
    /// 4 Water, 5 UI, and those the project names (EngineHost.NameLayer).
    /// </summary>
    [Serializable]
    public struct LayerMask
    {
        internal static readonly string[] layerNames = CreateLayerNames();

        private int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>The layer index of the name, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < layerNames.Length; i++)
            {
                if (layerNames[i].Length > 0 && layerNames[i] == layerName)
                    return i;
            }
            return -1;
        }

        private static string[] CreateLayerNames()
        {
            var names = new string[32];
            for (int i = 0; i < names.Length; i++)
                names[i] = string.Empty;
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }
    }
}
