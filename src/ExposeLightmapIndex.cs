/*
 * Mirrors a renderer's lightmap index and scale-offset into public fields, in edit mode as well,
 * so they can be read or changed in the inspector.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ExposeLightmapIndex : MonoBehaviour
{
	public int lightmapIndex = -1;
	
	public Vector4 lightmapOffset;
	public Renderer thisRenderer;

	public Vector4 RendererScaleOffset
	{
		get
		{
			return thisRenderer.lightmapScaleOffset;
		}
		set
		{
			thisRenderer.lightmapScaleOffset = value;
		}
	}

	void Start()
	{
		thisRenderer = GetComponent<Renderer>();
		lightmapIndex = thisRenderer.lightmapIndex;
		lightmapOffset = RendererScaleOffset;
	}

	void Update()
	{
		if (thisRenderer != null)
		{
			// When the field differs from the renderer, the field wins and is pushed to the
			// renderer; otherwise the field is refreshed from the renderer.
			if (lightmapIndex != thisRenderer.lightmapIndex)
			{
				thisRenderer.lightmapIndex = lightmapIndex;
			}
			else
			{
				
				lightmapIndex = thisRenderer.lightmapIndex;
				
			}
			
			if (lightmapOffset != RendererScaleOffset)
			{
				RendererScaleOffset = lightmapOffset;
			}
			else
			{
				lightmapOffset = RendererScaleOffset;
			}
			
		}
	}
}
