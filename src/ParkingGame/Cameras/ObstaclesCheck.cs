/*
 * Keeps the car camera out of geometry. Each frame it casts rays from the target toward every
 * camera collider point; if any hit lands closer than the wanted distance, it pulls the camera in
 * and caps its distance limits. Once the rays are clear it restores the player's distance, limits
 * and damping. While forcing, preferedDistance holds the distance to return to and is updated
 * through the camera's DistanceChanged event. On devices faster than Medium_Slow, a transparency
 * controller covering the vehicle and trailers switches on when the camera is forced very close.
 */
using Performance;

using ParkingGame.Gameplay;

using System.Collections.Generic;

using UnityEngine;

namespace ParkingGame.Cameras
{
    public class ObstaclesCheck : MonoBehaviour
    {
        public LayerMask collisionLayerMask;
        public GameObject[] cameraColliders;

        private bool disableRenderers = true;

        private bool isForcingDistance;

        private float preferedMaxDistance;
        private float preferedMinDistance;
        private float preferedDistance;
        private float preferedDistanceDampeningSpeed;
        private float bufferDistance;
        /// <summary>
        /// 30% of the farthest collider's absolute local z. For example, colliders at z -2 and 1.5
        /// give 0.6.
        /// </summary>
        private float maxLerpDistance;

        private ObjectTransparencyController transparencyController;

        private float distanceDampeningSpeed = 10f;
        /// <summary>
        /// Keeps the camera 0.1 in front of a hit point when the hit is at least that far away.
        /// </summary>
        private float bufferExtraOffset = 0.1f;
        private float setDistance;
        private float maxLerpDistanceRatio = 0.3f;

        private Component[] rends;
        private CarCameras carCamera;

        private void Awake()
        {
            if (DevicePerformance.Instance.IsInitialized)
            {
                HandlePerformanceInitialized();
            }
            else
            {
                DevicePerformance.Instance.PerformanceInitialized += HandlePerformanceInitialized;
            }

            if (carCamera == null)
            {
                carCamera = GetComponent<CarCameras>();
            }

            if (carCamera != null)
            {
                carCamera.DistanceChanged += HandleDistanceChanged;
            }

            // cameraColliders must be assigned; an empty array leaves maxLerpDistance at 0.
            for (int i = 0; i < cameraColliders.Length; i++)
            {
                maxLerpDistance = Mathf.Max(maxLerpDistance, Mathf.Abs(cameraColliders[i].transform.localPosition.z));
            }
            maxLerpDistance *= maxLerpDistanceRatio;
        }

        private void OnDestroy()
        {
            if (carCamera != null)
            {
                carCamera.DistanceChanged -= HandleDistanceChanged;
            }
            if (GameManager.Instance != null)
            {
                GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
            }
            if (DevicePerformance.Instance != null)
            {
                DevicePerformance.Instance.PerformanceInitialized -= HandlePerformanceInitialized;
            }
        }

