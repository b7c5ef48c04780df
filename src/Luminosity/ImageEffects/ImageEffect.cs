using UnityEngine;

namespace Luminosity.ImageEffects
{
	/// <summary>
	/// Base class for an image effect.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public abstract class ImageEffect : MonoBehaviour
	{
		[SerializeField]
		private Shader shader;

		/// <summary>
		/// Created lazily from the shader and destroyed on disable, so it is rebuilt when
		/// re-enabled.
		/// </summary>
		private Material material;

	    /// <summary>
	    /// Called by the camera to apply the image effect.
	    /// </summary>
	    protected abstract void OnRenderImage(RenderTexture source, RenderTexture destination);

		protected Material Material
        {
            get
            {
                // Automatically generates (and hides) a material for the effect if one
	            // doesn't exist
                if (material == null && shader != null)
                {
                    // Null is returned when no shader is set; subclasses get null then.
                    material = new Material(shader);
                    // Keeps the runtime material out of the hierarchy and out of saved scenes.
                    material.hideFlags = HideFlags.HideAndDontSave;
                }
                
                return material;
            }
        }

        // Called by Unity to initialize the effect
        protected virtual void Start()
        {
            // See if image effects are supported, and the shader too.
            if (!SystemInfo.supportsImageEffects)
            {
                // Turning off here stops OnRenderImage calls for this effect.
                enabled = false;
                return;
            }

            if (shader == null || !shader.isSupported)
            {
                enabled = false;
                return;
            }
        }
		

        // Called by Unity when the image effect is removed
        protected virtual void OnDisable()
        {
            if (material)
            {
                // DestroyImmediate because the effect also runs in edit mode, where Destroy is
                // deferred.
                DestroyImmediate(material);
            }
        }
	}
}
