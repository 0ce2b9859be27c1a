/*
 * Abstract button condition whose result arrives later. Subclasses start the attempt in
 * TryFulfilling. They report the outcome through OnConditionFullfilled or OnConditionFailedEvent,
 * which pass this instance to any subscribers.
 */
using System;

namespace ParkingGame.Gameplay
{
    public abstract class ButtonConditionAsync : ButtonCondition
    {
        public event Action<ButtonConditionAsync> ConditionFullfilledEvent;
        public event Action<ButtonConditionAsync> ConditionFailedEvent;

        public void OnConditionFullfilled()
        {
            // The null check skips raising the event when nobody has subscribed.
            if (ConditionFullfilledEvent != null)
            {
                ConditionFullfilledEvent(this);
            }
        }

        public void OnConditionFailedEvent()
        {
            if (ConditionFailedEvent != null)
            {
                ConditionFailedEvent(this);
            }
        }

        public abstract void TryFulfilling();
    }

}