        private void Update()
        {
            if (carCamera.target == null)
                return;

            bool colliding = false;
            // Starts from the preferred distance, and every shorter hit lowers it.
            bufferDistance = preferedDistance;

            RaycastHit hit = new RaycastHit();

            for (int i = 0; i < cameraColliders.Length; i++)
            {
                Vector3 direction = cameraColliders[i].transform.position - carCamera.target.transform.position;

                Debug.DrawRay(carCamera.target.transform.position, direction, Color.red);
                if (!isForcingDistance)
                {
                    // Outside forced mode, the preferred distance tracks the camera's current
                    // distance.
                    preferedDistance = carCamera.distance;
                }

                // The ray length is preferedDistance minus the collider's local z, so a collider
                // behind the camera lengthens the ray. With distance 5 and z = -1 the ray is 6; a
                // hit at 3 gives a buffer of 2.9, and a hit at 0.05 gives 0.05.
                if (Physics.Raycast(carCamera.target.transform.position, direction, out hit, preferedDistance - cameraColliders[i].transform.localPosition.z, collisionLayerMask) && hit.distance < bufferDistance)
                {
                    if (hit.distance >= bufferExtraOffset)
                    {
                        bufferDistance = hit.distance - bufferExtraOffset;
                    }
                    else
                    {
                        bufferDistance = hit.distance;

                    }
                    colliding = true;
                }
            }

            // Forcing applies only outside the cabin view, and only when a hit pulled the buffer
            // below the preferred distance.
            if (CameraSettingsManager.Instance.CurrentCamType != CameraType.Cabin && colliding && bufferDistance < preferedDistance)
            {
                // On entering forced mode, the player's limits, distance and damping are stored
                // once, and the faster damping is swapped in.
                if (!isForcingDistance)
                {
                    preferedMaxDistance = carCamera.distanceMax;
                    preferedMinDistance = carCamera.distanceMin;
                    preferedDistance = carCamera.distance;
                    isForcingDistance = true;
                    preferedDistanceDampeningSpeed = carCamera.distanceDamping;
                    carCamera.distanceDamping = distanceDampeningSpeed;
                    carCamera.SetDistance(bufferDistance);
                    carCamera.distance = GetLimitedDistance();
                }
                // Above the player's minimum, only the maximum is capped and transparency stays
                // off. Otherwise the minimum is lowered too and the vehicle turns transparent,
                // because the camera is very close.
                if (bufferDistance > preferedMinDistance)
                {
                    carCamera.distance = GetLimitedDistance();
                    carCamera.distanceMax = carCamera.distance;
                    if (disableRenderers)
                    {
                        if (transparencyController != null)
                        {
                            transparencyController.SetTransparency(false);
                        }
                        carCamera.distanceMin = preferedMinDistance;
                    }
                }
                else
                {
                    if (disableRenderers)
                    {
                        if (transparencyController != null)
                        {
                            transparencyController.SetTransparency(true);
                        }
                        carCamera.distanceMin = GetLimitedDistance();
                    }
                    carCamera.distanceMax = GetLimitedDistance();
                }
            }
            else
            {
                // With clear rays and forced mode active, the stored limits, distance and damping
                // are put back once and forced mode ends.
                if (!isForcingDistance)
                    return;

                carCamera.distanceMax = preferedMaxDistance;
                if (disableRenderers)
                {
                    carCamera.distanceMin = preferedMinDistance;
                    if (transparencyController != null)
                    {
                        transparencyController.SetTransparency(false);
                    }
                }
                carCamera.distance = preferedDistance;
                isForcingDistance = false;
                carCamera.distanceDamping = preferedDistanceDampeningSpeed;
            }
        }

        /// <summary>
        /// Pulls the camera a further maxLerpDistance inward unless the buffer is smaller than
        /// that. With a buffer of 2.9 and maxLerpDistance 0.6 the result is 2.3; a buffer of 0.4
        /// stays 0.4.
        /// </summary>
        private float GetLimitedDistance()
        {
            if (bufferDistance >= maxLerpDistance)
            {
                return bufferDistance - maxLerpDistance;
            }
            return bufferDistance;
        }

        private void HandlePerformanceInitialized()
        {
            // Slower devices never get a controller, and the null checks in Update then skip the
            // transparency calls.
            if (!DevicePerformance.Instance.ClassSlowerEqual(DevicePerformanceClass.Medium_Slow))
            {
                transparencyController = gameObject.AddComponent<ObjectTransparencyController>();
                GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;

                // A vehicle loaded before this point is set up at once instead of waiting for the
                // event.
                if (GameManager.Instance.Vehicle != null)
                {
                    HandleVehicleLoaded();
                }
            }
        }

        private void HandleVehicleLoaded()
        {
            // Rebuilt on every vehicle load, so the controller covers the current vehicle and any
            // trailers.
            List<GameObject> renderedObjects = new List<GameObject>();
            renderedObjects.Add(GameManager.Instance.Vehicle.gameObject);
            if (GameManager.Instance.Trailers != null)
            {
                for (int i = 0; i < GameManager.Instance.Trailers.Length; i++)
                {
                    renderedObjects.Add(GameManager.Instance.Trailers[i].gameObject);
                }
            }
            transparencyController.Init(renderedObjects.ToArray());
        }

        private void HandleDistanceChanged(bool allowIncrease)
        {
            // While forcing, the player's zoom updates the return distance. Any change counts when
            // increases are allowed; otherwise only a distance between the stored minimum and the
            // current preferred value is taken.
            if (isForcingDistance && (allowIncrease
                || (carCamera.distance < preferedDistance && carCamera.distance > preferedMinDistance)))
            {
                preferedDistance = carCamera.distance;
            }
        }
    }
}
