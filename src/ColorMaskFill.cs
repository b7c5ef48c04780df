#pragma warning disable 0649

using UnityEngine;

/// <summary>
/// A component that scales up his object to fill the screen.
/// </summary>
public class ColorMaskFill : MonoBehaviour
{
	[SerializeField]
	private float fillSpeed;

	[SerializeField]
	private bool ignoreTimescale;

	private float fillProgress;
	private float fillTarget;
	private bool isFilling;

	private void Awake()
	{
		fillProgress = 0f;
		fillTarget = 0f;
		isFilling = false;
	}

	/// <summary>
	/// Grows the object's uniform scale from zero to fillTarget at fillSpeed units per second.
	/// </summary>
	private void Update()
	{
		if (isFilling)
		{
			if (fillProgress < fillTarget)
			{
				var deltaTime = ignoreTimescale 
					? Time.unscaledDeltaTime 
					: Time.deltaTime;

				fillProgress += fillSpeed * deltaTime;

				if (fillProgress > fillTarget)
				{
					// Clamp the last step so the scale never passes the target.
					fillProgress = fillTarget;
				}

				transform.localScale = Vector3.one * fillProgress;
			}
			else
			{
				isFilling = false;
			}
		}
	}

	/// <summary>
	/// Sets the size of the radial color fill effect.
	/// </summary>
	/// <param name="size">The size of the effect.</param>
	public void SetFillSize(float size)
	{
		// Negative sizes become zero, which makes Fill end on the next frame.
		fillTarget = Mathf.Max(size, 0f);
	}

	/// <summary>
	/// Starts the fill sequence to target size.
	/// </summary>
	public void Fill()
	{
		isFilling = true;
		// Restarts from zero even if a fill is running.
		fillProgress = 0f;
	}
}
