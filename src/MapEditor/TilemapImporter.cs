/*
 * Rebuilds a tilemap as child objects and runs in edit mode. Import clears all children, loads a
 * TilemapData from the XML asset, and copies its map values into the hidden serialized fields
 * behind the public properties. Tile size in world units is the tileset's pixel size divided by
 * its pixels per unit. ImportLayer uses it to build one mesh per layer, and Import uses it to
 * place box colliders and paint tubes. The error sprite and the tube prefab load on first use and
 * are cached.
 */
using System.Collections.Generic;
using Luminosity;
using UnityEngine;


namespace MapEditor
{
    [ExecuteInEditMode]
    public class TilemapImporter : MonoBehaviour
    {
        /// <summary>
        /// Fallback pixels per unit when no tileset is assigned. TileWidth and TileHeight are then
        /// 0, so every tile size is 0.
        /// </summary>
        private const float STANDARD_PIXELS_TO_UNIT = 100.0f;
        /// <summary>
        /// Paint tube size in world units, used only to shift a spawned tube by half its size.
        /// </summary>
        private const float PAINT_TUBE_WIDTH = 0.64f;
        private const float PAINT_TUBE_HEIGHT = 1.28f;

        [SerializeField]
        private TextAsset tilemapAsset;

        [SerializeField]
        private Tileset tileset;

        [SerializeField]
        private PhysicsMaterial2D physicsMaterial;

        /// <summary>
        /// Filled by Import and kept serialized, so the properties report the last import without
        /// reloading the asset.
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

        private Sprite ErrorTile
        {
            get
            {
                // Cached after the first successful load. While Resources.Load finds nothing it
                // returns null, and the load is tried again on the next access.
                if (errorTile == null)
                {
                    errorTile = Resources.Load<Sprite>("error_tile");
                }

                return errorTile;
            }
        }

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

        /// <summary>
        /// Builds the map under this object from the tilemap asset, replacing earlier children:
        /// one TilemapMesh child per layer, one child of box colliders per collision group and a
        /// paint tube per paint pickup. The map's top-left corner is at this object, rows go down.
        /// </summary>
        public void Import()
        {
            // Children are destroyed from the last index down, because each removal shifts the
            // indices after it. DestroyImmediate is used because Destroy is not allowed in edit
            // mode.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(transform.GetChild(i).gameObject);
            }

            TilemapData data = new TilemapLoaderXML().Load(tilemapAsset);
            mapWidth = data.width;
            mapHeight = data.height;
            minWaterLevel = data.minWaterLevel;
            maxTerrainHeight = data.maxTerrainHeight;

            // A 64-pixel tile at 100 pixels per unit is 0.64 world units.
            float tileSizeX = TileWidth / PixelsPerUnit;
            float tileSizeY = TileHeight / PixelsPerUnit;

            foreach (TilemapLayer layer in data.layers)
            {
                ImportLayer(layer, tileSizeX, tileSizeY);
            }

            foreach (CollisionLayer collisionLayer in data.collisionLayers)
            {
                GameObject group = NewChild(collisionLayer.name, transform);
                group.layer = LayerMask.NameToLayer(collisionLayer.physicsLayer);
                foreach (Rect rect in collisionLayer.colliders)
                {
                    BoxCollider2D box = group.AddComponent<BoxCollider2D>();
                    // Rect values are in tiles, with y growing downward. The offset is the rect
                    // center scaled to world units, with y negated. Rect (2, 3, 4, 1) with
                    // 0.64-unit tiles gives offset (2.56, -2.24) and size (2.56, 0.64).
                    box.offset = new Vector2((rect.x + rect.width * 0.5f) * tileSizeX, -(rect.y + rect.height * 0.5f) * tileSizeY);
                    box.size = new Vector2(rect.width * tileSizeX, rect.height * tileSizeY);
                    box.sharedMaterial = physicsMaterial;
                }
            }

            foreach (Rect rect in data.paintTubes)
            {
                // The tube's top-left corner sits at the pickup object's top-left corner.
                Vector3 position = transform.position + new Vector3(rect.x * tileSizeX + PAINT_TUBE_WIDTH * 0.5f, -rect.y * tileSizeY - PAINT_TUBE_HEIGHT * 0.5f, 0f);
                // For rect x 5, y 2 with 0.64-unit tiles, the position is (3.52, -1.92) from this
                // object.
                GameObject tube = Instantiate(PaintTubePrefab, position, Quaternion.identity);
                tube.transform.SetParent(transform);
            }
        }

