/*
 * Holds a tileset's material template, texture and grid layout, and works out texture coordinates
 * for a tile's four corners from its index. Tiles are numbered row by row from the top-left of the
 * texture, with a border around the grid and spacing between tiles, all in pixels. IsValid checks
 * only that the material template and texture are set.
 */
using UnityEngine;

namespace MapEditor
{
	/// <summary>
	/// A ScriptableObject for storing Tileset data.
	/// </summary>
	/// <remarks>
	/// http://forum.unity3d.com/threads/editor-script-to-create-a-scriptableobject-asset.337738/
	///
	/// Right-click in the project window to create asset.
	/// </remarks>
	[CreateAssetMenu( menuName="Map Editor/Tileset" )]
	public class Tileset : ScriptableObject
	{
		[SerializeField] private Material materialTemplate;
		[SerializeField] private Texture2D texture;
		[SerializeField] private int tileWidth;
		[SerializeField] private int tileHeight;
		[SerializeField] private int border;
		[SerializeField] private int spacing;
		[SerializeField] private int rows;
		[SerializeField] private int columns;
		[SerializeField] private float pixelsPerUnit = 100;

		public Material MaterialTemplate
		{
			get { return materialTemplate; }
		}

		public Texture2D Texture
		{
			get { return texture; }
		}

		public int TileWidth
		{
			get { return tileWidth; }
		}

		public int TileHeight
		{
			get { return tileHeight; }
		}

		public float PixelsPerUnit
		{
			get { return pixelsPerUnit; }
		}

		public int Rows
		{
			get { return rows; }
		}

		public int Columns
		{
			get { return columns; }
		}

		public bool IsValid
		{
			get { return materialTemplate != null && texture != null; }
		}

		/// <summary>
		/// col is index % columns and row is index / columns, so columns must be non-zero. Corners
		/// 0 to 3 run top-left, top-right, bottom-right, bottom-left. V is 1 minus the pixel offset
		/// over the height because texture V rises from the bottom. With 16-pixel tiles, border 1,
		/// spacing 2, 8 columns and a 128x128 texture, index 9 is col 1, row 1, and corner 0 is
		/// (19/128, 1 - 19/128). A missing texture or a vertex index outside 0 to 3 gives
		/// Vector2.zero.
		/// </summary>
		public Vector2 GetUV( int tileIndex, int vertexIndex )
		{
			if( texture != null )
			{
				int col = tileIndex % columns;
				int row = tileIndex / columns;

				float textureWidth = texture.width;
				float textureHeight = texture.height;
				switch( vertexIndex )
				{
					case 0:
						return new Vector2( ( border + ( col * tileWidth ) + ( col * spacing ) ) / textureWidth, 1 - ( ( border + ( row * tileHeight ) + ( row * spacing ) ) / textureHeight ) );
					case 1:
						return new Vector2( ( border + ( ( col + 1 ) * tileWidth ) + ( col * spacing ) ) / textureWidth, 1 - ( ( border + ( ( row + 0 ) * tileHeight ) + ( row * spacing ) ) / textureHeight ) );
					case 2:
						return new Vector2( ( border + ( ( col + 1 ) * tileWidth ) + ( col * spacing ) ) / textureWidth, 1 - ( ( border + ( ( row + 1 ) * tileHeight ) + ( row * spacing ) ) / textureHeight ) );
					case 3:
						return new Vector2( ( border + ( ( col + 0 ) * tileWidth ) + ( col * spacing ) ) / textureWidth, 1 - ( ( border + ( ( row + 1 ) * tileHeight ) + ( row * spacing ) ) / textureHeight ) );
				}
			}
			return Vector2.zero;
		}
	}
}
