using System;
using System.IO;
using System.Text;
using System.Xml;
using MapEditor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level objects of the first level (the map imported from a Tiled file, colour-mask settings,
/// paint streams, a switch, a tipping platform, rotating obstacles, an obstacle path and the
/// extras: FPS display, tool tip, text from a file) and the player-setup scene's colour mask,
/// camera effects and ghost recorder. Text assets come from the files under Data/, built into the
/// program.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Adds the level objects to the scene being built.
    /// </summary>
    public static void BuildLevelObjects()
    {
        BuildMap("level_map.tmx");
        BuildHazards();
        var settings = new GameObject("ColorMaskSettings").AddComponent<ColorMaskSettings>();
        EngineHost.SetField(settings, "levelBottomLeft", new Vector2(-14f, -10f));
        EngineHost.SetField(settings, "levelTopRight", new Vector2(60f, 10f));

        var spinner = new GameObject("Spinner").AddComponent<RotatingObstacleBasic>();
        EngineHost.SetField(spinner, "spinSpeed", 90f);
        EngineHost.SetField(spinner, "spinDirection", SpinDirection.Clockwise);

        var swinger = new GameObject("Swinger").AddComponent<RotatingObstacleWithCurve>();
        EngineHost.SetField(swinger, "motionCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0.25f), new Keyframe(2f, 0f)));

        var a = Waypoint("WaypointA", new Vector3(0f, 0f, 0f));
        var b = Waypoint("WaypointB", new Vector3(4f, 0f, 0f));
        var c = Waypoint("WaypointC", new Vector3(4f, 3f, 0f));
        Link(a, b, null);
        Link(b, c, a);
        Link(c, null, b);
        var path = new GameObject("SawPath").AddComponent<ObstaclePath>();
        EngineHost.SetField(path, "startWaypoint", a);
        EngineHost.SetField(path, "pingPong", true);

        var fps = new GameObject("FpsDisplay").AddComponent<DebugDisplay>();
        EngineHost.SetField(fps, "label", UIText("FpsLabel", fps.transform, string.Empty));

        var tip = new GameObject("ToolTip").AddComponent<ToolTip>();
        EngineHost.SetField(tip, "toolTip", UIText("ToolTipText", tip.transform, string.Empty));
        EngineHost.SetField(tip, "textAsset", DataAsset("tooltips.xml"));

        var about = new GameObject("AboutText").AddComponent<LoadUITextFromFile>();
        EngineHost.SetField(about, "file", DataAsset("about.txt"));
        EngineHost.SetField(about, "uiText", UIText("AboutLabel", about.transform, string.Empty));
    }

    /// <summary>
    /// The player-setup scene's part: the colour-mask camera with its plane and fill, the ink bleed,
    /// grayscale and warm overlay effects of the main camera (and the debug-screen switches), and
    /// the ghost recorder of the player's runs.
    /// </summary>
    public static void AddPlayerSetupObjects(GameContext context)
    {
        var maskObject = new GameObject("ColorMaskCamera");
        maskObject.transform.position = new Vector3(0f, 0f, -10f);
        var maskCamera = maskObject.AddComponent<Camera>();
        maskCamera.orthographic = true;
        maskCamera.aspect = 1.5f;
        var plane = new GameObject("ColorMaskPlane").AddComponent<MeshRenderer>();
        plane.sharedMaterial = new Material(new Shader("ColorMask/Plane")) { name = "ColorMaskPlane" };
        plane.enabled = false;
        var fill = EngineHost.NewPrefab("ColorFill");
        EngineHost.SetField(fill.AddComponent<ColorMaskFill>(), "fillSpeed", 40f);
        var colorMask = maskObject.AddComponent<ColorMask>();
        EngineHost.SetField(colorMask, "renderTextureManager", context.RenderTextureManager);
        EngineHost.SetField(colorMask, "colorFillEffect", fill);
        EngineHost.SetField(colorMask, "colorMaskPlane", plane);
        EngineHost.SetField(colorMask, "texelsPerUnit", 4f);
        context.LevelState.onLevelCleared.AddListener(colorMask.StartColorFillEffect);

        var mainCamera = GameObject.Find("MainCamera");
        var inkBleed = mainCamera.AddComponent<InkBleedEffect>();
        EngineHost.SetField(inkBleed, "inkBleedMaterial", new Material(new Shader("Hidden/InkBleed")));
        EngineHost.SetField(inkBleed, "previousFrameBuffer", new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default));
        var grayscale = mainCamera.AddComponent<Luminosity.ImageEffects.Grayscale>();
        EngineHost.SetField(grayscale, "shader", new Shader("Hidden/Grayscale"));
        EngineHost.SetField(grayscale, "textureRamp", new Texture2D(256, 1) { name = "GrayscaleRamp" });
        var overlay = mainCamera.AddComponent<Luminosity.ImageEffects.ScreenOverlay>();
        EngineHost.SetField(overlay, "shader", new Shader("Hidden/ScreenOverlay"));
        overlay.Color = new Color(1f, 0.9f, 0.7f);
        overlay.Intensity = 0.2f;

        // The debug screen's effect switches.
        var debug = GameObject.Find("GameMenuCanvas").GetComponentInChildren<UIDebugScreen>(true);
        var inkBleedButton = PlayerParts.MenuButton("InkBleedEffectButton", debug, 7, null);
        inkBleedButton.gameObject.AddComponent<Text>();
        inkBleedButton.onClick.AddListener(debug.ToggleInkBleedEffect);
        EngineHost.SetField(debug, "inkBleedEffectButton", inkBleedButton);
        var parallaxButton = PlayerParts.MenuButton("ParallaxEffectButton", debug, 8, null);
        parallaxButton.gameObject.AddComponent<Text>();
        parallaxButton.onClick.AddListener(debug.ToggleParallaxEffect);
        EngineHost.SetField(debug, "parallaxEffectButton", parallaxButton);

        var player = context.PlayerController.gameObject;
        var playerSprite = player.GetComponent<SpriteRenderer>() ?? player.AddComponent<SpriteRenderer>();
        var ghost = new GameObject("Ghost");
        var recorder = new GameObject("GhostRecorder").AddComponent<GhostRecorder>();
        EngineHost.SetField(recorder, "playerRenderers", new[] { playerSprite });
        EngineHost.SetField(recorder, "ghostRenderers", new[] { ghost.AddComponent<SpriteRenderer>() });
        EngineHost.SetField(recorder, "playerTransform", player.transform);
        EngineHost.SetField(recorder, "ghostTransform", ghost.transform);
    }

    /// <summary>
    /// The hazards and switch of the level, east of the yellow blob on the ground (top y 0): a
    /// platform over the player's head (x 38.5 to 41.5, top 2.2) that tips when the player jumps
    /// onto it and stands, a blue paint stream at the player's height (x 45 to 48) toggled on and
    /// off that a wall low enough to jump over cuts short, a red stream (x 51 to 54) that restarts
    /// after it closes, and a switch at x -3 that closes it.
    /// </summary>
    private static void BuildHazards()
    {
        var wall = new GameObject("StreamWall");
        wall.transform.position = new Vector3(47.5f, 0.75f, 0f);
        wall.layer = GroundLayer;
        wall.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 1.5f);
        var toggled = PaintStream("PaintStream", new Vector3(45f, 0.8f, 0f), AttackColor.BLUE, true);
        EngineHost.SetField(toggled.gameObject.AddComponent<AutoTogglePaintStreamAction>(), "onDuration", 3f);
        EngineHost.SetField(toggled.GetComponent<AutoTogglePaintStreamAction>(), "offDuration", 1f);

        var restarting = PaintStream("RestartStream", new Vector3(51f, 0.8f, 0f), AttackColor.RED, true);
        EngineHost.SetField(restarting.gameObject.AddComponent<AutoRestartPaintStreamAction>(), "restartDelay", 2f);

        var switchObject = new GameObject("Switch");
        switchObject.transform.position = new Vector3(-3f, 0.8f, 0f);
        switchObject.AddComponent<BoxCollider2D>().isTrigger = true;
        var stateSwitch = switchObject.AddComponent<ObjectStateSwitch>();
        EngineHost.SetField(stateSwitch, "attackColor", AttackColor.RED);
        EngineHost.SetField(stateSwitch, "spriteRenderer", switchObject.AddComponent<SpriteRenderer>());
        EngineHost.SetField(stateSwitch, "animator", switchObject.AddComponent<Animator>());
        var onActivate = new UnityEngine.Events.UnityEvent();
        onActivate.AddListener(restarting.Close);
        var onDeactivate = new UnityEngine.Events.UnityEvent();
        onDeactivate.AddListener(restarting.Close);
        EngineHost.SetField(stateSwitch, "onActivate", onActivate);
        EngineHost.SetField(stateSwitch, "onDeactivate", onDeactivate);

        var platform = new GameObject("TippingPlatform");
        platform.transform.position = new Vector3(40f, 1.95f, 0f);
        platform.layer = GroundLayer;
        platform.AddComponent<BoxCollider2D>().size = new Vector2(3f, 0.5f);
        var rotating = platform.AddComponent<RotatingPlatform>();
        EngineHost.SetField(rotating, "rotationDelay", 0.5f);
        EngineHost.SetField(rotating, "resetDelay", 1f);
        EngineHost.SetField(rotating, "rotationSpeed", 180f);
    }

    /// <summary>
    /// A paint stream pointing right: nozzle (a trigger the brush closes the stream through), tip,
    /// and three one-unit segments that hurt the player; its animator's clips are played by
    /// PaintStreamAnimatorHost.
    /// </summary>
    private static PaintStream PaintStream(string name, Vector3 position, AttackColor color, bool openOnStart)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        var animator = go.AddComponent<Animator>();
        go.AddComponent<PaintStreamAnimatorHost>().Animator = animator;
        var stream = go.AddComponent<PaintStream>();
        var tip = new GameObject(name + "Tip");
        tip.transform.SetParent(go.transform, false);
        var segments = new PaintStreamSegment[3];
        for (int i = 0; i < segments.Length; i++)
        {
            var segmentObject = new GameObject(name + "Segment" + i);
            segmentObject.transform.SetParent(go.transform, false);
            segmentObject.transform.localPosition = new Vector3(i + 0.5f, 0f, 0f);
            segmentObject.AddComponent<BoxCollider2D>().isTrigger = true;
            var renderer = segmentObject.AddComponent<SpriteRenderer>();
            renderer.sharedMaterial = new Material(new Shader("PaintStream/Segment"));
            segments[i] = segmentObject.AddComponent<PaintStreamSegment>();
            EngineHost.SetField(segments[i], "spriteRenderer", renderer);
            EngineHost.SetField(segments[i], "damageTrigger", segmentObject.AddComponent<DamageTrigger>());
            EngineHost.SetField(segments[i], "length", 1f);
        }
        EngineHost.SetField(stream, "attackColor", color);
        EngineHost.SetField(stream, "streamSize", 3f);
        EngineHost.SetField(stream, "streamSpeed", 2f);
        EngineHost.SetField(stream, "collisionMask", (LayerMask)(1 << GroundLayer));
        EngineHost.SetField(stream, "animator", animator);
        EngineHost.SetField(stream, "nozzle", go.AddComponent<SpriteRenderer>());
        EngineHost.SetField(stream, "streamTip", tip.AddComponent<SpriteRenderer>());
        EngineHost.SetField(stream, "raycastStart", go.transform);
        EngineHost.SetField(stream, "raycastEnd", tip.transform);
        EngineHost.SetField(stream, "segments", segments);
        EngineHost.SetField(stream, "openOnStart", openOnStart);
        return stream;
    }

    /// <summary>
    /// The map as the editor imports it: a TilemapImporter with the map file and the tileset (read
    /// from its Tiled file), imported into tile meshes, colliders and paint tubes as the scene wakes.
    /// The paint tubes are the GenericPaintTube prefab: a trigger with the pickup, as the level's
    /// own tube, and its body (the sprite) as a child.
    /// </summary>
    public static TilemapImporter BuildMap(string mapFile)
    {
        if (Resources.Load("error_tile") == null)
        {
            EngineHost.RegisterResource("error_tile", new Sprite("error_tile"));
            var tube = EngineHost.NewPrefab("GenericPaintTube");
            tube.AddComponent<BoxCollider2D>().isTrigger = true;
            var body = new GameObject("GenericPaintTubeBody");
            body.transform.SetParent(tube.transform, false);
            body.AddComponent<SpriteRenderer>();
            var pickup = tube.AddComponent<GenericPaintTube>();
            EngineHost.SetField(pickup, "body", body.transform);
            EngineHost.SetField(pickup, "value", 3);
            EngineHost.SetField(pickup, "respawnTime", 5f);
            EngineHost.SetField(pickup, "minPlayerDistanceToRespawn", 3f);
            EngineHost.RegisterResource("GenericPaintTube", tube);
        }
        var importer = new GameObject("Map").AddComponent<TilemapImporter>();
        importer.transform.position = new Vector3(-13f, 4f, 0f);
        EngineHost.SetField(importer, "tilemapAsset", DataAsset(mapFile));
        EngineHost.SetField(importer, "tileset", LoadTileset("level_tileset.tsx"));
        EngineHost.SetField(importer, "physicsMaterial", new PhysicsMaterial2D { name = "Ground" });
        importer.gameObject.AddComponent<EditorMapImport>();
        return importer;
    }

    private static Tileset LoadTileset(string fileName)
    {
        var doc = new XmlDocument();
        doc.LoadXml(DataAsset(fileName).text);
        XmlElement root = doc.DocumentElement;
        Func<XmlElement, string, int> number = (element, name) => int.Parse(element.GetAttribute(name));
        var image = (XmlElement)root.SelectSingleNode("image");
        var tileset = ScriptableObject.CreateInstance<Tileset>();
        tileset.name = root.GetAttribute("name");
        EngineHost.SetField(tileset, "materialTemplate", new Material(new Shader("Sprites/Default")) { name = "Tiles" });
        EngineHost.SetField(tileset, "texture", new Texture2D(number(image, "width"), number(image, "height")) { name = image.GetAttribute("source") });
        EngineHost.SetField(tileset, "tileWidth", number(root, "tilewidth"));
        EngineHost.SetField(tileset, "tileHeight", number(root, "tileheight"));
        EngineHost.SetField(tileset, "border", number(root, "margin"));
        EngineHost.SetField(tileset, "spacing", number(root, "spacing"));
        EngineHost.SetField(tileset, "columns", number(root, "columns"));
        EngineHost.SetField(tileset, "rows", number(root, "tilecount") / number(root, "columns"));
        var ppu = (XmlElement)root.SelectSingleNode("properties/property[@name='pixelsPerUnit']");
        EngineHost.SetField(tileset, "pixelsPerUnit", float.Parse(ppu.GetAttribute("value"), System.Globalization.CultureInfo.InvariantCulture));
        return tileset;
    }

    /// <summary>
    /// A text asset from a file under Data/ (built into the program), named after the file; null
    /// when there is no such file, as a missing asset is to the game.
    /// </summary>
    public static TextAsset DataAsset(string fileName)
    {
        Stream stream = typeof(Scenes).Assembly.GetManifestResourceStream("Data/" + fileName);
        if (stream == null)
        {
            return null;
        }
        using (var reader = new StreamReader(stream))
        {
            var asset = new TextAsset(reader.ReadToEnd());
            asset.name = Path.GetFileNameWithoutExtension(fileName);
            return asset;
        }
    }

    private static ObstacleWaypoint Waypoint(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        return go.AddComponent<ObstacleWaypoint>();
    }

    private static void Link(ObstacleWaypoint waypoint, ObstacleWaypoint next, ObstacleWaypoint previous)
    {
        var link = new ObstacleWaypointLink { next = next, previous = previous };
        EngineHost.SetField(waypoint, "links", new System.Collections.Generic.List<ObstacleWaypointLink> { link });
    }
}

