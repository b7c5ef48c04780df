// Stand-in of the Unity engine: Rect.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// A 2D rectangle given by its position (x, y: the minimum corner) and its width and height.
    /// Serializes to JSON as {"x":..,"y":..,"width":..,"height":..}.
    /// </summary>
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        public float x;
        public float y;
        public float width;
        public float height;

        [JsonConstructor]
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        [JsonIgnore]
        public Vector2 size
        {
            get { return new Vector2(width, height); }
        }

        [JsonIgnore]
        public Vector2 center
        {
            get { return new Vector2(x + width / 2f, y + height / 2f); }
        }

        [JsonIgnore]
        public float xMin
        {
            // xMin, yMin, xMax and yMax are read-only here. In Unity each has a setter that moves
            // that edge.
            get { return Math.Min(x, x + width); }
        }

        [JsonIgnore]
        public float yMin
        {
            get { return Math.Min(y, y + height); }
        }

        [JsonIgnore]
        public float xMax
        {
            get { return Math.Max(x, x + width); }
        }

        [JsonIgnore]
        public float yMax
        {
            get { return Math.Max(y, y + height); }
        }

        /// <summary>True when the point is inside (min edges included, max edges excluded).</summary>
        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public static bool operator ==(Rect a, Rect b)
        {
            return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
        }

        public static bool operator !=(Rect a, Rect b) { return !(a == b); }

        public bool Equals(Rect other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height);
        }

        public override bool Equals(object other) { return other is Rect r && Equals(r); }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }
}
