/*
 * Filters ObserverCollider touch events so that a touch counts as a drag only after it has moved 5
 * world units from its start point; below that distance it stays a tap. IsGestureTap keeps the
 * largest squared distance seen since OnTouchDown reset it, so a touch that has lost tap status
 * never regains it. When requirePreciseTap is off, every event passes straight to the base class.
 */
using UnityEngine;

[AddComponentMenu("Animation2D/ExtendedObserverCollider")]
public class ExtendedObserverCollider : ObserverCollider
{
    
    public bool requirePreciseTap = true;
    float movementDistanceClose = 5f;
    
    
    protected float sqrDistance;
    
    private bool isMoving = false;

    private Vector3 startWorldPosition;
    
    public override void OnTouchDown(ObserverTouch touch)
    {
        sqrDistance = 0f;
        isMoving = false;
        base.OnTouchDown(touch);
    }

    public override void OnTouchUp(ObserverTouch touch)
    {
        // The touch-up is passed on for a tap, or for any touch that never became a drag.
        if (IsGestureTap(touch) || ! isMoving)
        {
            base.OnTouchUp(touch);
        }
    }

    public override void OnBeginMove(ObserverTouch touch)
    {
        if (! requirePreciseTap || ! IsGestureTap(touch))
        {
            base.OnBeginMove(touch);
        }
    }

    public override void OnMoving(ObserverTouch touch)
    {
       
        if (requirePreciseTap)
        {
            if (!IsGestureTap(touch))
            {
                if (isMoving)
                {
                    base.OnMoving(touch);
                }
                else
                {
                    isMoving = true;
                    // On the first move past the threshold, the base begin-move is raised from
                    // here and base.OnTouchCancel is sent for the same touch.
                    base.OnBeginMove(touch);
                    base.OnTouchCancel(touch);
                }

            }

        } else
        {
            base.OnMoving(touch);
        }


    }

    public override void OnEndMove(ObserverTouch touch)
    {
        if (! requirePreciseTap || ! IsGestureTap(touch))
        {
            base.OnEndMove(touch);
        }
    }
    
    private void MeasureDistance(ObserverTouch touch)
    {
        if (requirePreciseTap)
        {
            // The maximum is kept, so a touch that wanders 6 units out and comes back still counts
            // as moved.
            sqrDistance = Mathf.Max(sqrDistance, (touch.worldPosition - touch.startWorldPosition).sqrMagnitude);
        }
    }

    protected bool IsGestureTap(ObserverTouch touch)
    {
        if (! requirePreciseTap)
        {
            return true;
        }

        MeasureDistance(touch);
        // Compared in squared units: 5 * 5 = 25, so a 4-unit move (16) is a tap and a 6-unit move
        // (36) is not.
        if (sqrDistance < movementDistanceClose * movementDistanceClose) {
            return true;
        }
        else {
            return false;
        }
    }
}
