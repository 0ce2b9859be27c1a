/*
 * Shows a virtual d-pad and its knob while the dynamic d-pad reports a touch, and hides them
 * otherwise. Each frame both are moved to the touch's world positions, keeping their current
 * depth.
 */
using UnityEngine;

public class ExampleDpadRendering : MonoBehaviour 
{
	public DynamicDpad dynamicDpad;
	public GameObject dpad;
	public GameObject dpadKnob;
	
	void Update()
	{
		if (dynamicDpad == null)
		{
			return;
		}
		
		if (dynamicDpad.HasTouch == true)
		{
			if (dpad != null)
			{
				// Passing the current z keeps the d-pad at its existing depth while x and y follow
				// the touch.
				dpad.transform.position = dynamicDpad.GetWorld(dpad.transform.position.z);
				
				// SetActive is called only when the state differs, so an active object is not set
				// again every frame.
				if (dpad.gameObject.activeInHierarchy != dynamicDpad.HasTouch)
				{
					dpad.SetActive(dynamicDpad.HasTouch);
				}
			}
			
			if (dpadKnob != null)
			{
				dpadKnob.transform.position = dynamicDpad.GetKnobWorld(dpadKnob.transform.position.z);

				if (dpadKnob.gameObject.activeInHierarchy != dynamicDpad.HasTouch)
				{
					dpadKnob.SetActive(dynamicDpad.HasTouch);
				}
			}
		}
		else
		{
			if (dpad != null)
			{
				if (dpad.gameObject.activeInHierarchy != dynamicDpad.HasTouch)
				{
					dpad.SetActive(dynamicDpad.HasTouch);
				}
			}
			
			if (dpadKnob != null)
			{
				if (dpadKnob.gameObject.activeInHierarchy != dynamicDpad.HasTouch)
				{
					dpadKnob.SetActive(dynamicDpad.HasTouch);
				}
			}
		}
	}
}
