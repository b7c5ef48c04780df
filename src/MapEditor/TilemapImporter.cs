using Luminosity;
using UnityEngine;


namespace MapEditor
{
    /// <summary>
    /// ExecuteInEditMode makes this component run in the editor without entering play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class TilemapImporter : MonoBehaviour
    {
        /// <summary>
        /// Used as PixelsPerUnit only when no tileset is assigned; TileWidth and TileHeight return
        /// 0 in that case.
        /// </summary>
        private const float STANDARD_PIXELS_TO_UNIT = 100.0f;
        private const float PAINT_TUBE_WIDTH = 0.64f;
        private const float PAINT_TUBE_HEIGHT = 1.28f;

        [SerializeField]
        private TextAsset tilemapAsset;

        [SerializeField]
        private Tileset tileset;

        [SerializeField]
        private PhysicsMaterial2D physicsMaterial;

        /// <summary>
        /// These fields are kept hidden from the normal inspector and exposed only through the
        /// read-only properties below.
        /// </summary>
        [SerializeField, HideInNormalInspector]
        private int mapWidth;

        [SerializeField, HideInNormalInspector]
        private int mapHeight;

        [SerializeField, HideInNormalInspector]
        private int minWaterLevel;

        [SerializeField, HideInNormalInspector]
        private int maxTerrainHeight;

        private Sprite errorTile;
        private GameObject paintTubePrefab;

        public TextAsset TilemapAsset { get { return tilemapAsset; } }
        public int MapWidth { get { return mapWidth; } }
        public int MapHeight { get { return mapHeight; } }
        public int TileWidth { get { return tileset != null ? tileset.TileWidth : 0; } }
        public int TileHeight { get { return tileset != null ? tileset.TileHeight : 0; } }
        public int MinWaterLevel { get { return minWaterLevel; } }
        public int MaxTerrainHeight { get { return maxTerrainHeight; } }
        public float PixelsPerUnit { get { return tileset != null ? tileset.PixelsPerUnit : STANDARD_PIXELS_TO_UNIT; } }

        /// <summary>
        /// Loaded lazily from Resources and cached. It loads again while the result is null, so a
        /// missing asset is retried on every access.
        /// </summary>
        private Sprite ErrorTile
        {
            get
            {
                if (errorTile == null)
                {
                    errorTile = Resources.Load<Sprite>("error_tile");
                }

                return errorTile;
            }
        }

        /// <summary>
        /// Loaded lazily and cached the same way as ErrorTile.
        /// </summary>
        private GameObject PaintTubePrefab
        {
            get
            {
                if (paintTubePrefab == null)
                {
                    paintTubePrefab = Resources.Load<GameObject>("GenericPaintTube");
                }

                return paintTubePrefab;
            }
        }
    }
}
