/*
 * Parses a TMX-style XML map into a TilemapData: map size, tile size, map properties, tile layers
 * and object groups. Load reads the root attributes and properties, then passes layer nodes to
 * ParseTiles and object groups to ParseObjectGroups, which add tile layers, collision layers and
 * paint-tube rectangles to the same data object. Unparsable numbers fall back to defaults in the
 * Parse helpers. A missing attribute throws instead; Load catches the exception and empties the
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace MapEditor
{
	/// <summary>
	/// A class for parsing tilemap data saved as XML.
	/// </summary>
	public class TilemapLoaderXML : ITilemapLoader
	{
		public TilemapLoaderXML()
		{
		}

		///<summary>Load the tilemap from the text asset.</summary>
		///<remarks>The expected format for the tilemap XML is as follows:
		///
		/// <?xml version="1.0" encoding="UTF-8"?>
		/// <map version="1.10" orientation="orthogonal" width="320" height="320" tilewidth="16" tileheight="16">
		/// <properties>
		///	<property name="sortingLayer" value="Map0" />
		/// </properties>
		/// <tileset firstgid="1" source="Maps/Tilesets/MyTileset.xml" />
		/// <layer name="bottom" width="320" height="320">
		/// <data encoding="csv">
		/// 12292,12292,12292,12292
		/// 12292,12292,12292,12292
		/// 12292,12292,12292,12292
		/// 12292,12292,12292,12292
		/// </data>
		/// </layer>
		/// </map>
		/// </remarks>
		///<returns>A tilemap data object</returns>
		///<param name="tilemapData">The TMX text asset</param>
		public TilemapData Load( TextAsset tilemapData)
		{
			// Created before the try so a failed parse still returns an object, with its layers,
			// collision layers and paint tubes emptied.
			TilemapData data = new TilemapData();

			try
			{
				// start to parse the XML
				XmlDocument doc = new XmlDocument();
				// With no resolver, external resources named in the XML are not fetched during
				// loading.
				doc.XmlResolver = null;
				doc.LoadXml(tilemapData.text);
				// Map-level properties; only minWaterLevel and maxTerrainHeight are read from
				// them.
				Dictionary<string,string> properties = ParseNodeProperties(doc.DocumentElement);

				// general tilemap parsing
				data.width = ParseInt( doc.DocumentElement.Attributes["width"].InnerText );
				data.height = ParseInt( doc.DocumentElement.Attributes["height"].InnerText );
				data.tileWidth = ParseInt( doc.DocumentElement.Attributes["tilewidth"].InnerText );
				data.tileHeight = ParseInt( doc.DocumentElement.Attributes["tileheight"].InnerText );
				// Defaults: water level 0 and terrain height equal to the map height, replaced
				// below when the properties are present.
				data.minWaterLevel = 0;
				data.maxTerrainHeight = data.height;
				if (properties.ContainsKey("minWaterLevel"))
				{
					// Clamped to at least 0: "-3" gives 0, and text that isn't an integer also
					// gives 0.
					data.minWaterLevel = Mathf.Max(ParseInt(properties["minWaterLevel"]), 0);
				}
				if (properties.ContainsKey("maxTerrainHeight"))
				{
					// Text that isn't an integer falls back to the map height, and the result is
					// at least 1: "0" gives 1.
					data.maxTerrainHeight = Mathf.Max(ParseInt(properties["maxTerrainHeight"], data.height), 1);
				}

				// get all the layers then parse them
				XmlNodeList layerNodes = doc.DocumentElement.SelectNodes("layer");
				ParseTiles( layerNodes, data );

				// get all the collision layers and parse them
				XmlNodeList collisionLayers = doc.DocumentElement.SelectNodes("objectgroup");
				// Runs after the tile size is set above, because collision and paint-tube
				// rectangles are divided by it.
				ParseObjectGroups( collisionLayers, data );
			}
			catch(Exception e)
			{
				// A map that fails partway yields no layers at all, not the ones parsed before the
				// error; scalar fields such as width keep whatever was already set.
				data.layers.Clear();
				data.collisionLayers.Clear();
				data.paintTubes.Clear();
				Debug.LogException(e);
			}

			return data;
		}

		/// <summary>
		/// For each layer node, reads its size, skips names starting with two underscores, splits
		/// the CSV data, and fills parallel tile and flip arrays with one entry per token.
		/// </summary>
		private void ParseTiles( XmlNodeList layerNodes, TilemapData data )
		{
			foreach ( XmlNode node in layerNodes )
			{
				// first extract the tiles frm the layer
				string layerName = node.Attributes["name"].InnerText;

				// Read before the underscore check, so even a skipped layer needs width and height
				// attributes; otherwise the access throws and Load discards every layer.
				int layerWidth = ParseInt( node.Attributes["width"].InnerText );
				int layerHeight = ParseInt( node.Attributes["height"].InnerText );

				// skip layers that start with __ (underscore)
				if ( layerName.StartsWith( "__" ) )
					continue;

				XmlNode layerData = node.SelectSingleNode( "data" );
				Dictionary<string, string> properties = ParseNodeProperties( node );

				// split the string apart
				string[] tokens = layerData.InnerText.Split( new char[] { ' ', ',', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries );

				// make sure there are the correct number of tokens
				if ( tokens.Length != layerWidth * layerHeight )
				{
					Debug.LogErrorFormat( "Can't parse layer '{0}'! The number of tiles doesn't match the size of the layer.", layerName );
					continue;
				}

				TilemapLayer layer = new TilemapLayer();
				layer.name = layerName;
				layer.width = layerWidth;
				layer.height = layerHeight;
				layer.tiles = new uint[tokens.Length];
				layer.flip = new uint[tokens.Length];
				if (properties.ContainsKey("sortingLayer"))
				{
					layer.sortingLayer = properties["sortingLayer"];
				}
				if (properties.ContainsKey("sortingOrder"))
				{
					layer.sortingOrder = ParseInt(properties["sortingOrder"]);
				}

				for ( int i = 0; i < tokens.Length; i++ )
				{
					uint tile;
					uint flip;
					ParseTile( tokens[i], out tile, out flip );
					layer.tiles[i] = tile;
					layer.flip[i] = flip;
				}

				if ( layer != null )
				{
					data.layers.Add( layer );
				}
			}
		}

		/// <summary>
		/// Reads name/value pairs from the node's properties child. For a duplicate name the first
		/// one wins. A node without properties gives an empty dictionary.
		/// </summary>
		private Dictionary<string,string> ParseNodeProperties( XmlNode layerNode )
		{
			Dictionary<string,string> properties = new Dictionary<string, string>();
			XmlNode propertiesNode = layerNode.SelectSingleNode( "properties" );
			if ( propertiesNode != null )
			{
				foreach ( XmlNode propertyNode in propertiesNode )
				{
					string key = propertyNode.Attributes["name"].InnerText;
					string val = propertyNode.Attributes["value"].InnerText;
					if ( !properties.ContainsKey( key ) )
						properties.Add( key, val );
				}
			}
			return properties;
		}

		/// <summary>
		/// Matching is a case-insensitive prefix test: "Collision_walls" becomes a collision layer
		/// and "paint_pickup_1" a paint-tube group. Unnamed groups are skipped, and named groups
		/// matching neither prefix are ignored.
		/// </summary>
		private void ParseObjectGroups( XmlNodeList objectGroups, TilemapData data )
		{
			foreach ( XmlNode layerNode in objectGroups )
			{
				if ( layerNode.Attributes["name"] == null )
					continue;

				//handle the collision layer
				////A collision layer is an object group where the name begins with "collision".
				if ( layerNode.Attributes["name"].InnerText.StartsWith( "collision", StringComparison.InvariantCultureIgnoreCase ) )
				{
					ParseCollisionGroup( layerNode, data );
				}

				//check if this layer is a paintTube layer
				if (layerNode.Attributes["name"].InnerText.StartsWith("paint_pickup", StringComparison.InvariantCultureIgnoreCase))
				{
					ParsePaintTubesGroup (layerNode, data);
				}
			}
		}

		/// <summary>
		/// Converts each object rectangle from pixels to tile units by dividing by the tile size,
		/// with sizes below 1 raised to 1 so nothing is divided by zero. x = 48 with 16-pixel tiles
		/// gives 3.
		/// </summary>
		private void ParseCollisionGroup( XmlNode collisionLayerNode, TilemapData data )
		{
			float tileWidth = Mathf.Max( data.tileWidth, 1 );
			float tileHeight = Mathf.Max( data.tileHeight, 1 );

			CollisionLayer layer = new CollisionLayer();
			Dictionary<string, string> properties = ParseNodeProperties( collisionLayerNode );

			layer.name = collisionLayerNode.Attributes["name"].InnerText;
			if ( properties.ContainsKey( "physicsLayer" ) )
			{
				layer.physicsLayer = properties["physicsLayer"];
			}
			if ( properties.ContainsKey( "isWater" ) )
			{
				layer.isWater = ParseBool( properties["isWater"] );
			}

			foreach ( XmlNode colliderNode in collisionLayerNode )
			{
				// Objects without width or height attributes are skipped; an included object must
				// still have x and y, or the access throws.
				if ( colliderNode.Name != "object" || colliderNode.Attributes["width"] == null || colliderNode.Attributes["height"] == null )
					continue;

				Rect collisionRect = new Rect();
				collisionRect.x = ParseFloat( colliderNode.Attributes["x"].InnerText ) / tileWidth;
				// y is scaled without being flipped, so it stays in the file's own y direction.
				collisionRect.y = ParseFloat( colliderNode.Attributes["y"].InnerText ) / tileHeight;
				collisionRect.width = ParseFloat( colliderNode.Attributes["width"].InnerText ) / tileWidth;
				collisionRect.height = ParseFloat( colliderNode.Attributes["height"].InnerText ) / tileHeight;
				layer.colliders.Add( collisionRect );
			}

			// Added even when no object qualified, giving a collision layer with no colliders.
			data.collisionLayers.Add( layer );
		}

		/// <summary>
		/// Same pixel-to-tile conversion as collision groups, but the rectangles go into the single
		/// paintTubes list with no group name or properties.
		/// </summary>
		private void ParsePaintTubesGroup (XmlNode paintPickupLayerNode, TilemapData data)
		{
			float tileWidth = Mathf.Max (data.tileWidth, 1);
			float tileHeight = Mathf.Max (data.tileHeight, 1);

			foreach (XmlNode tubeNode in paintPickupLayerNode)
			{
				if (tubeNode.Name != "object" || tubeNode.Attributes["width"] == null || tubeNode.Attributes["height"] == null)
					continue;

				Rect tileRect = new Rect ();
				tileRect.x = ParseFloat (tubeNode.Attributes ["x"].InnerText) / tileWidth;
				tileRect.y = ParseFloat (tubeNode.Attributes ["y"].InnerText) / tileHeight;
				tileRect.width = ParseFloat (tubeNode.Attributes ["width"].InnerText) / tileWidth;
				tileRect.height = ParseFloat (tubeNode.Attributes ["height"].InnerText) / tileHeight;
				data.paintTubes.Add (tileRect);
			}
		}

		/// <summary>
		/// Splits a raw tile value: any of the three TilemapLayer flip flags set in it are copied
		/// into flip, and tile keeps the low 29 bits (536870911 is 2^29 - 1). Text that isn't an
		/// unsigned integer, such as "-1" or "abc", leaves both 0.
		/// </summary>
		private void ParseTile( string str, out uint tile, out uint flip )
		{
			//Reference
			//https://stackoverflow.com/questions/903817/integer-to-binary-string

			flip = 0;
			tile = 0;

			uint outUint;
			if ( uint.TryParse( str, out outUint ) )
			{
				flip = 0;
				if ((outUint & TilemapLayer.HORIZONTAL_FLIP_FLAG) != 0)
				{
					flip = flip | TilemapLayer.HORIZONTAL_FLIP_FLAG;
				}
				if ((outUint & TilemapLayer.VERTICAL_FILP_FLAG) != 0)
				{
					flip = flip | TilemapLayer.VERTICAL_FILP_FLAG;
				}
				if ((outUint & TilemapLayer.DIAGONAL_FLIP_FLAG) != 0)
				{
					flip = flip | TilemapLayer.DIAGONAL_FLIP_FLAG;
				}
				tile = outUint & 536870911;
			}
		}

		/// <summary>
		/// Returns def for null, empty or non-integer text; "12.5" gives def.
		/// </summary>
		private int ParseInt( string str, int def = 0 )
		{
			int outInt;
			if ( !int.TryParse( str, out outInt ) )
				outInt = def;
			return outInt;
		}

		/// <summary>
		/// Splits on semicolons and ignores empty entries, so "0;;x" gives {0, def}.
		/// </summary>
		private int[] ParseIntArray( string str, int def = 0 )
		{
			//sample input/output
			//input: "0;1"
			//output: int[2] {0,1}
			string[] tokens = str.Split( new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries );
			int[] nums = new int[tokens.Length];
			for (int i = 0; i < tokens.Length; i++)
			{
				int outInt;
				if ( !int.TryParse( tokens[i], out outInt ) )
				{
					outInt = def;
				}
				nums[i] = outInt;
			}
			return nums;
		}

		private float ParseFloat( string str, float def = 0.0f )
		{
			float outFloat;
			// Invariant culture makes "1.5" parse the same on every device locale, including those
			// using a comma as the decimal mark.
			if ( !float.TryParse( str, NumberStyles.Float, CultureInfo.InvariantCulture, out outFloat ) )
				outFloat = def;
			return outFloat;
		}

		/// <summary>
		/// Accepts "true" or "false" in any letter case; "1" or "yes" gives def.
		/// </summary>
		private bool ParseBool( string str, bool def = false )
		{
			bool outBool;
			if ( !bool.TryParse( str, out outBool ) )
				outBool = def;
			return outBool;
		}
	}
}
