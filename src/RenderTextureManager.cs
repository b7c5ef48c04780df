/*
 * Creates RenderTextures and keeps each one in a list. On destruction it releases and destroys all
 * of them, so every texture made here lives only as long as this component.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Simple render texture management.
/// </summary>
public class RenderTextureManager : MonoBehaviour 
{
	List<RenderTexture> renderTextures;
	
	public RenderTexture Create(string name, int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.ARGB32, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
	{
		RenderTexture renderTexture = new RenderTexture(width, height, depth, format, readWrite);
		renderTexture.name = name;
		renderTexture.Create();
		renderTextures.Add(renderTexture);
		return renderTexture;
	}
	
	public RenderTexture Create(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.ARGB32, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
	{
		RenderTexture renderTexture = new RenderTexture(width, height, depth, format, readWrite);
		renderTexture.Create();
		renderTextures.Add(renderTexture);
		return renderTexture;
	}
	
	void Awake()
	{
		// The list exists only after Awake, so Create must not be called before this component has
		// awoken.
		renderTextures = new List<RenderTexture>();
	}

	void OnDestroy()
	{
		for (int i = 0; i < renderTextures.Count; i++)
		{
			// Release frees the texture's GPU memory, and Destroy then removes the texture object
			// itself.
			renderTextures[i].Release();
			Destroy(renderTextures[i]);
		}
		renderTextures.Clear();
	}
}
