/*
 * Represents one grid cell for path finding, with a world-space center, integer grid coordinates,
 * a ground or platform type and an adjustable offset. Equality, hashing and the == operator are
 * all built on the grid coordinates alone, so two tiles at the same x and y match even when their
 * centers differ.
 */
using System;
using UnityEngine;

namespace PathFinding{
	public class Tile : IEquatable<Tile>{

		public enum TileType {Ground, Platform};

		Vector2 center;
		Point position;
		TileType type;
		Vector2 offset = Vector2.zero;

		public Tile(Vector2 c, int x, int y){
			this.center = c;
			this.position.x = x;
			this.position.y = y;
		}

		public Tile(){}

		public Vector2 Center{
			get{return center;}
		}
		public Point Position{
			get{return position;}
		}
		public TileType Type{
			get{return type;}
			set{this.type = value;}
		}
		public Vector2 Offset{
			get{return offset;}
			set{this.offset = value;}
		}


		public override bool Equals(System.Object other) {
			if(other == null){return false;}
			
			Tile t = other as Tile;
			if(t == null){return false;}
			return this.position.Equals(t.position);
		}
		public bool Equals(Tile other) {
			if(other == null){return false;}
			return this.position.Equals(other.position);
		}
		public override int GetHashCode() {
			// XOR of the coordinates, so (1,2) and (2,1) both hash to 3; Equals still tells them
			// apart.
			return this.position.x ^ this.position.y;
		}
		
		public static bool operator == (Tile a, Tile b) {
			// If both are null, or both are same instance, return true.
			if (System.Object.ReferenceEquals(a, b)) {
				return true;
			}
			
			// If one is null, but not both, return false.
			if (((object)a == null) || ((object)b == null)) {
				return false;
			}

			// Compares x and y field by field, whereas Equals delegates to Point.Equals.
			return a.position.x == b.position.x && a.position.y == b.position.y;
		}
		
		public static bool operator != (Tile a, Tile b) {
			return !(a == b);
		}
	}
}
