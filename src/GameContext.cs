/*
 * Collects, as serialized references, the objects one level shares and exposes them read-only
 * through a static instance that Awake sets. Other code reaches the player, camera, input, UI and
 * level state through GameContext.Instance rather than holding its own references. LevelSetup is
 * the only member that is not serialized, and it is assigned at run time.
 */
using UnityEngine;

/// <summary>
/// The objects a level shares (player, camera, input, UI). Lives in the player-setup scene, which
/// is loaded on top of each level.
/// </summary>
public class GameContext : MonoBehaviour
{
    /// <summary>
    /// This holds the last GameContext that ran Awake and is never cleared here; Exists relies on
    /// Unity's == operator, which treats a destroyed object as null.
    /// </summary>
    private static GameContext instance;

    [SerializeField]
    private WorldPortal worldPortal;

    [SerializeField]
    private RenderTextureManager renderTextureManager;

    [SerializeField]
    private ColorMaskViewport colorMaskViewport;

    [SerializeField]
    private PlayerController playerController;

    [SerializeField]
    private PlayerState playerState;

    [SerializeField]
    private CameraController cameraController;

    [SerializeField]
    private InputSelector inputSelector;

    [SerializeField]
    private LevelState levelState;

    [SerializeField]
    private UIControls userInterface;

    [SerializeField]
    private UIWorldInfoSplashScreen worldInfoSplashScreen;

    public static GameContext Instance
    {
        get { return instance; }
    }

    public static bool Exists
    {
        get { return instance != null; }
    }

    public PlayerController PlayerController
    {
        get { return playerController; }
    }

    public PlayerState PlayerState
    {
        get { return playerState; }
    }

    public CameraController CameraController
    {
        get { return cameraController; }
    }

    public InputSelector InputSelector
    {
        get { return inputSelector; }
    }

    public LevelState LevelState
    {
        get { return levelState; }
    }

    public UIControls UserInterface
    {
        get { return userInterface; }
    }

    /// <summary>
    /// This is null until some other code assigns it, because it is an auto-property that is not
    /// serialized.
    /// </summary>
    public LevelSetup LevelSetup { get; set; }

    public WorldPortal WorldPortal
    {
        get { return worldPortal; }
    }

    public RenderTextureManager RenderTextureManager
    {
        get { return renderTextureManager; }
    }

    public ColorMaskViewport ColorMaskViewport
    {
        get { return colorMaskViewport; }
    }

    public UIWorldInfoSplashScreen WorldInfoSplashScreen
    {
        get { return worldInfoSplashScreen; }
    }

    private void Awake()
    {
        // Unity does not fix the order in which objects' Awake calls run, so reading Instance from
        // another Awake can give null or a previous context; reads made in Start or later see this
        // one.
        instance = this;
    }
}
