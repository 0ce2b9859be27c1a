/*
 * Re-raises Unity's physics trigger enter and exit callbacks on this object as C# events that
 * carry the other collider. Other scripts can subscribe to them without adding their own
 * component. With no subscribers the callbacks do nothing.
 */
using System;
using UnityEngine;

public class TriggerObject : MonoBehaviour
{
	public event Action<Collider> TriggerEnter;

	public event Action<Collider> TriggerExit;

	void OnTriggerEnter(Collider collider)
	{
        CallTriggerEnter(collider);
	}

	void OnTriggerExit(Collider collider)
	{
		CallTriggerExit(collider);
	}

	void CallTriggerEnter(Collider collider)
	{
		if (TriggerEnter != null)
		{
			TriggerEnter(collider);
		}
	}

	void CallTriggerExit(Collider collider)
	{
		if (TriggerExit != null)
		{
			TriggerExit(collider);
		}
	}
}
