/*
 * Simulates anti-roll bars on two axles at each physics step. For each left/right pair it measures
 * how far each suspension is extended, then pushes the more extended side down and the other side
 * up in proportion to the difference, which reduces body roll.
 */
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    [RequireComponent(typeof(Rigidbody))]
    public class TrafficCarAntiRollBar : MonoBehaviour
    {
        public float antiRoll = 5000.0f;
        public WheelCollider frontLeft;
        public WheelCollider frontRight;
        public WheelCollider backLeft;
        public WheelCollider backRight;

        private Rigidbody _rigidbody;

        private float _travelL;
        private float _travelR;

        private WheelHit _wheelHit;

        void Awake()
        {
            _rigidbody = GetComponent<Rigidbody>();
        }


        private void FixedUpdate()
        {
            UpdateAxis(frontLeft, frontRight);
            UpdateAxis(backLeft, backRight);
        }
        
        private void UpdateAxis(WheelCollider left, WheelCollider right)
        {
            // 1 stands for a fully extended suspension and is kept for a wheel with no ground
            // contact.
            _travelL = 1.0f;
            _travelR = 1.0f;
            bool groundedL = left.GetGroundHit(out _wheelHit);

            if (groundedL)
            {
                Vector3 localPoint = left.transform.InverseTransformPoint(_wheelHit.point);
                // Fraction of suspension travel: the distance from the wheel centre down to the
                // contact point, minus the radius, divided by suspensionDistance.
                _travelL = (-localPoint.y - left.radius) / left.suspensionDistance;
            }

            bool groundedR = right.GetGroundHit(out _wheelHit);

            if (groundedR)
            {
                Vector3 localPoint = right.transform.InverseTransformPoint(_wheelHit.point);
                _travelR = (-localPoint.y - right.radius) / right.suspensionDistance;
            }

            // Example: travelL 0.6, travelR 0.4 and antiRoll 5000 give 1000, so the left wheel is
            // pushed down and the right one up by that force. Force is applied only at grounded
            // wheels.
            var antiRollForce = (_travelL - _travelR) * antiRoll;
            if (groundedL)
            {
                _rigidbody.AddForceAtPosition(left.transform.up * -antiRollForce, left.transform.position);
            }
            if (groundedR)
            {
                _rigidbody.AddForceAtPosition(right.transform.up * antiRollForce, right.transform.position);
            }
        }
    }
}
