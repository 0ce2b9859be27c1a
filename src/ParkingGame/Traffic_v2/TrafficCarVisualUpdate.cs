/*
 * Animates a traffic car's wheels and lights, but only while its body is visible (or it has no
 * body), the car is initialized and the recorder is Recording. Each wheel transform copies the
 * world pose of the wheel collider at the same index. Indicators and hazard flashes switch phase
 * every _blinkTime seconds of Time.deltaTime. Stop lights follow the braking flags, limited to one
 * change per half second of GameManager.ElapsedTime.
 */
using System.Collections.Generic;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    [RequireComponent(typeof(TrafficCarBehaviour))]
    public class TrafficCarVisualUpdate : MonoBehaviour
    {
        public float maxVisualWheelAngle = 60f;

        private float _blinkTime = 0.5f;
        public GameObject leftLight;
        public GameObject rightLight;
        public GameObject stopLights;
        public List<Transform> wheelTransforms;

        private TrafficCarBehaviour _car;
        private TrafficCarBody _body;

        private Vector3 _wheelPosition;
        private Quaternion _wheelRotation;
        private bool _blinkEnabled = true;
        private float _currentBlinkTime = 0f;
        private bool _crashBlinkEnabled;
        private float _lastStopTime;
        private bool _stopEnabled;

        void Awake()
        {
            _car = GetComponent<TrafficCarBehaviour>();
            _body = GetComponentInChildren<TrafficCarBody>();
        }

        // Update is called once per frame
        void Update()
        {
            if ((_body != null && !_body.visible) || !_car.Initialized ||
                GameStateRecorder.Instance.State != GameStateRecorder.RecorderState.Recording)
                return;
            
            UpdateWheels();
            UpdateCarLights();
        }

        private void UpdateWheels()
        {
            // wheelTransforms must hold at least as many entries as wheelColliders, in the same
            // order.
            for (int i = 0; i < _car.wheelColliders.Count; i++)
            {
                _car.wheelColliders[i].GetWorldPose(out _wheelPosition, out _wheelRotation);
                wheelTransforms[i].position = _wheelPosition;
                wheelTransforms[i].rotation = _wheelRotation;
            }
        }

        private void UpdateCarLights()
        {
            _currentBlinkTime += Time.deltaTime;
            if (_currentBlinkTime >= _blinkTime)
            {
                // Subtracting rather than zeroing keeps any overshoot, so the blink rhythm does
                // not drift with frame times.
                _currentBlinkTime -= _blinkTime;
                // The hazard flash toggles each tick while the car has crashed or CarBlink is set.
                // CarBlink is cleared right after, so a single request gives one flash of about
                // half a second: true on one tick, then false on the next.
                _crashBlinkEnabled = !_crashBlinkEnabled && (_car.Crashed || _car.CarBlink);
                _car.CarBlink = false;
                // The turn blink toggles while a left or right turn is set, and is forced off
                // during a hazard flash or after a crash.
                _blinkEnabled = !_crashBlinkEnabled && !_blinkEnabled &&
                                (_car.CarTurnDirection == Direction.Left || _car.CarTurnDirection == Direction.Right) &&
                                !_car.Crashed;
            }

            if (stopLights != null)
            {
                // Stop lights need a speed above 0.5 plus either Braking or wheelBraking.
                var brakingEnabled = (_car.CurrentVelocity > 0.5f && _car.Braking) ||
                                      _car.wheelBraking && _car.CurrentVelocity > 0.5f;
                // A change takes effect only when the state differs and at least 0.5 s of
                // ElapsedTime has passed since the last change.
                if (_lastStopTime + 0.5f < GameManager.Instance.ElapsedTime && _stopEnabled != brakingEnabled)
                {
                    _stopEnabled = brakingEnabled;
                    stopLights.SetActive(brakingEnabled);
                    _lastStopTime = GameManager.Instance.ElapsedTime;
                }
            }

            if (leftLight != null)
            {
                // A hazard flash lights both indicators at once; otherwise each side lights only
                // for its own turn direction.
                leftLight.SetActive((_car.CarTurnDirection == Direction.Left && _blinkEnabled) ||
                                    _crashBlinkEnabled);
            }

            if (rightLight != null)
            {
                rightLight.SetActive((_car.CarTurnDirection == Direction.Right && _blinkEnabled) ||
                                     _crashBlinkEnabled);
            }
        }
    }
}
