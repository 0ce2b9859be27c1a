using System;
using UnityEngine;

/// <summary>
/// Bar of elements showing a value from 0 to 1 as the share of elements shown; a tap or drag sets
/// the value to the share of elements at or before the touch along the bar.
/// </summary>
public class ElementsBar : TouchSurface
{
	/// <summary>
	/// Elements in order from the empty end of the bar to the full end.
	/// </summary>
	public GameObject[] elements;

	public Alignment alignment;

	public event Action<float> ValueChange;

	private float barValue;

	public float Value
	{
		get
		{
			return barValue;
		}
		set
		{
			barValue = Mathf.Clamp01(value);
			ShowElements();
			if (ValueChange != null)
			{
				ValueChange(barValue);
			}
		}
	}

	private void ShowElements()
	{
		if (elements == null)
		{
			return;
		}
		int shown = Mathf.RoundToInt(barValue * elements.Length);
		for (int i = 0; i < elements.Length; i++)
		{
			if (elements[i] != null)
			{
				elements[i].SetActive(i < shown);
			}
		}
	}

	public override void HandleColliderTouchDown(ObserverTouch touch)
	{
		base.HandleColliderTouchDown(touch);
		SetValueAt(touch.worldPosition);
	}

	public override void HandleColliderMoving(ObserverTouch touch)
	{
		base.HandleColliderMoving(touch);
		SetValueAt(touch.worldPosition);
	}

	private void SetValueAt(Vector3 worldPosition)
	{
		if (elements == null || elements.Length == 0)
		{
			return;
		}
		int axis = (int)alignment;
		int count = 0;
		for (int i = 0; i < elements.Length; i++)
		{
			if (elements[i] != null && elements[i].transform.position[axis] <= worldPosition[axis])
			{
				count++;
			}
		}
		float newValue = (float)count / elements.Length;
		if (newValue != barValue)
		{
			Value = newValue;
		}
	}
}
