using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A component that controls the mask for a viewport, which produces
/// the color masking effect with subtractive and additive mixing.
/// </summary>
[RequireComponent(typeof(Camera))]
public class ColorMaskViewport : MonoBehaviour
{
	/// <summary>
	/// An event fired whenever the state changes.
	/// </summary>
	public event UnityAction<ColorMaskViewport> StateChanged;

	[SerializeField]
	private Camera target;

	[SerializeField]
	private int depth;

	[SerializeField]
	private Material[] templateMaterials;

	private Camera camera;

	[SerializeField]
	private bool isActive = true;

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="ColorMaskViewport"/> is active.
	/// </summary>
	public bool IsActive
	{
		get { return isActive; }
		set
		{
			// Only a real change touches materials, fires the event and toggles the object.
			if (value != isActive)
			{
				isActive = value;

				// Enable/disable the effect by providing a null texture in materials
				foreach (var material in templateMaterials)
				{
					// The texture assignment reads isActive, so it must be set before this loop.
					ApplyMask(material);
				}

				if (StateChanged != null)
				{
					StateChanged(this);
				}

				// Deactivating last lets listeners still see an active object when the event
				// fires.
				gameObject.SetActive(isActive);
			}
		}
	}

	/// <summary>
	/// Applies the color mask to the specified material.
	/// </summary>
	/// <param name="material">The material to apply to.</param>
	public void ApplyMask(Material material)
	{
		if (material != null)
		{
			// Needs camera from Awake; a material passed in before Awake would hit a null camera.
			material.SetTexture(
				"_MaskTex",
				isActive ? camera.targetTexture : null
			);
		}
	}

	/// <summary>
	/// Used by dynamically instantiated viewport renderers to set their
	/// targets
	/// </summary>
	/// <param name="target"></param>
	public void SetTarget(Camera target)
	{
		this.target = target;
	}

	private void Awake()
	{
		var renderTextureManager = GameContext.Instance.RenderTextureManager;

		// We need to create a blank mask texture for our camera to render into,
		// and word with a reasonable look for this viewport.
		camera = GetComponent<Camera>();
		// Full-screen mask named after the object; a resize after Awake leaves it at the old size.
		camera.targetTexture = renderTextureManager.Create(
			gameObject.name,
			Screen.width,
			Screen.height,
			depth,
			RenderTextureFormat.ARGB32,
			RenderTextureReadWrite.Default
		);

		foreach (var material in templateMaterials)
		{
			ApplyMask(material);
		}
	}

	private void OnDestroy()
	{
		if (camera != null)
		{
			camera.targetTexture = null;
		}
	}

	private void Update()
	{
		if (target != null)
		{
			// Match the target camera
			transform.position = target.transform.position;
			// Following position and zoom keeps the mask aligned with what the target camera sees.
			camera.orthographicSize = target.orthographicSize;
		}
	}
}
