using System;
using UnityEngine;

/// <summary>
/// Bar with a pointer for a 0..1 value, split into zones by ascending limits. With the default
/// limits, below 0.33 is zone 0, up to 0.66 zone 1 and above zone 2. ZoneChanged is raised when
/// the value moves into another zone.
/// </summary>
public class BarProgress : MonoBehaviour
{
	public Transform pointer;
	public Vector3 pointerStart = new Vector3(-1f, 0f, 0f);
	public Vector3 pointerEnd = new Vector3(1f, 0f, 0f);
	public float[] zoneLimits = { 0.33f, 0.66f };

	public event Action<int> ZoneChanged;

	private float progress;
	private int currentZone = -1;

	public int zone
	{
		get { return currentZone; }
	}

	public float Progress
	{
		get
		{
			return progress;
		}
		set
		{
			progress = Mathf.Clamp01(value);
			if (pointer != null)
			{
				pointer.localPosition = Vector3.Lerp(pointerStart, pointerEnd, progress);
			}

			int newZone = 0;
			while (newZone < zoneLimits.Length && progress >= zoneLimits[newZone])
			{
				newZone++;
			}

			if (newZone != currentZone)
			{
				currentZone = newZone;
				if (ZoneChanged != null)
				{
					ZoneChanged(currentZone);
				}
			}
		}
	}
}
