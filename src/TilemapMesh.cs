using UnityEngine;
#if UNITY_5_5_OR_NEWER
using UnityEngine.Events;
#endif
using UnityEngine.Rendering;

[RequireComponent( typeof( MeshFilter ) )]
[RequireComponent( typeof( MeshRenderer ) )]
[ExecuteInEditMode]
public class TilemapMesh : MonoBehaviour
{
	[SerializeField] private Material materialTemplate;
	[SerializeField] private Texture2D texture;
	[SerializeField] private string sortingLayerName;
	[SerializeField] private int sortingOrder;
	[SerializeField, HideInInspector] private Vector3[] vertices;
	[SerializeField, HideInInspector] private Vector2[] uvs;
	[SerializeField, HideInInspector] private int[] triangles;

	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;
	private Material material;
	private Mesh mesh;

	public void SetMaterial( Material material )
	{
		materialTemplate = material;
	}

	public void SetTexture( Texture2D texture )
	{
		this.texture = texture;
	}

	public void SetVertices( Vector3[] vertices )
	{
		this.vertices = vertices;
	}

	public void SetUV( Vector2[] uvs )
	{
		this.uvs = uvs;
	}

	public void SetTriangles( int[] triangles )
	{
		this.triangles = triangles;
	}

	public void SetSortingLayer( string sortingLayerName )
	{
		this.sortingLayerName = sortingLayerName;
	}

	public void SetSortingOrder( int sortingOrder )
	{
		this.sortingOrder = sortingOrder;
	}

	void Awake()
	{
		meshFilter =  GetComponent<MeshFilter>();
		meshRenderer = GetComponent<MeshRenderer>();
		GenerateMesh();

		if( Application.isPlaying )
		{
			NotificationCenter.AddReceiver( gameObject, "OnLevelLoadComplete" );
		}
	}

	public void GenerateMesh()
	{
		DestroyMesh();
		DestroyMaterial();

		mesh = new Mesh();
		mesh.hideFlags = HideFlags.HideAndDontSave;
		mesh.name = gameObject.name;
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		meshFilter.sharedMesh = mesh;

		if( materialTemplate != null )
		{
			material = new Material( materialTemplate );
			material.hideFlags = HideFlags.HideAndDontSave;
			material.mainTexture = texture;

			meshRenderer.sharedMaterial = material;
			meshRenderer.sortingLayerName = sortingLayerName;
			meshRenderer.sortingOrder = sortingOrder;
		}
	}

	private void OnLevelLoadComplete()
	{
		ColorMaskViewport viewport = GameContext.Instance.ColorMaskViewport;
		viewport.ApplyMask( meshRenderer.sharedMaterial );
		viewport.StateChanged += HandleColorMaskStateChanged;
	}

	void OnDestroy()
	{
		DestroyMesh();
		DestroyMaterial();

		if( Application.isPlaying )
		{
			if( NotificationCenter.Exists )
			{
				NotificationCenter.RemoveReceiver( gameObject, "OnLevelLoadComplete" );
			}

			if( GameContext.Exists )
			{
				ColorMaskViewport viewport = GameContext.Instance.ColorMaskViewport;
				if( viewport != null )
				{
					viewport.StateChanged -= HandleColorMaskStateChanged;
				}
			}
		}
	}

	private void DestroyMesh()
	{
		if( meshFilter != null )
		{
			meshFilter.sharedMesh = null;
		}
		if( mesh != null )
		{
			// Destroy is not allowed in edit mode, where this component also runs.
			DestroyImmediate( mesh );
			mesh = null;
		}
	}

	private void DestroyMaterial()
	{
		if( meshRenderer != null )
		{
			meshRenderer.sharedMaterial = null;
		}
		if( material != null )
		{
			// Destroy is not allowed in edit mode, where this component also runs.
			DestroyImmediate( material );
			material = null;
		}
	}

	private void HandleColorMaskStateChanged( ColorMaskViewport colorMaskViewport )
	{
		colorMaskViewport.ApplyMask( meshRenderer.sharedMaterial );
	}

	private void Reset()
	{
		//no shadows
		MeshRenderer renderer = GetComponent<MeshRenderer>();
		renderer.shadowCastingMode = ShadowCastingMode.Off;
		renderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
		renderer.receiveShadows = false;
		renderer.useLightProbes = false;
	}
}
