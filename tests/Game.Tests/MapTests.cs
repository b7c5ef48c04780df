/*
 * Checks that the level map importer turns a TMX map into ground meshes, colliders and paint-tube
 * pickups, and that it fails cleanly on bad input. Most tests first start a level so a real
 * importer exists. They then either read what it built, or write new TMX text into its private
 * tilemapAsset field and call Import again. The loader tests call TilemapLoaderXML.Load directly
 * and read the returned data without building any objects. The Engine collection makes xUnit run
 * these tests one after another with every other class in that collection, because they share one
 * engine host.
 */
using System.Globalization;
using System.Linq;
using MapEditor;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class MapTests
{
    /// <summary>
    /// Reuses the level start from LevelObjectTests and takes the importer from the scene object
    /// named Map; GameObject.Find returns null when no such active object exists, so a failed start
    /// surfaces here as a NullReferenceException.
    /// </summary>
    private static TilemapImporter StartLevel()
    {
        LevelObjectTests.StartLevel();
        return GameObject.Find("Map").GetComponent<TilemapImporter>();
    }

    [Fact]
    public void ShippedMapBecomesTileMeshesCollidersAndPaintTubes()
    {
        var map = StartLevel();
        // The asserted child order pins the order in which the importer adds objects: the ground
        // tile layer, the two collision groups, then the cloned pickup.
        Assert.Equal(new[] { "ground", "collision", "collision_water", "GenericPaintTube(Clone)" }, map.transform.Cast<Transform>().Select(t => t.name));
        // These four values and the mesh counts below are tied to the shipped map and must change
        // together whenever it is edited.
        Assert.Equal((8, 4, 1, 3), (map.MapWidth, map.MapHeight, map.MinWaterLevel, map.MaxTerrainHeight));

        var ground = map.transform.Find("ground");
        Mesh mesh = ground.GetComponent<MeshFilter>().sharedMesh;
        // Each tile is one quad of 4 vertices and 2 triangles (6 indices), so 12 tiles give 48
        // vertices and 72 indices.
        Assert.Equal(12 * 4, mesh.vertices.Length);
        Assert.Equal(12 * 6, mesh.triangles.Length);
        // Tile 1 is the tileset's top-left cell, at row 2 of the map.
        Assert.Equal(new Vector3(0f, -2f, 0f), mesh.vertices[0]);
        // UVs are in tileset space: 8 tiles in 4 columns and 2 rows give each cell a quarter of
        // the width and half of the height, so the top-left cell runs from (0,1) at vertex 0 to
        // (0.25,0.5) at vertex 2.
        Assert.Equal(new Vector2(0f, 1f), mesh.uv[0]);
        Assert.Equal(new Vector2(0.25f, 0.5f), mesh.uv[2]);
        var renderer = ground.GetComponent<MeshRenderer>();
        Assert.Equal(("Map0", 2), (renderer.sortingLayerName, renderer.sortingOrder));
        Assert.Equal(64, renderer.sharedMaterial.mainTexture.width);
        // Tile 9 is past the 8 tiles of the tileset.
        Assert.Equal("error_tile", ground.Find("error_tile").GetComponent<SpriteRenderer>().sprite.name);

        var floor = map.transform.Find("collision").GetComponents<BoxCollider2D>();
        Assert.Equal(2, floor.Length);
        // Collider offsets are in world units, with y going down from the map's top: the first
        // floor box spans all 8 tiles and is one tile high, centred at y -3.5, which is the bottom
        // row of the 4-row map.
        Assert.Equal((new Vector2(4f, -3.5f), new Vector2(8f, 1f)), (floor[0].offset, floor[0].size));
        Assert.Equal("Ground", floor[0].sharedMaterial.name);
        Assert.Equal(LayerMask.NameToLayer("Water"), map.transform.Find("collision_water").gameObject.layer);
        // The tube position is compared within 1e-4 units rather than exactly, so float rounding
        // in the pixel-to-unit conversion cannot fail the check.
        Assert.True((new Vector3(-11.68f, 2.36f, 0f) - map.transform.Find("GenericPaintTube(Clone)").position).magnitude < 1e-4f);

        // The tube is the GenericPaintTube pickup: touched by the player, it pays out its paint.
        var tube = map.transform.Find("GenericPaintTube(Clone)");
        Assert.NotNull(tube.GetComponent<GenericPaintTube>());
        var paint = GameContext.Instance.PlayerState.PaintMeter;
        int before = paint.CurrentPaint;
        GameContext.Instance.PlayerController.transform.position = tube.position;
        EngineHost.Step(2);
        Assert.Equal(before + 3, paint.CurrentPaint);
        Assert.False(tube.GetChild(0).gameObject.activeSelf);

        // A tube of the `import` command comes back once its time is up and the player has gone.
        LevelObjectCommands.Run(new[] { "import", "level_map.tmx" });
        // The tube is looked up again after the import rather than reusing the earlier Transform.
        tube = map.transform.Find("GenericPaintTube(Clone)");
        GameContext.Instance.PlayerController.transform.position = tube.position;
        EngineHost.Step(2);
        Assert.False(tube.GetChild(0).gameObject.activeSelf);
        GameContext.Instance.PlayerController.transform.position = Vector3.zero;
        // 5.5 seconds of engine time must outlast the tube's respawn delay for its first child to
        // be active again.
        EngineHost.RunFor(5.5f);
        Assert.True(tube.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void UnreadableMapGivesAnEmptyMapAndLogsTheError()
    {
        var map = StartLevel();
        // The private field is overwritten with text that stops in the middle of a tag, so XML
        // parsing throws.
        EngineHost.SetField(map, "tilemapAsset", new TextAsset("<map width='2'"));
        map.Import();
        EngineHost.Step();
        // The parse failure is logged rather than thrown to the caller, and the map is left with
        // no children and zero width instead of the previous level's objects.
        Assert.Equal(0, map.transform.childCount);
        Assert.Equal(0, map.MapWidth);
        Assert.Contains(EngineHost.Log, line => line.Contains("XmlException"));

        // A missing file is no asset to the game: its loader logs the failed read as well.
        Assert.DoesNotContain(EngineHost.Log, line => line.Contains("NullReferenceException"));
        // The earlier parse error logged no NullReferenceException, so the one found afterwards
        // comes from the missing file; Run still returns true even though the read failed.
        Assert.True(LevelObjectCommands.Run(new[] { "import", "nosuch.tmx" }));
        Assert.Null(map.TilemapAsset);
        Assert.Contains(EngineHost.Log, line => line.Contains("NullReferenceException"));
    }

    [Fact]
    public void MapThatFailsAfterItsPaintTubesIsEmptyToo()
    {
        var map = StartLevel();
        // The paint_pickup group parses before the collision group, whose object has no x or y;
        // the later failure must also remove the tube that was already created.
        EngineHost.SetField(map, "tilemapAsset", new TextAsset(
            "<map width='2' height='1' tilewidth='16' tileheight='16'>" +
            "<objectgroup name='paint_pickup'><object x='0' y='0' width='16' height='16'/></objectgroup>" +
            "<objectgroup name='collision'><object width='16' height='16'/></objectgroup></map>"));
        map.Import();
        Assert.Equal(0, map.transform.childCount);
    }

    [Fact]
    public void DecimalPositionsReadTheSameWhereTheLocaleUsesACommaForDecimals()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so parsing with the current culture would misread
        // 8.5; the finally block restores the culture, which later tests on this thread would
        // otherwise inherit.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var data = new TilemapLoaderXML().Load(new TextAsset(
                "<map width='2' height='1' tilewidth='16' tileheight='16'>" +
                "<objectgroup name='paint_pickup'><object x='8.5' y='4' width='16' height='16'/></objectgroup></map>"));
            // Object positions are divided by the tile width to convert pixels to tiles: 8.5 / 16
            // = 0.53125.
            Assert.Equal(8.5f / 16f, Assert.Single(data.paintTubes).x);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void FlippedTilesGetFlippedUVs()
    {
        var map = StartLevel();
        // Tile 1 flipped horizontally, vertically and diagonally; its UVs run TL (0,1), TR (0.25,1), BR (0.25,0.5), BL (0,0.5).
        EngineHost.SetField(map, "tilemapAsset", new TextAsset(
            "<map width='3' height='1' tilewidth='16' tileheight='16'>" +
            "<layer name='ground' width='3' height='1'><data>2147483649,1073741825,536870913</data></layer></map>"));
        map.Import();
        // Each tile owns four UVs in the order TL, TR, BR, BL. Horizontal flip moves TR's (0.25,1)
        // to TL at uv[0]; vertical flip puts BL's (0,0.5) at tile 1's TL, uv[4]; the diagonal flip
        // swaps TR with BL, giving (0,0.5) at tile 2's TR, uv[9].
        Vector2[] uv = map.transform.Find("ground").GetComponent<MeshFilter>().sharedMesh.uv;
        Assert.Equal(new Vector2(0.25f, 1f), uv[0]);
        Assert.Equal(new Vector2(0f, 0.5f), uv[4]);
        Assert.Equal(new Vector2(0f, 0.5f), uv[9]);
    }

    [Fact]
    public void LayerOfTheWrongSizeIsSkippedWithAnError()
    {
        var data = new TilemapLoaderXML().Load(new TextAsset(
            "<map width='2' height='1' tilewidth='16' tileheight='16'>" +
            "<layer name='short' width='2' height='1'><data>1</data></layer>" +
            "<layer name='ok' width='2' height='1'><data>2147483650,3</data></layer></map>"));
        // The short layer holds one value for a 2x1 layer, so it is dropped with a logged error
        // and loading goes on with the next layer.
        Assert.Equal("ok", Assert.Single(data.layers).name);
        Assert.Equal(new uint[] { 2, 3 }, data.layers[0].tiles);
        // The flag bit is split off from the tile id: 2147483650 is stored as tile 2, with
        // HORIZONTAL_FLIP_FLAG in flip[0].
        Assert.Equal(TilemapLayer.HORIZONTAL_FLIP_FLAG, data.layers[0].flip[0]);
        Assert.Contains(EngineHost.Log, line => line.Contains("Can't parse layer 'short'"));
    }
}
