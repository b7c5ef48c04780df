using System.Collections.Generic;
using System.Reflection;
using AudioMaster;
using UnityEngine;
using TeamUtility.IO;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The player's part of the scenes: the player, its HUD, input controllers and the level state in
/// the player-setup scene, and the ground, blob, hazards, checkpoints and pickups of the first level.
/// </summary>
public static partial class Scenes
{
    public const int GroundLayer = 22;
    public const int PlayerLayer = 8;

    /// <summary>
    /// Builds the player and everything wired to it, then hands the main parts to the context. The
    /// order matters: the player's components come first because the brush, HUD, input controllers
    /// and menus all take references to them. The input controllers must exist before AddGameMenus,
    /// which sets their event fields. The context fields are set last, once every part is in place.
    /// </summary>
    static partial void AddPlayer(GameContext context)
    {
        // The player: body, brush trigger, paint meter, the attacks and its animator.
        var player = new GameObject("Player");
        player.tag = "Player";
        // The player's layer, 8, is outside the ground mask built below, so the ground check does
        // not hit the player's own collider.
        player.layer = PlayerLayer;
        player.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1.6f);
        player.AddComponent<Rigidbody2D>().gravityScale = 3f;
        var animator = player.AddComponent<Animator>();
        var paintMeter = player.AddComponent<PaintMeter>();
        // With a meter of 10 and a shot cost of 2, set below, a full meter gives five paint balls.
        EngineHost.SetField(paintMeter, "maxPaint", 10);
        var controller = player.AddComponent<PlayerController>();
        var state = player.AddComponent<PlayerState>();
        EngineHost.SetField(state, "maxHealth", 3);
        EngineHost.SetField(state, "paintMeter", paintMeter);
        EngineHost.SetField(controller, "moveSpeed", 5f);
        EngineHost.SetField(controller, "jumpSpeed", 12f);
        EngineHost.SetField(controller, "knockDownSpeed", 4f);
        // 1 << 22 is 4194304, a mask that selects only the ground layer and no other.
        EngineHost.SetField(controller, "groundMask", (LayerMask)(1 << GroundLayer));
        EngineHost.SetField(controller, "animator", animator);

