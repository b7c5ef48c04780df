/*
 * Image effect that, on each camera render, copies the serialized color and intensity into the
 * inherited Material's _Color and _Intensity properties. It then blits the source through that
 * material into the destination.
 */
namespace Luminosity.ImageEffects
{
    using UnityEngine;

    /// <summary>
    /// Blends the Destination texture with the specified color.
    /// </summary>
    [ExecuteInEditMode]
    public class ScreenOverlay : ImageEffect
    {
        [SerializeField]
        private Color color;

        [Range(0, 1f)]
        [SerializeField]
        private float intensity;

        public Color Color
        {
            get { return color; }

            set
            {
                color = value;
            }
        }

        public float Intensity
        {
            get { return intensity; }

            set
            {
                // The setter clamps in code, while the Range attribute bounds the field in the
                // Inspector, so both paths keep intensity between 0 and 1.
                intensity = Mathf.Clamp(value, 0f, 1f);
            }
        }

        protected override void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if (Material != null)
            {
                Material.SetColor("_Color", color);
                Material.SetFloat("_Intensity", intensity);
                Graphics.Blit(source, destination, Material);
            }
        }
    }
}
