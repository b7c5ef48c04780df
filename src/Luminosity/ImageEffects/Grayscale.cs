using UnityEngine;

namespace Luminosity.ImageEffects
{
	/// <summary>
	/// An image effect that converts a color image to a grayscale
	/// image.
	/// </summary>
	[ExecuteInEditMode]
	public class Grayscale : ImageEffect
	{
	    [SerializeField]
		private Texture textureRamp;

		[SerializeField]
		private float rampOffset;

        // Called by the camera to apply the image effect
        protected override void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
			// Apply settings to the shader
			Material.SetTexture("_RampTex", textureRamp);
			// Settings are pushed each frame so inspector edits apply at once, also in edit mode.
			Material.SetFloat("_RampOffset", rampOffset);

			// Apply the shader to everything
			Graphics.Blit(source, destination, Material);
        }

        // Called by the framework when the script is loaded
        protected override void Start()
        {
            // Determines whether our shader and our image effect is supported.
            base.Start();

			// We need to disable the script if nothing is supported.
			if (enabled)
            {
                // Runs only if the base checks left the effect enabled.
                if (SaveSystem.Exists)
                {
                    var levelIndex = SceneNavigator.GlobalLoadedLevelIndex;
                    var savedProgress = SaveSystem.Session.Get<int>(SaveKeyCollection.GAME_LEVEL_PROGRESS, 0);

                    // Grayscale stays on only for level indices from zero to saved progress;
                    // levels past the player's progress, or negative indices, render in colour.
                    enabled = levelIndex >= 0 && levelIndex <= savedProgress;
                }
				else
                {
                    // With no save system there is no progress to compare, so the filter stays
                    // off.
                    enabled = false;
                }

            }
        }
	}
}