/// <summary>
/// The host's part of a paint stream's animator controller (not game code): when the "Open" bool
/// changes, the opening or closing clip plays for clipLength seconds and its last frame's animation
/// event (OnPaintStreamOpened / OnPaintStreamClosed) goes to the stream's object.
/// </summary>
public class PaintStreamAnimatorHost : MonoBehaviour
{
    public Animator Animator;
    private const float ClipLength = 0.25f;

    private bool open;
    private float clipTime = -1f;

    private void LateUpdate()
    {
        if (Animator.GetBool("Open") != open)
        {
            open = !open;
            clipTime = 0f;
        }
        else if (clipTime >= 0f)
        {
            clipTime += Time.deltaTime;
            if (clipTime >= ClipLength)
            {
                clipTime = -1f;
                SendMessage(open ? "OnPaintStreamOpened" : "OnPaintStreamClosed");
            }
        }
    }
}

/// <summary>
/// The editor's part: the map is imported in the editor and saved with the scene, so its pieces are
/// there when the scene loads. Here the import runs as the scene wakes.
/// </summary>
public class EditorMapImport : MonoBehaviour
{
    private void Awake()
    {
        GetComponent<MapEditor.TilemapImporter>().Import();
    }
}

/// <summary>
/// Commands for the level objects: "path NAME" takes the next waypoint of an obstacle path;
/// "import FILE" imports the level's map again from a file under Data/.
/// </summary>
public static class LevelObjectCommands
{
    public static bool Run(string[] words)
    {
        if (words[0] == "import" && words.Length > 1 && GameObject.Find("Map") != null)
        {
            var map = GameObject.Find("Map").GetComponent<MapEditor.TilemapImporter>();
            EngineHost.SetField(map, "tilemapAsset", Scenes.DataAsset(words[1]));
            map.Import();
            // The new tubes get the player as the level load gives it to the scene's tubes.
            foreach (GenericPaintTube tube in map.GetComponentsInChildren<GenericPaintTube>())
            {
                tube.SendMessage("OnLevelLoadComplete");
            }
            return true;
        }
        if (words[0] == "path" && words.Length > 1)
        {
            var path = GameObject.Find(words[1]);
            var waypoint = path != null ? path.GetComponent<ObstaclePath>().GetNextWaypoint() : null;
            Console.WriteLine("[Screen] " + words[1] + " next waypoint: " + (waypoint != null ? waypoint.name : "none"));
            return path != null;
        }
        return false;
    }

