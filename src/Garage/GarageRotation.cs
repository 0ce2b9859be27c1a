/*
 * Turns either the outside camera's parent or the platform's parent around a vertical axis every
 * frame, driven by touches on this TouchSurface, and zooms the outside camera for each garage
 * vehicle. LateUpdate calls whichever angle method is currently selected. At rest the speed eases
 * back toward a small idle spin, while a touch steers it by horizontal finger movement. Touch down
 * swaps in the touch method and stores the touch; touch up or cancel restores the idle method and
 * clears it. When zoomCamera is set, it listens to GarageManager.GarageVehicleChanged and moves
 * the camera to the vehicle's cameraZPos.
 */
using System;
using UnityEngine;
using Performance;
using Settings;


namespace Garage
{
    public class GarageRotation : TouchSurface
    {
        private Transform rotatedTransform;
        /// <summary>
        /// Vector3.up when switchRotationDirection is set, otherwise Vector3.down; flipping it
        /// reverses every spin.
        /// </summary>
        private Vector3 axis;

        public enum RotableObjects
        {
            None,
            OutsideCamera,
            Platform,
        }

        public RotableObjects rotableObject;
        public Transform outsideCameraParent;
        public Transform platformParent;

        /// <summary>
        /// Runs every LateUpdate; the touch handlers swap it, so the idle spin and touch steering
        /// never run in the same frame.
        /// </summary>
        private Action<ObserverTouch> AngleCalculationMethod;

        /// <summary>
        /// Values are degrees per frame passed to Transform.Rotate; maxAngle caps a drag and
        /// defaultAngle is the idle spin.
        /// </summary>
        private float maxAngle = 10f;
        private float defaultAngle = 0.15f;
        private float platformRotationAngle;
        /// <summary>
        /// -1 means no previous sample, so the first frame of a drag only records a reference x.
        /// </summary>
        private float lastTouchPos = -1;

        public bool switchRotationDirection;

        ObserverTouch touch;
        public bool zoomCamera = true;
        public Camera outsideCamera;
        public Transform platformObject;
        public float targetCarViewportWidth = 0.8f;


        protected override void Awake()
        {
            base.Awake();

            platformRotationAngle = defaultAngle;
            
            if (switchRotationDirection)
            {
                axis = Vector3.up;
            }
            else
            {
                axis = Vector3.down;
            }

            // With None, rotatedTransform stays null and NOP is used, so the Rotate calls that
            // would need rotatedTransform never run.
            switch (rotableObject)
            {
                case RotableObjects.None:
                    platformRotationAngle = 0f;
                    rotatedTransform = null;
                    AngleCalculationMethod = NOP;
                    break;
                case RotableObjects.OutsideCamera:
                    rotatedTransform = outsideCameraParent;
                    AngleCalculationMethod = NoTouchAngleCalculation;
                    break;
                case RotableObjects.Platform:
                    rotatedTransform = platformParent;
                    AngleCalculationMethod = NoTouchAngleCalculation;
                    break;
                default:
                    break;
            }
            if(zoomCamera)
            GarageManager.Instance.GarageVehicleChanged += ZoomCamera;
        }

        protected override void Start()
        {
            base.Start();
            if (zoomCamera)
            {
                // Zooms to the vehicle already selected at start, without waiting for a change
                // event.
                ZoomCamera(GarageVehiclesList.Instance.CurrentGarageVehicle);
                Debug.Log(GarageVehiclesList.Instance.CurrentGarageVehicle.name);
            }
        }

        private void LateUpdate()
        {
            AngleCalculationMethod(touch);
        }

        private void OnDestroy()
        {
            if (GarageManager.Instance != null)
            {
                GarageManager.Instance.GarageVehicleChanged -= ZoomCamera;
            }
        }

        float CalculateAngle(float delta)
        {
            // On a 1000-pixel-wide screen, a 50-pixel move gives 50 / 100 = 0.5, times 10 = 5
            // degrees; the clamp keeps results in 0.15..10, so a 200-pixel flick also gives 10.
            float multiply = Mathf.Abs(delta) / (Screen.width / 10.0f);
            float angle = multiply * maxAngle;

            return Mathf.Clamp(angle, defaultAngle, maxAngle);
        }

        void NoTouchAngleCalculation(ObserverTouch touch)
        {
            lastTouchPos = -1;
            // Each frame closes 4% of the gap to defaultAngle, so a speed of -10 left by a
            // leftward drag decays, crosses zero and settles on the idle 0.15 spin.
            platformRotationAngle = Mathf.Lerp(platformRotationAngle, defaultAngle, 0.04f);
            rotatedTransform.Rotate(axis, platformRotationAngle);
        }

        void TouchAngleCalculation(ObserverTouch touch)
        {
            // The first sampled frame of a drag only stores lastTouchPos; later frames compare
            // with the previous frame's x.
            if (lastTouchPos > 0)
            {
                float deltaX = touch.position.x - lastTouchPos;
                float angle = CalculateAngle(deltaX);

                // CalculateAngle returns a positive size, and the sign is applied here; moves
                // within 0.1 pixels either way count as holding still and ease the speed toward
                // zero.
                if (deltaX > 0.1f)
                {
                    platformRotationAngle = Mathf.Lerp(platformRotationAngle, angle, 0.2f);
                }
                else if (deltaX < -0.1f)
                {
                    platformRotationAngle = Mathf.Lerp(platformRotationAngle, -angle, 0.2f);
                }
                else
                {
                    platformRotationAngle = Mathf.Lerp(platformRotationAngle, 0, 0.2f);
                }
            }
            lastTouchPos = touch.position.x;

            // Rotation is applied on every touch frame, so the object keeps turning at the eased
            // speed while the finger rests.
            rotatedTransform.Rotate(axis, platformRotationAngle);
        }

