/*
 * Touch-driven handbrake. Touching down sets the value to 1 and snaps the model to the pulled
 * rotation. Touch up, end of move and cancel all set the value back to 0 and restore the model's
 * starting rotation. Update copies the pending value into the inherited Value every frame.
 */
using UnityEngine;
using ParkingGame.Gameplay;

public class HandBrake : InputControll {
    public Transform model;
    private Vector3 targetRotation = new Vector3(0, 0, 0f);
    private Vector3 startRotation = new Vector3(0, 0, 337f);

    private ObserverCollider collider;

    private float targetValue;

    private void Start()
    {
        // Requires an ObserverCollider on the same GameObject; without one the subscriptions below
        // throw.
        collider = GetComponent<ObserverCollider>();
        collider.TouchDown += HandleColliderTouchDown;
        collider.TouchUp += HandleColliderTouchUp;
        collider.EndMove += HandleColliderTouchUp;
        collider.TouchCancel += HandleColliderTouchUp;

        // Overwrites the field's initial angles with the model's world rotation at Start, so the
        // released pose is whatever the scene sets up.
        startRotation = model.rotation.eulerAngles;
    }

    public void HandleColliderTouchUp(ObserverTouch touch)
    {
        targetValue = 0;
        model.rotation = Quaternion.Euler(startRotation);
    }

    public void HandleColliderTouchDown(ObserverTouch touch)
    {
        targetValue = 1;
        model.rotation = Quaternion.Euler(targetRotation);
    }

    void Update()
    {
        Value = targetValue;
    }
}
