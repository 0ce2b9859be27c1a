/*
 * Touch pedal whose Value goes to 1 on touch down and back to 0 on release. Meanwhile its model is
 * eased vertically toward 70 percent of its starting height by a lerp based on real time.
 */
using UnityEngine;
using ParkingGame.Gameplay;

public class Pedal : InputControll
{
	Transform model;
	float animationScale = 0.7f;
	float increaseSpeed = 2;

	ObserverCollider collider;
	float targetValue = 0;
	Vector3 targetScale;
	Vector3 startScale;

	float animationValue = 0;
	float lastTime;

	void Start()
	{
		// The model that gets scaled is the first child if there is one, otherwise this object.
		model = transform.childCount > 0 ? transform.GetChild(0) : transform;

		collider = GetComponent<ObserverCollider>();
		collider.TouchDown += HandleColliderTouchDown;
		collider.TouchUp += HandleColliderTouchUp;
		collider.EndMove += HandleColliderTouchUp;
		collider.TouchCancel += HandleColliderTouchUp;

		startScale = model.localScale;
		Debug.Log(model);
		lastTime = Time.realtimeSinceStartup;
	}

	public void HandleColliderTouchUp(ObserverTouch touch)
	{
		targetValue = 0;
		Value = 0;
		// The scale snaps back here, but animationValue is not reset, so Update keeps easing it
		// down and rescaling over the following frames.
		model.localScale = startScale;
		Debug.Log(startScale);
	}

	public void HandleColliderTouchDown(ObserverTouch touch)
	{
		targetScale = startScale;
		targetValue = 1;
	}

	void Update()
	{
		if (Mathf.Abs(animationValue - targetValue) > 0.02f)
		{
			animationValue = Mathf.Lerp(animationValue,
			                            targetValue,
			                            (Time.realtimeSinceStartup - lastTime) * increaseSpeed);
			// At animationValue 1 the height is startScale.y * 0.7; at 0 it is the full
			// startScale.y.
			targetScale.y = startScale.y * ((1 - animationValue) * (1 - animationScale) + animationScale);
			model.localScale = targetScale;
		}

		if (Value != animationValue)
			Value = targetValue;
		lastTime = Time.realtimeSinceStartup;
	}
}
