#pragma warning disable 0649

using UnityEngine;

/// <summary>
/// Renders the level's colour mask into a texture sized to the level bounds, shows it on a plane of
/// the same world size, and drives the radial colour fill from the player.
/// </summary>
[RequireComponent(typeof(Camera))]
public class ColorMask : TPA_MonoBehaviour
{
	[SerializeField]
	private RenderTextureManager renderTextureManager;
	[SerializeField]
	private GameObject colorFillEffect;
	[SerializeField]
	private Renderer colorMaskPlane;

	[SerializeField]
	private float texelsPerUnit = 1f;

	[SerializeField]
	private int colorMaskDepth;

	[SerializeField]
	[Range(0f, 1f)]
	private float colorFillScale = 1f;

	private RenderTexture colorMask;
	private Camera camera;
	private ColorMaskFill colorMaskFill;

	private void Start()
	{
		// Hack to get around initialization order problems with GameContext
		if (renderTextureManager == null)
		{
			renderTextureManager = GameContext.Instance.RenderTextureManager;
		}

		camera = GetComponent<Camera>();
	}

	protected override void OnLevelLoadComplete()
	{
		var settings = FindObjectOfType<ColorMaskSettings>();

		// Camera first: the plane reads its orthographic size, aspect and mask texture.
		InitializeCamera(settings);
		InitializeColorMaskPlane();
		InitializeColorFillEffect(settings);
	}

	/// <summary>
	/// Initializes the color mask camera.
	/// </summary>
	/// <param name="settings">The level's color mask settings.</param>
	private void InitializeCamera(ColorMaskSettings settings)
	{
		// Determine the bounds of the camera by fitting the level settings
		// to it. The camera is a 3:2 viewport, so we need to preserve our
		// level bounds based on that aspect ratio.
		var horizontalFit = settings.Size.x / (camera.aspect * 2f);
		var verticalFit = settings.Size.y / 2f;
		// Larger fit keeps the whole level in view. Example: a 30x10 level at aspect 1.5 gives
		// max(10, 5) = 10.
		var orthographicSize = Mathf.Max(horizontalFit, verticalFit);
		var localCenter = settings.Center;
		// Keep the camera's own depth so only x and y move to the level centre.
		localCenter.z = transform.position.z;

		camera.orthographicSize = orthographicSize;
		transform.position = localCenter;

		// Create a texture to draw color onto for color mask effects. The
		// resolution should be such that every texel corresponds to a unit
		// of space from orthographic size, and is a RenderTexture resolution
		// using a power-of-two.
		var textureWidth = (int)(orthographicSize * camera.aspect * 2f * texelsPerUnit);
		// Texels follow world units: size 10, aspect 1.5 and 1 texel per unit gives 30x20. The int
		// cast truncates, and nothing here rounds to a power of two.
		var textureHeight = (int)(orthographicSize * 2f * texelsPerUnit);

		colorMask = renderTextureManager.Create(
			"color_mask",
			textureWidth, textureHeight, colorMaskDepth,
			RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default
		);

		// From here the camera draws into the mask texture instead of the screen.
		camera.targetTexture = colorMask;
	}

	/// <summary>
	/// Initializes the color mask plane.
	/// </summary>
	private void InitializeColorMaskPlane()
	{
		colorMaskPlane.enabled = true;

		// Plane matches the camera's visible world area, so the mask maps one to one onto the
		// level.
		colorMaskPlane.transform.localScale = new Vector3(
			camera.orthographicSize * camera.aspect * 2f,
			camera.orthographicSize * 2f,
			1f
		);
		colorMaskPlane.sharedMaterial.mainTexture = colorMask;
	}

	/// <summary>
	/// Initializes the color fill effect.
	/// </summary>
	/// <param name="settings">The level's color mask settings.</param>
	private void InitializeColorFillEffect(ColorMaskSettings settings)
	{
		var colorFillInstance = Instantiate(colorFillEffect);
		// The larger level side times colorFillScale, so the fill reaches across the level when
		// the scale is 1.
		var fillSize = Mathf.Max(settings.Size.x, settings.Size.y) * colorFillScale;

		colorMaskFill = colorFillInstance.GetComponent<ColorMaskFill>();
		colorMaskFill.SetFillSize(fillSize);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (camera != null)
		{
			// Detach the mask texture before the camera goes away.
			camera.targetTexture = null;
		}
	}

	/// <summary>
	/// Starts the color fill effect.
	/// </summary>
	public void StartColorFillEffect()
	{
		// Fill starts at the player's current position; call only after a level has loaded, since
		// colorMaskFill is set then.
		var player = GameContext.Instance.PlayerController;

		colorMaskFill.transform.position = player.transform.position;
		colorMaskFill.Fill();
	}
}
