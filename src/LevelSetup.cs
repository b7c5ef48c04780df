/*
 * Runs a level's opening sequence from two notifications. OnLevelLoadComplete publishes this
 * instance as Context.LevelSetup. OnLevelStarted then sets the camera bounds, moves the world
 * portal to its spawn point, switches input to LevelPan, decides from save progress whether the
 * color mask viewport is active, and starts the camera pan. When the pan completes,
 * OnLevelSetupComplete restores gameplay input and the UI and raises SetupComplete. SceneLoader
 * dispatches the two notifications in that order, so Context.LevelSetup is set before the level
 * starts.
 */
using UnityEngine;
using UnityEngine.Events;

public class LevelSetup : TPA_MonoBehaviour
{
    public const int BOUNDS_LEFT_OFFSET = 1;
    public const int BOUNDS_RIGHT_OFFSET = 1;
    public const int BOUNDS_TOP_OFFSET = 1;
    public const int BOUNDS_BOTTOM_OFFSET = 8;

    /// <summary>
    /// Opposite corners of the level rectangle in world units. LevelCenter and LevelSize derive
    /// from them for both the camera bounds and the gizmo. Corners (0, 0) and (20, 10) give center
    /// (10, 5, 0) and size (20, 10); swapping the corners gives negative sizes.
    /// </summary>
    [SerializeField]
    private Vector2 levelBottomLeft;

    [SerializeField]
    private Vector2 levelTopRight;

    [SerializeField]
    private bool drawGizmo;

    [SerializeField]
    private Color gizmoColor = Color.green;

    [SerializeField]
    private CameraPan levelPan;
    [SerializeField]
    private Transform portalSpawnPoint;
    [SerializeField]
    private ParallaxBackground parallaxBackground;
    [SerializeField]
    private PortalDirection portalDirection;

    [Header("Events")]
    [SerializeField]
    private UnityEvent onSetupComplete;

    [Header("Parameters")]
    [SerializeField]
    private bool hideUIOnLevelPan = true;

    /// <summary>
    /// Forwards to onSetupComplete, so listeners added from code and listeners set in the inspector
    /// fire together when the pan finishes.
    /// </summary>
    public event UnityAction SetupComplete
    {
        add { onSetupComplete.AddListener(value); }
        remove { onSetupComplete.RemoveListener(value); }
    }

    public CameraPan LevelPan { get { return levelPan; } }

    private Vector3 LevelCenter
    {
        get { return new Vector3(levelBottomLeft.x + (levelTopRight.x - levelBottomLeft.x) / 2.0f, levelBottomLeft.y + (levelTopRight.y - levelBottomLeft.y) / 2, 0); }
    }

    private Vector2 LevelSize
    {
        get { return new Vector2(levelTopRight.x - levelBottomLeft.x, levelTopRight.y - levelBottomLeft.y); }
    }

    /// <summary>
    /// The notification set is created before subscribing. The handlers are the OnLevelLoadComplete
    /// and OnLevelStarted overrides below.
    /// </summary>
    protected override void Awake()
    {
        notifications = new System.Collections.Generic.HashSet<string>();

        SubscribeNotification("OnLevelLoadComplete", NotificationID.OnLevelLoadComplete);
        SubscribeNotification("OnLevelStarted", NotificationID.OnLevelStarted);
    }

    protected override void OnLevelLoadComplete()
    {
        // Set the global context reference to this instance.
        Context.LevelSetup = this;
    }

    protected override void OnLevelStarted()
    {
        var cameraController = Context.CameraController;
        var viewport = Context.ColorMaskViewport;
        var inputSelector = Context.InputSelector;
        var portal = Context.WorldPortal;
        var ui = Context.UserInterface;

        if (hideUIOnLevelPan == true)
        {
            ui.Hide();
        }

        // Bounds takes a center and a size, not two corners.
        cameraController.SetLevelBounds(new Bounds(LevelCenter, LevelSize));
        cameraController.ResetPosition();

        if (parallaxBackground != null)
        {
            parallaxBackground.OnInitialize();
        }

        // The portal is moved and turned before the spawn marker is hidden; the marker is read
        // only for its position.
        portal.transform.position = portalSpawnPoint.position;
        portal.SetPortalDirection(portalDirection);

        portalSpawnPoint.gameObject.SetActive(false);

        inputSelector.SetInputState(InputState.LevelPan);

        if (SaveSystem.Exists == true)
        {
            int levelIndex = SceneNavigator.GlobalLoadedLevelIndex;
            int progress = SaveSystem.Session.Get<int>(SaveKeyCollection.GAME_LEVEL_PROGRESS, 0);

            // With saved progress 3, level 3 gets an active viewport and level 2 does not. The
            // viewport is on only while the level index is at or above the saved progress.
            viewport.IsActive = (levelIndex < 0 || (levelIndex >= 0 && progress <= levelIndex)); // levelIndex < 0 for debug scenes (AllTiles)
        }
        else
        {
            viewport.IsActive = false;
        }

        // listen for level open completion
        levelPan.onComplete.AddListener(OnLevelSetupComplete);
        // OnLevelSetupComplete runs when the pan reports completion through its onComplete event.
        levelPan.StartPan();
    }

    /// <summary>
    /// Undoes the pan-time state: it restores gameplay input, shows the UI again only if it was
    /// hidden, then calls the SetupComplete listeners.
    /// </summary>
    private void OnLevelSetupComplete()
    {
        var inputSelector = Context.InputSelector;
        var ui = Context.UserInterface;

        inputSelector.SetInputState(InputState.Gameplay);
        
        if (hideUIOnLevelPan == true)
        {
            ui.Show();
        }

        onSetupComplete.Invoke();
    }

    private void OnDrawGizmos()
    {
        if (drawGizmo == true)
        {
            // The previous gizmo color is restored so later gizmos are not drawn in this color.
            Color prev = Gizmos.color;
            Gizmos.color = gizmoColor;

            Gizmos.DrawCube(LevelCenter, LevelSize);

            Gizmos.color = prev;
        }
    }
}
