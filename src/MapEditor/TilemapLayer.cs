/*
 * Data classes for one tile layer and one collision layer of a parsed tilemap, read by
 * TilemapImporter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MapEditor
{
    public class TilemapLayer
    {
        public const uint HORIZONTAL_FLIP_FLAG = 0x80000000;    // 31st bit
        public const uint VERTICAL_FILP_FLAG = 0x40000000;      // 30th bit
        public const uint DIAGONAL_FLIP_FLAG = 0x20000000;      // 29th bit

        public string name;
        public string sortingLayer;
        public int sortingOrder;
        public int width;
        public int height;
        /// <summary>
        /// Row-major tile ids, layer.width per row; 0 is an empty cell and ids count from 1.
        /// </summary>
        public uint[] tiles;
        /// <summary>
        /// Flip bits per cell, indexed like tiles and tested against the three flag constants.
        /// </summary>
        public uint[] flip;

        public TilemapLayer()
        {
            name = string.Empty;
            sortingLayer = "Default";
            sortingOrder = 0;
            width = 0;
            height = 0;

            tiles = new uint[0];
            flip = new uint[0];
        }
    }

    public class CollisionLayer
    {
        public string name;
        public string physicsLayer;
        public bool isWater;
        /// <summary>
        /// Rectangles in tile units with y growing downward; each one becomes a BoxCollider2D.
        /// </summary>
        public List<Rect> colliders;

        public CollisionLayer()
        {
            name = "collision";

            physicsLayer = "Default";
            isWater = false;
            colliders = new List<Rect>();
        }
    }
}
