using UnityEngine;

/// <summary>
/// A component that tells the color mask where to generate color mask bounds
/// and where to pull color from.
/// </summary>
public class ColorMaskSettings : MonoBehaviour 
{
	public const float MIN_ASPECT_RATIO = 1f;
	public const float MAX_ASPECT_RATIO = 1.5f;
	public const float DESIRED_ASPECT_RATIO = 1f;

	[SerializeField]
	private Vector2 levelBottomLeft;

	[SerializeField]
	private Vector2 levelTopRight;

	[SerializeField]
	private bool drawGizmo;

	[SerializeField]
	private Color gizmoColor = Color.green;


	/// <summary>
	/// Gets the world origin of the color mask.
	/// </summary>
	public Vector2 Origin
	{
		// Bottom-left corner, not the centre.
		get { return levelBottomLeft; }
	}

	/// <summary>
	/// Gets the world center of the color mask.
	/// </summary>
	public Vector3 Center
	{
		get 
		{
			// Midpoint of the two corners; z is zero so callers can set their own depth.
			return new Vector3(
				levelBottomLeft.x + (levelTopRight.x - levelBottomLeft.x) / 2f,
				levelBottomLeft.y + (levelTopRight.y - levelBottomLeft.y) / 2f,
				0f
			);
		}
	}

	/// <summary>
	/// Gets the dimensions of the color mask color fill effect.
	/// </summary>
	public Vector2 Size
	{
		get
		{
			// Negative if the corners are swapped, which would give a negative camera size and
			// fill target.
			return new Vector2(
				levelTopRight.x - levelBottomLeft.x,
				levelTopRight.y - levelBottomLeft.y
			);
		}
	}

	private void OnDrawGizmos()
	{
		if (drawGizmo)
		{
			var previousColor = Gizmos.color;

			Gizmos.color = gizmoColor;
			Gizmos.DrawCube(Center, Size);

			// Restore the gizmo colour so other gizmo drawing is unaffected.
			Gizmos.color = previousColor;
		}
	}
}
