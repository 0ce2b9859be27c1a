using UnityEngine;

/// <summary>
/// Outline frame around a parking place. Size scales the frame body, Color tints its renderers and
/// visibility 0 hides them.
/// </summary>
public class FrameVisual : MonoBehaviour
{
	public Transform body;
	public Color defaultColor = new Color(1f, 1f, 1f, 0.5f);
	public float visibility = 1.0f;

	private Vector3 size = Vector3.one;
	private Color color;
	private bool colorSet;

	public Color DefaultColor
	{
		get { return defaultColor; }
	}

	public Color Color
	{
		get
		{
			return colorSet ? color : defaultColor;
		}
		set
		{
			color = value;
			colorSet = true;
			foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
			{
				renderer.material.color = color;
			}
		}
	}

	public Vector3 Size
	{
		get
		{
			return size;
		}
		set
		{
			size = value;
			if (body != null)
			{
				body.localScale = size;
			}
		}
	}

	private void LateUpdate()
	{
		bool visible = visibility > 0.0f;
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
		{
			if (renderer.enabled != visible)
			{
				renderer.enabled = visible;
			}
		}
	}
}
