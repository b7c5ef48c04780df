/*
 * Blends each rendered camera frame with the previous blended frame through the ink bleed
 * material, and turns itself on or off to follow the saved ink bleed setting, which Start
 * subscribes to and OnDestroy unsubscribes from.
 */
#pragma warning disable 0649

using UnityEngine;

[RequireComponent(typeof(Camera))]
public class InkBleedEffect : MonoBehaviour
{
	[SerializeField]
	private Material inkBleedMaterial;
	[SerializeField]
	private RenderTexture previousFrameBuffer;

	public void SetEnabled(bool enabled)
	{
		// Unsupported hardware or shader keeps the effect off whatever value is requested.
		if (!SystemInfo.supportsImageEffects ||
		    inkBleedMaterial == null ||
		    !inkBleedMaterial.shader.isSupported)
		{
			this.enabled = false;
			return;
		}
		this.enabled = enabled;
	}

	private void Start()
	{
		var inkBleedKey = SaveKeyCollection.GlobalKeys.useInkBleed;
		inkBleedKey.Changed += SetEnabled;
		SetEnabled(inkBleedKey.Value);
	}

	private void OnDestroy()
	{
		var inkBleedKey = SaveKeyCollection.GlobalKeys.useInkBleed;
		inkBleedKey.Changed -= SetEnabled;
	}

	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		var combined = RenderTexture.GetTemporary(source.width, source.height, 0);
		inkBleedMaterial.SetTexture("_PrevFrame", previousFrameBuffer);
		Graphics.Blit(source, combined, inkBleedMaterial);
		// Storing the blended result means the next frame builds on this output.
		Graphics.Blit(combined, previousFrameBuffer);
		Graphics.Blit(combined, destination);
		RenderTexture.ReleaseTemporary(combined);
	}
}
