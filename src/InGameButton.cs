/*
 * Passes pointer-down events to a virtual hook for subclasses; the default only logs the click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InGameButton : MonoBehaviour, IPointerDownHandler {

	public void OnPointerDown(PointerEventData eventData)
	{
		OnPointerDown();
	}

	protected virtual void OnPointerDown()
	{
		Debug.Log(name + " Was Clicked.");
	}
}