        /// <summary>
        /// A quad per tile with the tileset's UVs; a tile id the tileset lacks shows ErrorTile.
        /// Tile ids count from 1 (0 is an empty cell), tileset indices from 0.
        /// </summary>
        private void ImportLayer(TilemapLayer layer, float tileSizeX, float tileSizeY)
        {
            GameObject layerObject = NewChild(layer.name, transform);
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> triangles = new List<int>();
            // Ids past this count have no tile in the tileset and get the error sprite instead.
            int tileCount = tileset.Rows * tileset.Columns;

            for (int i = 0; i < layer.tiles.Length; i++)
            {
                int tileIndex = (int)layer.tiles[i] - 1;
                if (tileIndex < 0)
                {
                    continue;
                }

                // Tiles are row-major with layer.width columns. With width 10, index 23 is column
                // 3, row 2, so the tile's top-left corner is 3 tile widths right and 2 tile
                // heights down.
                float x = (i % layer.width) * tileSizeX;
                float y = -(i / layer.width) * tileSizeY;
                if (tileIndex >= tileCount)
                {
                    // The error sprite is a child centered in the cell and sorted like the layer;
                    // it adds no vertices to the mesh.
                    GameObject errorObject = NewChild("error_tile", layerObject.transform);
                    errorObject.transform.localPosition = new Vector3(x + tileSizeX * 0.5f, y - tileSizeY * 0.5f, 0f);
                    SpriteRenderer errorRenderer = errorObject.AddComponent<SpriteRenderer>();
                    errorRenderer.sprite = ErrorTile;
                    errorRenderer.sortingLayerName = layer.sortingLayer;
                    errorRenderer.sortingOrder = layer.sortingOrder;
                    continue;
                }

                // Index of this quad's first vertex. Corners are added top-left, top-right,
                // bottom-right, bottom-left, matching corner numbers 0 to 3.
                int first = vertices.Count;
                vertices.Add(new Vector3(x, y, 0f));
                vertices.Add(new Vector3(x + tileSizeX, y, 0f));
                vertices.Add(new Vector3(x + tileSizeX, y - tileSizeY, 0f));
                vertices.Add(new Vector3(x, y - tileSizeY, 0f));
                for (int vertex = 0; vertex < 4; vertex++)
                {
                    // Each corner takes the UV of the tile corner the flips bring there: vertical
                    // swaps top and bottom, horizontal left and right, diagonal (applied first by
                    // Tiled, so undone last) the top-right and bottom-left.
                    int corner = (layer.flip[i] & TilemapLayer.VERTICAL_FILP_FLAG) != 0 ? 3 - vertex : vertex;
                    corner = (layer.flip[i] & TilemapLayer.HORIZONTAL_FLIP_FLAG) != 0 ? corner ^ 1 : corner;
                    // Example: horizontal and diagonal flags on vertex 0 give 0, then 0 ^ 1 = 1,
                    // then 4 - 1 = 3, so the top-left vertex takes the bottom-left UV.
                    corner = (layer.flip[i] & TilemapLayer.DIAGONAL_FLIP_FLAG) != 0 && corner % 2 == 1 ? 4 - corner : corner;
                    uvs.Add(tileset.GetUV(tileIndex, corner));
                }
                // Two triangles, 0-1-2 and 0-2-3, both clockwise when seen from a camera looking
                // along +z.
                triangles.AddRange(new[] { first, first + 1, first + 2, first, first + 2, first + 3 });
            }

            // A layer with no drawn tiles still gets a TilemapMesh, with empty arrays.
            TilemapMesh tilemapMesh = layerObject.AddComponent<TilemapMesh>();
            tilemapMesh.SetMaterial(tileset.MaterialTemplate);
            tilemapMesh.SetTexture(tileset.Texture);
            tilemapMesh.SetVertices(vertices.ToArray());
            tilemapMesh.SetUV(uvs.ToArray());
            tilemapMesh.SetTriangles(triangles.ToArray());
            tilemapMesh.SetSortingLayer(layer.sortingLayer);
            tilemapMesh.SetSortingOrder(layer.sortingOrder);
            tilemapMesh.GenerateMesh();
        }

        /// <summary>
        /// With worldPositionStays false the child keeps a zero local position, so it sits at the
        /// parent's origin.
        /// </summary>
        private static GameObject NewChild(string name, Transform parent)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent, false);
            return child;
        }
    }
}
