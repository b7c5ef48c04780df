/*
 * Plain container for one parsed tilemap. TilemapLoaderXML.Load returns it, and
 * TilemapImporter.Import reads its layers, collision layers, paint tube rectangles (in tile units)
 * and map values. The constructor starts with empty lists and zero sizes.
 */
using System.Collections.Generic;
using UnityEngine;


namespace MapEditor
{
    public class TilemapData
    {
        public List<TilemapLayer> layers;
        public List<CollisionLayer> collisionLayers;
        public List<Rect> paintTubes;
        public int width;
        public int height;
        public int tileWidth;
        public int tileHeight;

        public int minWaterLevel;
        public int maxTerrainHeight;

        public TilemapData()
        {
            layers = new List<TilemapLayer>();
            collisionLayers = new List<CollisionLayer>();
            paintTubes = new List<Rect>();
            width = 0;
            height = 0;
            tileWidth = 0;
            tileHeight = 0;
            minWaterLevel = 0;
        }
    }
}