    /// <summary>
    /// The level objects on screen: map, colour mask and effects, hazards, obstacles, ghost and the
    /// extras' texts.
    /// </summary>
    public static string Status()
    {
        var text = new StringBuilder();
        var map = GameObject.Find("Map");
        if (map != null)
        {
            var importer = map.GetComponent<MapEditor.TilemapImporter>();
            text.Append("[Screen] map " + importer.MapWidth + "x" + importer.MapHeight + ":");
            foreach (Transform child in map.transform)
            {
                var mesh = child.GetComponent<MeshFilter>();
                int colliders = child.GetComponents<Collider2D>().Length;
                text.Append(" " + child.name + (mesh != null ? " (" + mesh.sharedMesh.vertices.Length / 4 + " tiles)" : colliders > 0 ? " (" + colliders + " colliders)" : string.Empty));
            }
            text.Append("\n");
        }
        var maskCamera = GameObject.Find("ColorMaskCamera");
        if (maskCamera != null && GameContext.Exists)
        {
            var fill = UnityEngine.Object.FindObjectOfType<ColorMaskFill>();
            var mainCamera = GameContext.Instance.CameraController;
            var hills = GameObject.Find("Hills");
            text.Append("[Screen] colour mask size " + maskCamera.GetComponent<Camera>().orthographicSize.ToString("0.0")
                + ", viewport " + OnOff(GameContext.Instance.ColorMaskViewport.IsActive)
                + ", fill " + (fill != null ? fill.transform.localScale.x.ToString("0.0") : "-")
                + " | ink bleed " + OnOff(mainCamera.GetComponent<InkBleedEffect>().enabled)
                + ", grayscale " + OnOff(mainCamera.GetComponent<Luminosity.ImageEffects.Grayscale>().enabled)
                + (hills != null ? ", parallax hills x " + hills.transform.localPosition.x.ToString("0.0") : string.Empty) + "\n");
        }
        var switchObject = GameObject.Find("Switch");
        if (switchObject != null)
        {
            text.Append("[Screen] hazards:");
            foreach (string name in new[] { "PaintStream", "RestartStream" })
            {
                var stream = GameObject.Find(name).GetComponent<PaintStream>();
                text.Append(" " + name + " " + stream.CurrentState + " tip " + GameObject.Find(name + "Tip").transform.localPosition.x.ToString("0.00") + ",");
            }
            text.Append(" switch " + OnOff(switchObject.GetComponent<ObjectStateSwitch>().IsActive));
            text.Append(", platform " + GameObject.Find("TippingPlatform").transform.eulerAngles.z.ToString("0.0") + "\n");
        }
        foreach (string name in new[] { "Spinner", "Swinger", "Ghost" })
        {
            var go = GameObject.Find(name);
            if (go != null)
            {
                text.Append("[Screen] " + name + (name == "Ghost" ? " at " + go.transform.position : " angle " + go.transform.eulerAngles.z.ToString("0.0")) + "\n");
            }
        }
        foreach (string name in new[] { "FpsLabel", "ToolTipText", "AboutLabel" })
        {
            var go = GameObject.Find(name);
            if (go != null)
            {
                text.Append("[Screen] " + name + ": " + go.GetComponent<Text>().text + "\n");
            }
        }
        return text.ToString();
    }

    private static string OnOff(bool on)
    {
        return on ? "on" : "off";
    }
}