        var brush = new GameObject("Brush");
        brush.tag = "MeleeDamage";
        brush.transform.SetParent(player.transform);
        // The player's box is 0.8 wide, so its right edge is 0.4 from the centre. A 1-wide brush
        // centred at 0.9 spans 0.4 to 1.4, starting right at that edge.
        brush.transform.localPosition = new Vector3(0.9f, 0f, 0f);
        brush.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1.2f);
        var meleeTrigger = brush.AddComponent<PlayerMeleeTrigger>();
        // The trigger gets the same PlayerState the controller's object carries.
        EngineHost.SetField(meleeTrigger, "playerState", state);
        EngineHost.SetField(meleeTrigger, "damage", 1);
        var slash = new GameObject("Slash");
        slash.transform.SetParent(brush.transform);
        // The melee attack's trigger is the brush made above, and its slash animator sits on the
        // Slash child of the brush.
        EngineHost.SetField(controller.MeleeAttack, "meleeTrigger", meleeTrigger);
        EngineHost.SetField(controller.MeleeAttack, "slashAnimator", slash.AddComponent<Animator>());
        EngineHost.SetField(controller.MeleeAttack, "cooldown", 0.3f);
        EngineHost.SetField(controller.MeleeAttack, "attackSound", "Slash");
        EngineHost.SetField(controller.RangedAttack, "paintBallPrefab", PlayerParts.PaintBallPrefab());
        EngineHost.SetField(controller.RangedAttack, "paintCost", 2);
        EngineHost.SetField(controller.RangedAttack, "stunTime", 1f);
        EngineHost.SetField(controller.RainbowAttack, "damage", 3);
        PlayerParts.AddAnimatorStates(player, animator);
        var sounds = new GameObject("PlayerSounds").AddComponent<DynamicSoundGroup>();
        // The track is named "Slash", the same name given to the melee attack's attackSound, so
        // the attack plays it by that name.
        EngineHost.SetField(sounds, "m_audioTracks", new[] { Sound("Slash", 0.3f, 1f, 0.1f) });

        // The level state, told about deaths; it respawns the player at the furthest checkpoint.
        var levelState = new GameObject("LevelState").AddComponent<LevelState>();
        // The level state gets the context's world portal, the same one whose onPlayerEntered
        // opens the victory screen in AddGameMenus.
        EngineHost.SetField(levelState, "worldPortal", context.WorldPortal);
        EngineHost.SetField(levelState, "respawnPlayerDelay", 1f);

        // The HUD: health, paint, blob count, and the on-screen controls.
        var hud = new GameObject("HUD");
        hud.AddComponent<Canvas>();
        var controls = new GameObject("UIControls").AddComponent<UIControls>();
        controls.transform.SetParent(hud.transform);
        // The root covers the 1920 by 1080 reference area. Every HUD rect below is placed from its
        // bottom-left corner.
        var root = PlayerParts.UIRect("UserInterface", hud.transform, Vector2.zero, new Vector2(1920f, 1080f));
        EngineHost.SetField(controls, "rootPanel", root.gameObject);
        EngineHost.SetField(controls, "playerState", state);
        // The label is named "EnemyCount" and starts as "0x". PrintPlayerStatus finds it by that
        // name.
        EngineHost.SetField(levelState, "enemyCountLabel", UIText("EnemyCount", root, "0x"));

        var healthBar = root.gameObject.AddComponent<UIHealthBar>();
        // Five heart images are made, each inside its own HeartSlot object. PrintPlayerStatus
        // reads them by the "Heart" prefix of their names.
        var hearts = new Image[5];
        for (int i = 0; i < hearts.Length; i++)
        {
            var slot = new GameObject("HeartSlot" + i);
            slot.transform.SetParent(root);
            hearts[i] = new GameObject("Heart" + i).AddComponent<Image>();
            hearts[i].transform.SetParent(slot.transform);
        }
        EngineHost.SetField(healthBar, "playerState", state);
        EngineHost.SetField(healthBar, "healthImages", hearts);

        var paintMeterUI = new GameObject("PaintMeterUI").AddComponent<UIPaintMeter>();
        paintMeterUI.transform.SetParent(root);
        // The fill image is named "PaintFill", the name PrintPlayerStatus looks up.
        var fill = new GameObject("PaintFill").AddComponent<Image>();
        fill.transform.SetParent(paintMeterUI.transform);
        EngineHost.SetField(paintMeterUI, "paintMeter", paintMeter);
        EngineHost.SetField(paintMeterUI, "fill", fill);
        EngineHost.SetField(paintMeterUI, "fillSpeed", 10f);
        EngineHost.SetField(paintMeterUI, "blinkSpeed", 5f);

        // Touch colour buttons: 0 red, 1 yellow, 2 blue, left to right at the bottom right.
        string[] colours = { "Red", "Yellow", "Blue" };
        for (int i = 0; i < colours.Length; i++)
        {
            // x is 1500 + 140 * i, so the buttons start at 1500, 1640 and 1780. Each is 120 wide,
            // which leaves a 20-unit gap between them, all at height 300.
            var button = PlayerParts.UIRect("Color" + colours[i] + "Button", root, new Vector2(1500f + 140f * i, 300f), new Vector2(120f, 120f));
            button.gameObject.AddComponent<Image>();
            var trigger = button.gameObject.AddComponent<ColourButtonEventTrigger>();
            EngineHost.SetField(trigger, "uiControls", controls);
            // colorCode is the loop index, so the code matches the order of the colours array, not
            // the button's name.
            EngineHost.SetField(trigger, "colorCode", i);
        }

        // Input: keyboard and gamepad on desktop, touch arrows on mobile; the first supported wins.
        var input = new GameObject("InputSelector");
        var standalone = input.AddComponent<StandaloneInputController>();
        EngineHost.SetField(standalone, "playerController", controller);
        EngineHost.SetField(standalone, "playerState", state);
        EngineHost.SetField(standalone, "supportedPlatforms", new[] { RuntimePlatform.LinuxPlayer, RuntimePlatform.WindowsPlayer, RuntimePlatform.OSXPlayer });
        var mobile = input.AddComponent<MobileInputController>();
        EngineHost.SetField(mobile, "playerController", controller);
        EngineHost.SetField(mobile, "moveInputSensitivity", 10f);
        EngineHost.SetField(mobile, "supportedPlatforms", new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer });
        var touchControls = PlayerParts.UIRect("TouchControls", root, Vector2.zero, new Vector2(1920f, 1080f));
        // Placed at (1820, 980) with a 100 by 100 size, the button ends at (1920, 1080), the
        // root's top-right corner.
        var pauseButton = PlayerParts.UIRect("PauseButton", root, new Vector2(1820f, 980f), new Vector2(100f, 100f));
        pauseButton.gameObject.AddComponent<Image>();
        // The button calls the mobile controller's OpenPauseMenu. Through the onOpenPauseMenu
        // event set in AddGameMenus, that pushes the pause screen.
        pauseButton.gameObject.AddComponent<Button>().onClick.AddListener(mobile.OpenPauseMenu);
        EngineHost.SetField(mobile, "controls", touchControls.gameObject);
        EngineHost.SetField(mobile, "pauseButton", pauseButton.gameObject);
        // Places 0 and 1 go to the left and right arrows, and place 2 to the jump arrow below. All
        // three are children of TouchControls, the object the mobile controller gets as its
        // controls.
        EngineHost.SetField(controls, "leftArrow", PlayerParts.Arrow("LeftArrow", touchControls, 0, DirectionalArrow.Direction.Left, mobile));
        EngineHost.SetField(controls, "rightArrow", PlayerParts.Arrow("RightArrow", touchControls, 1, DirectionalArrow.Direction.Right, mobile));
        var jumpArrow = ArrowRect(touchControls, "JumpArrow", 2);
        jumpArrow.gameObject.AddComponent<Image>();
        jumpArrow.gameObject.AddComponent<Button>().onClick.AddListener(mobile.Jump);
        EngineHost.SetField(controls, "jumpArrow", jumpArrow);
        // On the colour buttons a tap brushes, a long press shoots and a red-yellow-blue slide
        // casts the rainbow.
        PlayerParts.Transition(controls, "onQuickPress", mobile.MeleeAttack);
        PlayerParts.Transition(controls, "onLongPress", mobile.RangedAttack);
        PlayerParts.Transition(controls, "onRainbowSlide", mobile.RainbowAttack);
        var selector = input.AddComponent<InputSelector>();
        // The array order sets which controller is tried first: the keyboard one, then the mobile
        // one.
        EngineHost.SetField(selector, "inputControllers", new InputController[] { standalone, mobile });

        // This must come after both input controllers and the UI controls exist, because it
        // replaces their menu-opening event fields.
        PlayerParts.AddGameMenus(context, levelState, selector, controls, standalone, mobile);

        EngineHost.SetField(context, "playerController", controller);
        EngineHost.SetField(context, "playerState", state);
        EngineHost.SetField(context, "inputSelector", selector);
        EngineHost.SetField(context, "levelState", levelState);
        EngineHost.SetField(context, "userInterface", controls);
    }

    /// <summary>
    /// The first level's ground (x -5 to 60, a pit at 25 to 27.5) over a kill zone wider than the
    /// level, checkpoints, a red and a yellow blob, spikes, and pickups: a paint tube, a heart, a
    /// paint-meter refill and a collectible.
    /// </summary>
    static partial void AddLevelObjects()
    {
        // Ground is centred at x 10 and 30 wide, so it spans -5 to 25. GroundEast is centred at 44
        // and 33 wide, so it spans 27.5 to 60.5. Both are 1 thick with their top at y 0, leaving a
        // gap from 25 to 27.5.
        PlayerParts.Solid("Ground", new Vector2(10f, -0.5f), new Vector2(30f, 1f)).layer = GroundLayer;
        PlayerParts.Solid("GroundEast", new Vector2(44f, -0.5f), new Vector2(33f, 1f)).layer = GroundLayer;
        // The kill zone is centred at x 23 and 100 wide, so it spans -27 to 73, well past both
        // ends of the ground. It sits between y -9 and -7, below the gap.
        PlayerParts.Solid("KillZone", new Vector2(23f, -8f), new Vector2(100f, 2f)).AddComponent<KillZone>();

        // The checkpoints are indexed 0 and 1, placed at x 0 and x 16 on the western ground.
        PlayerParts.AddCheckpoint("Checkpoint0", 0, new Vector2(0f, 0.8f));
        PlayerParts.AddCheckpoint("Checkpoint1", 1, new Vector2(16f, 0.8f));

        PlayerParts.AddBlob("Blob", new Vector2(8f, 0.5f), AttackColor.RED);
        // Each blob is given the colour it can be attacked with: red for the first, yellow for the
        // one past the gap.
        PlayerParts.AddBlob("YellowBlob", new Vector2(35f, 0.5f), AttackColor.YELLOW);

        // At x 20 and 0.5 high, the spikes span 19.5 to 20.5 and y 0 to 0.5, so they rest on the
        // ground.
        var spikes = PlayerParts.Solid("Spikes", new Vector2(20f, 0.25f), new Vector2(1f, 0.5f));
        spikes.GetComponent<BoxCollider2D>().isTrigger = true;
        spikes.AddComponent<DamageTrigger>();

        var tube = PlayerParts.AddPickup<GenericPaintTube>("PaintTube", new Vector2(3f, 0.5f));
        EngineHost.SetField(tube, "value", 3);
        // After the tube is taken, it can come back after 5 seconds, but only with the player at
        // least 3 units away. The tube is worth 3 paint.
        EngineHost.SetField(tube, "respawnTime", 5f);
        EngineHost.SetField(tube, "minPlayerDistanceToRespawn", 3f);
        PlayerParts.AddPickup<HeartPickup>("Heart", new Vector2(11f, 0.5f));
        var refill = PlayerParts.Solid("PaintRefill", new Vector2(13f, 0.5f), Vector2.one);
        refill.GetComponent<BoxCollider2D>().isTrigger = true;
        // onlyIfLevelNotCompleted is false, so the refill is not limited to a level still in
        // progress.
        EngineHost.SetField(refill.AddComponent<FillPaintMeterAction>(), "onlyIfLevelNotCompleted", false);
        var collectible = PlayerParts.AddPickup<CollectiblePickup>("Collectible", new Vector2(32f, 0.5f));
        EngineHost.SetField(collectible, "collectibleSetID", "RedSet");
        EngineHost.SetField(collectible, "collectibleID", "Red1");
        // Both collectibles belong to the same set, "RedSet", with distinct IDs. The second one
        // sits at x 23, just before the gap.
        var secondCollectible = PlayerParts.AddPickup<CollectiblePickup>("Collectible2", new Vector2(23f, 0.5f));
        EngineHost.SetField(secondCollectible, "collectibleSetID", "RedSet");
        EngineHost.SetField(secondCollectible, "collectibleID", "Red2");
    }

    // The scene-building helpers of the player's part.
    private static class PlayerParts
    {
        /// <summary>
        /// The in-game menus on a stack: pause (with its quit popup), victory and debug screens.
        /// </summary>
        public static void AddGameMenus(GameContext context, LevelState levelState, InputSelector selector, UIControls controls, StandaloneInputController standalone, MobileInputController mobile)
        {
            // The victory screen's onOpen uses this event system to select the Next Level button.
            var events = new GameObject("GameEventSystem").AddComponent<EventSystem>();
            // A new adapter is made only when none exists yet.
            if (!GamepadAdapter.Exists)
            {
                new GameObject("GamepadAdapter").AddComponent<GamepadAdapter>();
            }
            var menus = new GameObject("GameMenus").AddComponent<MenuStateMachine>();
            var canvas = new GameObject("GameMenuCanvas");
            canvas.AddComponent<Canvas>();

            // The screen's id is also its name, and the same string is what PushState is called
            // with below.
            var pause = MenuScreen<UIPauseScreen>("UIPauseScreen", canvas.transform, MenuStackFlags.None);
            EngineHost.SetField(pause, "levelState", levelState);
            EngineHost.SetField(pause, "inputSelector", selector);
            EngineHost.SetField(pause, "userInterface", controls);
            MenuButton("ResumeButton", pause, 0, "Resume").onClick.AddListener(pause.Resume);
            MenuButton("RestartButton", pause, 1, "Restart").onClick.AddListener(pause.Restart);
            MenuButton("QuitLevelButton", pause, 2, "Quit Level").onClick.AddListener(pause.QuitLevel);
            MenuButton("PauseOptionsButton", pause, 3, "Options").onClick.AddListener(pause.ShowOptionsScreen);
            Transition(pause, "onResume", menus.PopState);
            Transition(pause, "onShowOptionsScreen", () => menus.PushState("UIOptionsScreen"));
            // The options screen is built on the same canvas, so the GetComponentsInChildren call
            // at the end collects it too. It is given menus.PopState as its back action.
            BuildOptions(canvas.transform, menus, MenuStackFlags.HideAndDontUpdate, menus.PopState, controls);
            Transition(pause, "onQuitLevel", () => menus.PushState("UIQuitLevelPopup"));

            // The popup uses DrawOnly while the other screens here use None; the quit popup is
            // also the state that both the pause and victory screens push.
            var quit = MenuScreen<UIQuitLevelPopup>("UIQuitLevelPopup", canvas.transform, MenuStackFlags.DrawOnly);
            EngineHost.SetField(quit, "levelState", levelState);
            MenuButton("ConfirmQuitButton", quit, 0, "Quit").onClick.AddListener(quit.Confirm);
            MenuButton("CancelQuitButton", quit, 1, "Cancel").onClick.AddListener(quit.Cancel);
            Transition(quit, "onGoBack", menus.PopState);

            var victory = MenuScreen<UIVictoryScreen>("UIVictoryScreen", canvas.transform, MenuStackFlags.None);
            EngineHost.SetField(victory, "levelState", levelState);
            EngineHost.SetField(victory, "inputSelector", selector);
            EngineHost.SetField(victory, "userInterface", controls);
            EngineHost.SetField(victory, "popupDelay", 1f);
            EngineHost.SetField(victory, "goldStarColor", Color.yellow);
            EngineHost.SetField(victory, "silverStarColor", Color.grey);
            // The first child is the panel that MenuScreen creates, so the texts and stars below
            // go inside the visible panel.
            Transform victoryPanel = victory.transform.GetChild(0);
            EngineHost.SetField(victory, "elapsedTime", UIText("ElapsedTime", victoryPanel, string.Empty));
            var goldStar = new GameObject("GoldStar").AddComponent<Image>();
            goldStar.transform.SetParent(victoryPanel);
            EngineHost.SetField(victory, "goldStar", goldStar);
            var silverStars = new Image[3];
            // There are three silver stars, and PrintPlayerStatus reads exactly three, by the
            // names SilverStar0 to SilverStar2.
            for (int i = 0; i < silverStars.Length; i++)
            {
                silverStars[i] = new GameObject("SilverStar" + i).AddComponent<Image>();
                silverStars[i].transform.SetParent(victoryPanel);
            }
            EngineHost.SetField(victory, "silverStars", silverStars);
            var nextLevel = MenuButton("NextLevelButton", victory, 0, "Next Level");
            nextLevel.onClick.AddListener(victory.LoadNextLevel);
            MenuButton("RetryButton", victory, 1, "Retry").onClick.AddListener(victory.RetryLevel);
            MenuButton("VictoryQuitButton", victory, 2, "Quit").onClick.AddListener(victory.QuitLevel);
            Transition(victory, "onQuitLevel", () => menus.PushState("UIQuitLevelPopup"));
            // The victory screen opens without its state's selection, so the scene selects its first button.
            Transition(victory, "onOpen", () => events.SetSelectedGameObject(nextLevel.gameObject));

            var debug = MenuScreen<UIDebugScreen>("UIDebugScreen", canvas.transform, MenuStackFlags.None);
            EngineHost.SetField(debug, "levelState", levelState);
            EngineHost.SetField(debug, "inputSelector", selector);
            EngineHost.SetField(debug, "userInterface", controls);
            // With a null label, MenuButton adds no label child. Instead a Text component is added
            // on the button's own object.
            var godMode = MenuButton("GodModeButton", debug, 0, null);
            godMode.gameObject.AddComponent<Text>();
            godMode.onClick.AddListener(debug.ToggleGodMode);
            EngineHost.SetField(debug, "godModeButton", godMode);
            MenuButton("UnlockLevelsButton", debug, 1, "Unlock All Levels").onClick.AddListener(debug.UnlockAllLevels);
            MenuButton("DeleteSaveDataButton", debug, 2, "Delete Save Data").onClick.AddListener(debug.DeleteSaveData);
            MenuButton("FillPaintMeterButton", debug, 3, "Fill Paint").onClick.AddListener(debug.FillPaintMeter);
            MenuButton("RestoreHealthButton", debug, 4, "Heal").onClick.AddListener(debug.RestoreHealth);
            MenuButton("KillAllEnemiesButton", debug, 5, "Kill All Enemies").onClick.AddListener(debug.KillAllEnemies);
            // Rows 0 to 6 put the buttons at y 800 down to 140, in steps of 110.
            MenuButton("CloseDebugButton", debug, 6, "Close").onClick.AddListener(debug.Close);
            // Row 9 gives y 800 - 990, or -190.
            var version = MenuButton("VersionButton", debug, 9, null);
            version.gameObject.AddComponent<Text>();
            version.onClick.AddListener(debug.ToggleVersionString);
            EngineHost.SetField(debug, "versionButton", version);
            Transition(debug, "onClose", menus.PopState);

            // The states are gathered only after every screen has been built, inactive ones
            // included. A screen added to the canvas after this line would not be in the array.
            EngineHost.SetField(menus, "states", canvas.GetComponentsInChildren<MenuState>(true));
            Transition(standalone, "onOpenPauseMenu", () => menus.PushState("UIPauseScreen"));
            Transition(standalone, "onOpenDebugScreen", () => menus.PushState("UIDebugScreen"));
            Transition(mobile, "onOpenPauseMenu", () => menus.PushState("UIPauseScreen"));
            // Entering the world portal pushes the victory screen.
            Transition(context.WorldPortal, "onPlayerEntered", () => menus.PushState("UIVictoryScreen"));
        }

        // A menu screen with its root panel as the first child.
        public static T MenuScreen<T>(string id, Transform parent, MenuStackFlags flags) where T : MenuState
        {
            // Builds a menu state and its full-size panel, then sets the state's id, stack flags,
            // root panel and a CanvasGroup on that panel. The panel is the screen's first child,
            // which MenuButton and the victory setup rely on.
            var screen = new GameObject(id).AddComponent<T>();
            screen.transform.SetParent(parent);
            var panel = UIRect(id + "Panel", screen.transform, Vector2.zero, new Vector2(1920f, 1080f));
            EngineHost.SetField(screen, "id", id);
            EngineHost.SetField(screen, "stackFlags", flags);
            EngineHost.SetField(screen, "rootPanel", panel.gameObject);
            EngineHost.SetField(screen, "canvasGroup", panel.gameObject.AddComponent<CanvasGroup>());
            return screen;
        }

        // A button on the screen's panel with its label as a child; the first row's is selected first.
        public static Button MenuButton(string name, MenuState screen, int row, string label)
        {
            // Rows go downward 110 at a time from y 800, for example row 2 at 580. Every button is
            // 400 by 100 and left-aligned at x 760.
            var rect = UIRect(name, screen.transform.GetChild(0), new Vector2(760f, 800f - 110f * row), new Vector2(400f, 100f));
            var button = rect.gameObject.AddComponent<Button>();
            // Only the row-0 button becomes the screen's firstSelected. A screen with no row 0
            // keeps whatever that field held before.
            if (row == 0)
            {
                EngineHost.SetField(screen, "firstSelected", button.gameObject);
            }
            if (label != null)
            {
                UIText(name + "Label", rect, label);
            }
            return button;
        }

        // A persistent call of the scene's UnityEvent field, added in code.
        public static void Transition(object target, string eventField, UnityAction action)
        {
            // Replaces the named field with a fresh event holding one listener. A second call on
            // the same field drops the first listener.
            var unityEvent = new UnityEvent();
            unityEvent.AddListener(action);
            EngineHost.SetField(target, eventField, unityEvent);
        }

        /// <summary>
        /// Makes a named object at a world position with a box collider of the given size. The
        /// callers then add a layer, tag, trigger flag or components on top.
        /// </summary>
        public static GameObject Solid(string name, Vector2 position, Vector2 size)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            go.AddComponent<BoxCollider2D>().size = size;
            return go;
        }

        // A blob of 3 health that hurts the player on touch, with its health bar.
        public static void AddBlob(string name, Vector2 position, AttackColor color)
        {
            // Each blob is 1 by 1, tagged "Enemy", and has a Rigidbody2D with default settings, so
            // it falls under gravity and rests on the ground.
            var blob = Solid(name, position, Vector2.one);
            blob.tag = "Enemy";
            blob.AddComponent<Rigidbody2D>();
            blob.AddComponent<DamageTrigger>();
            var blobState = blob.AddComponent<BlobState>();
            EngineHost.SetField(blobState, "startHealth", 3);
            EngineHost.SetField(blobState, "attackableColor", color);
            // The bar's name is the blob's name plus "HealthBar", so the blobs "Blob" and
            // "YellowBlob" get "BlobHealthBar" and "YellowBlobHealthBar", the names
            // PrintPlayerStatus finds.
            var healthBar = new GameObject(name + "HealthBar").AddComponent<Image>();
            // Passing false keeps the local position at zero, so the bar sits at the blob's
            // centre.
            healthBar.transform.SetParent(blob.transform, false);
            EngineHost.SetField(blobState, "healthBarImage", healthBar);
        }

        public static void AddCheckpoint(string name, int index, Vector2 position)
        {
            // A 1 by 2 trigger centred at y 0.8 spans -0.2 to 1.8, reaching from just under the
            // ground's top surface up to about the player's height.
            var go = Solid(name, position, new Vector2(1f, 2f));
            go.GetComponent<BoxCollider2D>().isTrigger = true;
            var checkpoint = go.AddComponent<Checkpoint>();
            EngineHost.SetField(checkpoint, "index", index);
            EngineHost.SetField(checkpoint, "spriteRenderer", go.AddComponent<SpriteRenderer>());
        }

        // A trigger with the pickup and its body (the sprite) as a child.
        public static T AddPickup<T>(string name, Vector2 position) where T : Pickup
        {
            var go = Solid(name, position, Vector2.one);
            go.GetComponent<BoxCollider2D>().isTrigger = true;
            var body = new GameObject(name + "Body");
            // The body keeps a zero local position, so it sits at the pickup's centre.
            body.transform.SetParent(go.transform, false);
            var pickup = go.AddComponent<T>();
            // The body transform is written straight into Pickup's non-public "body" field, so
            // this works for every pickup type T.
            typeof(Pickup).GetField("body", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pickup, body.transform);
            if (pickup is CollectiblePickup)
            {
                // A CollectiblePickup has "body" set again through SetField, this time with the
                // GameObject rather than its transform.
                EngineHost.SetField(pickup, "body", body);
            }
            return pickup;
        }

        public static GameObject PaintBallPrefab()
        {
            // The Rigidbody2D and CircleCollider2D are read here, not added, so they must already
            // be on the object that NewPrefab returns.
            var prefab = EngineHost.NewPrefab("PaintBall");
            prefab.AddComponent<Animator>();
            var ball = prefab.AddComponent<PaintBall>();
            // With zero gravity, the ball keeps a straight flight. Its collider starts disabled
            // and acts as a trigger with a 0.25 radius.
            prefab.GetComponent<Rigidbody2D>().gravityScale = 0f;
            var collider = prefab.GetComponent<CircleCollider2D>();
            collider.radius = 0.25f;
            collider.isTrigger = true;
            collider.enabled = false;
            // The ball's ground mask is the same single-layer mask the player controller uses.
            EngineHost.SetField(ball, "groundLayer", (LayerMask)(1 << GroundLayer));
            // Its flight sounds where it flies.
            var flightSound = prefab.AddComponent<PlaySoundEffect3DAction>();
            EngineHost.SetField(flightSound, "soundEffectTrackName", "PaintBallFlight");
            EngineHost.SetField(flightSound, "playOnStart", true);
            // The flight sound starts on Start and follows the ball's transform.
            EngineHost.SetField(flightSound, "followTransform", true);
            return prefab;
        }

        // The animator controller asset's attack states, played by PlayerAnimatorHost.
        public static void AddAnimatorStates(GameObject player, Animator animator)
        {
            // The melee behaviour gets a window from 0.1 to 0.3, inside the 0.4 length its state
            // is given below. The ranged and rainbow delays of 0.2 and 0.3 also fall inside their
            // 0.4 and 0.6 lengths.
            var melee = ScriptableObject.CreateInstance<UseMeleeAttackSMB>();
            EngineHost.SetField(melee, "startTime", 0.1f);
            EngineHost.SetField(melee, "endTime", 0.3f);
            var ranged = ScriptableObject.CreateInstance<UseRangedAttackSMB>();
            EngineHost.SetField(ranged, "delay", 0.2f);
            var rainbow = ScriptableObject.CreateInstance<UseRainbowAttackSMB>();
            EngineHost.SetField(rainbow, "delay", 0.3f);
            var host = player.AddComponent<PlayerAnimatorHost>();
            host.Animator = animator;
            // Each trigger name is also its state's name, because EnterState is passed
            // state.Trigger.
            host.States.Add(new PlayerAnimatorHost.State { Trigger = "MeleeAttack", Length = 0.4f, Behaviour = melee });
            host.States.Add(new PlayerAnimatorHost.State { Trigger = "RangedAttack", Length = 0.4f, Behaviour = ranged });
            host.States.Add(new PlayerAnimatorHost.State { Trigger = "RainbowAttack", Length = 0.6f, Behaviour = rainbow });
        }

        public static RectTransform UIRect(string name, Transform parent, Vector2 position, Vector2 size)
        {
            // With anchors and pivot all at zero, the position runs from the parent's bottom-left
            // corner to the rect's own bottom-left corner, and sizeDelta becomes the rect's plain
            // size.
            var rect = new GameObject(name).AddComponent<RectTransform>();
            rect.SetParent(parent, false);
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.zero;
            rect.pivot = Vector2.zero;
            rect.anchoredPosition = position;
            rect.sizeDelta = size;
            return rect;
        }

        // A touch arrow that adds its direction to the move input while held.
        public static RectTransform Arrow(string name, Transform parent, int place, DirectionalArrow.Direction direction, MobileInputController mobile)
        {
            var rect = ArrowRect(parent, name, place);
            rect.gameObject.AddComponent<Image>();
            var arrow = rect.gameObject.AddComponent<DirectionalArrow>();
            // Left gives -1 and Right gives +1.
            float move = direction == DirectionalArrow.Direction.Left ? -1f : 1f;
            EngineHost.SetField(arrow, "direction", direction);
            UnityEvent down = new UnityEvent();
            down.AddListener(() => mobile.AddMoveInput(move));
            UnityEvent up = new UnityEvent();
            // Releasing the arrow adds the opposite amount. A press followed by a release, for
            // example -1 then +1, adds up to zero move input.
            up.AddListener(() => mobile.AddMoveInput(-move));
            EngineHost.SetField(arrow, "onTouchDown", down);
            EngineHost.SetField(arrow, "onTouchUp", up);
            return rect;
        }
    }

    /// <summary>
    /// What the HUD shows: the player's place, health, colour and paint.
    /// </summary>
    public static void PrintPlayerStatus()
    {
        // Prints nothing unless a context exists and has a player state.
        if (GameContext.Exists && GameContext.Instance.PlayerState != null)
        {
            PlayerState state = GameContext.Instance.PlayerState;
            Vector3 position = state.transform.position;
            // The three objects are found by the names the scene gave them. The blob line is
            // printed only when all three are found, for example not once a blob's object is gone.
            GameObject redBar = GameObject.Find("BlobHealthBar");
            GameObject yellowBar = GameObject.Find("YellowBlobHealthBar");
            GameObject blobCount = GameObject.Find("EnemyCount");
            if (redBar != null && yellowBar != null && blobCount != null)
            {
                System.Console.WriteLine("[Screen] blobs left: " + blobCount.GetComponent<Text>().text + ", health bars: red blob " + redBar.GetComponent<Image>().fillAmount.ToString("0.00") + ", yellow blob " + yellowBar.GetComponent<Image>().fillAmount.ToString("0.00"));
            }
            // Position is printed to one decimal place, and health and paint as current over
            // maximum.
            System.Console.WriteLine("[Screen] player: (" + position.x.ToString("0.0") + ", " + position.y.ToString("0.0") + ") health " + state.CurrentHealth + "/" + state.MaxHealth + " colour " + state.AttackColor + " paint " + state.PaintMeter.CurrentPaint + "/" + state.PaintMeter.MaxPaint);
            GameObject hud = GameObject.Find("UserInterface");
            if (hud != null)
            {
                string hearts = "";
                foreach (Image heart in hud.GetComponentsInChildren<Image>())
                {
                    // Only images whose names start with "Heart" count, which here are Heart0 to
                    // Heart4. Each one adds its fill amount, for example " 1.00 1.00 0.00".
                    hearts += heart.name.StartsWith("Heart") ? " " + heart.fillAmount.ToString("0.00") : "";
                }
                GameObject paintFill = GameObject.Find("PaintFill");
                System.Console.WriteLine("[Screen] HUD hearts:" + hearts + (paintFill != null ? " | paint meter " + paintFill.GetComponent<Image>().fillAmount.ToString("0.00") : ""));
            }
            GameObject goldStar = GameObject.Find("GoldStar");
            if (goldStar != null)
            {
                string stars = "";
                for (int i = 0; i < 3; i++)
                {
                    // A silver star counts when its colour equals Color.grey, the silverStarColor
                    // given to the victory screen. Otherwise it prints "-".
                    stars += GameObject.Find("SilverStar" + i).GetComponent<Image>().color == Color.grey ? " silver" : " -";
                }
                // The gold star is reported as gold only when its colour is Color.yellow, the
                // victory screen's goldStarColor.
                System.Console.WriteLine("[Screen] victory stars:" + stars + (goldStar.GetComponent<Image>().color == Color.yellow ? " gold" : " -"));
            }
        }
    }
}

