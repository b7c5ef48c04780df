/*
 * Integer grid point. The float constructor truncates toward zero, so -1.7 becomes -1.
 */
using UnityEngine;

namespace PathFinding
{
    public struct Point
    {
        public int x;
        public int y;

        public Point(float x, float y)
        {
            this.x = (int)x;
            this.y = (int)y;
        }
    }
}
