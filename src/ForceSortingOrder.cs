/*
 * Overrides this object's Renderer sorting layer name and order with the inspector values once, at
 * Start.
 */
using UnityEngine;

/// <summary>
/// Forces the sorting layer on the renderer.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class ForceSortingOrder : MonoBehaviour 
{
	[SerializeField]
	private string sortingLayer;
	
	[SerializeField]
	private int sortingOrder;

	private Renderer renderer;
	
	void Start()
	{
		renderer = GetComponent<Renderer>();
		renderer.sortingLayerName = sortingLayer;
		renderer.sortingOrder = sortingOrder;
	}

	/// <summary>
	/// Unity calls this when the component is added or reset in the Inspector, giving the Default
	/// layer and order 0.
	/// </summary>
	void Reset()
	{
		sortingLayer = "Default";
		sortingOrder = 0;
	}
}