/// <summary>
/// The host's part of the player's animator controller asset (not game code): an attack trigger
/// plays its state for the clip's length, calling the state's behaviour each frame, as Unity's
/// animator does after Update.
/// </summary>
public class PlayerAnimatorHost : MonoBehaviour
{
    /// <summary>
    /// One attack state: the trigger that starts it (also its name), how long it plays, and the
    /// behaviour called while it runs.
    /// </summary>
    public class State
    {
        public string Trigger;
        public float Length;
        public StateMachineBehaviour Behaviour;
    }

    public Animator Animator;
    public List<State> States = new List<State>();

    /// <summary>
    /// LateUpdate runs after every Update, so triggers set during Update are seen in the same
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        // While a state plays, it only advances by the frame's time. Triggers are looked at only
        // once no state is current.
        if (Animator.CurrentState != null)
        {
            Animator.UpdateState(Time.deltaTime);
            return;
        }
        // States are checked in list order, so when several triggers are set in one frame, the one
        // added first wins (melee, then ranged, then rainbow).
        foreach (State state in States)
        {
            if (Animator.TakeTrigger(state.Trigger))
            {
                Animator.EnterState(state.Trigger, state.Length, state.Behaviour);
                // The loop breaks so that only one state is entered per frame.
                break;
            }
        }
    }
}

/// <summary>
/// The player's device: "platform NAME" (a RuntimePlatform, e.g. Android) is the platform the
/// next loaded level's input selector sees, so the touch controls run instead of the keyboard.
/// </summary>
public static class PlayerCommands
{
    /// <summary>
    /// Returns true and sets the platform only for exactly two words whose second word parses as a
    /// RuntimePlatform. Otherwise it returns false and leaves the platform unchanged.
    /// </summary>
    public static bool Run(string[] words)
    {
        RuntimePlatform platform;
        // The parse ignores case, so "android" matches Android.
        if (words.Length == 2 && System.Enum.TryParse(words[1], true, out platform))
        {
            EngineHost.Platform = platform;
            return true;
        }
        return false;
    }
}
