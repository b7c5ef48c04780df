using UnityEngine;

namespace MapEditor
{
    /// <summary>
    /// Reads a tilemap from a text asset.
    /// </summary>
    public interface ITilemapLoader
    {
        TilemapData Load(TextAsset tilemapData);
    }
}
