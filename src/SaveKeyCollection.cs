/*
 * Central list of the string names under which save data is stored, plus ready-made SaveKey
 * instances for settings kept in the global state. Values are looked up by these strings, so
 * renaming one makes older saves read the default for it.
 */
using Luminosity;


public static class SaveKeyCollection
{
    // Global (cross-session) keys
    public const string GAME_VERSION = "Game.Version";

    /// <summary>
    /// Despite the heading, SaveSystem.ClearSession writes level stats, level progress and total
    /// stars into the session state, and LevelSetup reads progress from there. GAME_VERSION is
    /// stamped into the session as well.
    /// </summary>
    public const string GAME_LEVEL_PROGRESS  = "Game.LevelProgress";
    public const string GAME_TOTAL_STARS     = "Game.TotalStars";
    public const string GAME_LEVEL_STATS     = "Game.LevelStats";
    public const string GAME_COLLECTIBLES    = "Game.Collectibles";
    public const string PLAYER_PAINT_METER   = "Player.PaintMeter";

    public const string OPTIONS_MUSIC_VOLUME     = "Options.MusicVolume";
    public const string OPTIONS_SFX_VOLUME       = "Options.SFXVolume";
    public const string OPTIONS_WINDOW_WIDTH     = "Options.WindowWidth";
    public const string OPTIONS_WINDOW_HEIGHT    = "Options.WindowHeight";
    public const string OPTIONS_FULLSCREEN       = "Options.Fullscreen";
    public const string OPTIONS_FRAME_RATE_CAP   = "Options.FrameRateCap";
    public const string OPTIONS_VSYNC            = "Options.VSync";

    public const string UI_LEFT_ARROW_POSITION  = "UI.LeftArrowPosition";
    public const string UI_RIGHT_ARROW_POSITION = "UI.RightArrowPosition";
    public const string UI_JUMP_ARROW_POSITION  = "UI.JumpArrowPosition";
    public const string UI_SCALE                = "UI.Scale";

    public const string EFFECTS_USE_INK_BLEED    = "Effects.UseInkBleedEffect";
    public const string EFFECTS_USE_PARALLAX     = "Effects.UseParallaxEffect";

    public const string PERKS_EXTRA_HEARTS       = "Perks.ExtraHearts";
    public const string PERKS_MELEE_DAMAGE       = "Perks.MeleeDamageBonus";

    public const string DEBUG_ALLOW_DEBUG_MENU   = "Debug.AllowDebugMenu";
    public const string DEBUG_SHOW_VERSION       = "Debug.ShowVersion";

    // Mix or per-session keys are declared wherever they are needed (instanced)

    public static class GlobalKeys
    {
        /// <summary>
        /// These resolve their state on each access, so they can be created before a SaveSystem
        /// exists. Volumes and UI scale default to 1.
        /// </summary>
        public static SaveKey<float> uiScale        = new SaveKey<float>(UI_SCALE,             1f, true);
        public static SaveKey<float> musicVolume    = new SaveKey<float>(OPTIONS_MUSIC_VOLUME, 1f, true);
        public static SaveKey<float> sfxVolume      = new SaveKey<float>(OPTIONS_SFX_VOLUME,   1f, true);

        /// <summary>
        /// Ink bleed defaults to off; parallax and version display default to on.
        /// </summary>
        public static SaveKey<bool> useInkBleed     = new SaveKey<bool>(EFFECTS_USE_INK_BLEED,  false, true);
        public static SaveKey<bool> useParallax     = new SaveKey<bool>(EFFECTS_USE_PARALLAX,   true,  true);
        public static SaveKey<bool> showVersion     = new SaveKey<bool>(DEBUG_SHOW_VERSION,     true,  true);
    }
}