        void NOP(ObserverTouch ot) { }

        #region Callbacks

        public override void HandleColliderMoving(ObserverTouch touch)
        {
            base.HandleColliderMoving(touch);
            // The latest touch is kept so TouchAngleCalculation reads its current position in
            // LateUpdate.
            this.touch = touch;
        }

        public override void HandleColliderTouchDown(ObserverTouch touch)
        {
            base.HandleColliderTouchDown(touch);
            if (rotableObject == RotableObjects.None)
            {
                AngleCalculationMethod = NOP;
            }
            else
            {
                AngleCalculationMethod = TouchAngleCalculation;
            }

            this.touch = touch;
        }

        public override void HandleColliderTouchUp(ObserverTouch touch)
        {
            base.HandleColliderTouchUp(touch);
            if (rotableObject == RotableObjects.None)
            {
                AngleCalculationMethod = NOP;
            }
            else
            {
                AngleCalculationMethod = NoTouchAngleCalculation;
            }
            // The idle method and NOP ignore their argument, so the cleared touch is never read.
            touch = null;
        }

        public override void HandleColliderTouchCancel(ObserverTouch touch)
        {
            base.HandleColliderTouchCancel(touch);
            if (rotableObject == RotableObjects.None)
            {
                AngleCalculationMethod = NOP;
            }
            else
            {
                AngleCalculationMethod = NoTouchAngleCalculation;
            }
            touch = null;
        }

        #endregion

        public void ZoomCamera(GarageVehicle garageVehicle)
        {
            // ShopManage's purchase check runs on every vehicle change before the camera moves.
            ShopManage._instance.CheckBuy();
            Debug.Log(GarageVehiclesList.Instance.currentIndex);
            Debug.Log(garageVehicle);

            GameObjectAnimation gameObjectAnimation = outsideCamera.GetComponent<GameObjectAnimation>();
            if (gameObjectAnimation)
            {
                gameObjectAnimation.Stop();
            }
            var zpos = garageVehicle.cameraZPos;
            // The target holds only a z value from the vehicle; its x and y are zero.
            var targetPosVector = (zpos * Vector3.forward);
            // Without a GameObjectAnimation on the camera, the camera is not moved at all.
            if (gameObjectAnimation)
            {
                gameObjectAnimation.Stop();
                gameObjectAnimation.animationData[(int)AnimationData.AnimationType.Move].positionFrom = outsideCamera.transform.localPosition;
                gameObjectAnimation.animationData[(int)AnimationData.AnimationType.Move].positionTo = targetPosVector;
                gameObjectAnimation.Play();
            }
        }
         /// <summary>
         /// Finds the camera distance at which the vehicle spans a target share of the viewport,
         /// and returns at once when PlacementManager has no camera.
         /// </summary>
         void ZoomCameraOld(GarageVehicle garageVehicle)
        {
            if (PlacementManager.Instance.Cam == null)
            {
                    return;
            }
            GameObjectAnimation gameObjectAnimation = outsideCamera.GetComponent<GameObjectAnimation>();
            if (gameObjectAnimation)
            {
                gameObjectAnimation.Stop();
            }

            // The edges are the vehicle position plus and minus MaxWidth along the camera's right
            // axis; their viewport gap is the current on-screen width.
            Vector3 rightEdge = garageVehicle.transform.position + outsideCamera.transform.right * garageVehicle.MaxWidth;
            Vector3 leftEdge = garageVehicle.transform.position - outsideCamera.transform.right * garageVehicle.MaxWidth;
            Vector3 leftEdgeViewport = outsideCamera.WorldToViewportPoint(leftEdge);
            Vector3 rightEdgeViewport = outsideCamera.WorldToViewportPoint(rightEdge);

            float totalWidthVPNow = Mathf.Abs(rightEdgeViewport.x - leftEdgeViewport.x);
            float distToCarNow = Vector3.Distance(outsideCamera.transform.position, garageVehicle.transform.position);

            // Screen.width / Screen.height is an int division, so a 1920x1080 screen gives 1 and a
            // target of 0.8 * 1 / 1.333 = 0.6.
            float targetVPWidth = targetCarViewportWidth * (Screen.width / Screen.height) / (16f / 12f);

            // Distance scales inversely with on-screen width: at 10 units showing 0.3 with a
            // target of 0.6, the new distance is 10 * 0.3 / 0.6 = 5.
            float distToCarTarget = distToCarNow * totalWidthVPNow / targetVPWidth;
            Vector3 targetCameraPosOffset = -outsideCamera.transform.InverseTransformDirection(outsideCamera.transform.forward) * (distToCarTarget - distToCarNow);

            float camAngle = Vector3.Angle(outsideCamera.transform.forward, Vector3.down) * Mathf.Deg2Rad;

            // The offset length is split into y and z using the camera's angle from straight down,
            // with signs taken from the offset's z.
            Vector3 targetPos = new Vector3(0,
                            -Mathf.Sign(targetCameraPosOffset.z) * Mathf.Cos(camAngle) * targetCameraPosOffset.magnitude,
                             Mathf.Sign(targetCameraPosOffset.z) * Mathf.Sin(camAngle) * targetCameraPosOffset.magnitude
                            );


            if (gameObjectAnimation)
            {
                gameObjectAnimation.Stop();
                gameObjectAnimation.animationData[(int)AnimationData.AnimationType.Move].positionFrom = outsideCamera.transform.localPosition;
                gameObjectAnimation.animationData[(int)AnimationData.AnimationType.Move].positionTo = targetPos;
                gameObjectAnimation.Play();
            }
            else
            {
                // Without an animation, the offset is added to the position at once.
                outsideCamera.transform.localPosition += targetPos;
            }
        }
    }
}
