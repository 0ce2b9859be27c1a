/*
 * Ends a parking level once the vehicle, and its trailers if any, sits nearly still in the
 * end-zone trigger with a parking precision at or above a level-dependent threshold. Trigger enter
 * and exit events feed the in-zone flags. Each frame, Update derives the stopped state, the zone
 * state and, while the game runs, the precision, before the base class checks CanEndGame.
 * Precision combines horizontal distance and facing angle to tagged placement objects.
 */
using System.Linq;
using ParkingGame.Gameplay;
using ParkingGame.Waypoints;
using UnityEngine;

namespace ParkingGame.Levels
{
	public class PreciseParkingFinish:GameFinishMonitor, IParkingPoint
	{
		/// <summary>
		/// This is the distance sum at which the distance factor reaches 0; with 5, a summed
		/// distance of 1 gives (5-1)/5 = 0.8.
		/// </summary>
		public float maxRewardedDistance = 5f;
        public bool includeAngleInCalculation = true;
        /// <summary>
        /// At a summed angle of 30 degrees the angle factor is 0.05, and it clamps to 0 from 31.5
        /// degrees.
        /// </summary>
        public float maxApproachAngle = 30;
        public float ParkingPrecision { get; private set; }

        public float RequiredPrecision { get; private set; }

        public bool InInFinishZoneStopped { get; private set; }

        public bool IsInFinishZone { get; private set; }

        public bool requireAllPartsInEndZone = true;

        private bool isCarInEndZone;
        /// <summary>
        /// Net count of trailer enter minus exit events, shared across all trailers rather than
        /// tracked per index.
        /// </summary>
        private int trailersInEndZone;

        private GameObject truckPlacement;
        private GameObject[] trailerPlacement;

        private float[] distances;
        private float distance;
        private float distanceMultiplier;

        private float[] angles;
        private float alignment;
        private float angleMultiplier;

        protected override void Awake()
        {
            if (Application.isPlaying)
            {
                base.Awake();
                InitSettings();
            }
        }

        protected override void Update()
        {
            if (Application.isPlaying)
            {
                // Runs before CalculateIsInEndZone, so it reads the zone flag from the previous
                // frame, and stopping in the zone is seen one frame late.
                CalculateCanEndGame();
                CalculateIsInEndZone();
                if (GameManager.Instance.IsGameStarted)
                {
                    // Precision keeps its last value while the game is not started.
                    CalculateParkingPrecision();
                }
                base.Update();
            }

        }

        protected override bool CanEndGame ()
		{
            return InInFinishZoneStopped && ParkingPrecision >= RequiredPrecision;
		}

        protected override void EndGame()
        {
            base.EndGame();
            // FinishGame listeners run first, then the engine is stopped.
            GameManager.Instance.Vehicle.StopEngine();
        }

        public override void ResetObjectState()
        {
            base.ResetObjectState();
            // Resets the in-zone flags and threshold and rebinds trigger events; InitCarEvents
            // removes its handlers before adding them, so repeated resets do not stack them.
            InitSettings();
        }

        private void InitSettings()
        {
            isCarInEndZone = false;
            trailersInEndZone = 0;
            SetRequiredParkingPrecision();
            InitCarSettings();
        }

        private void SetRequiredParkingPrecision()
        {
            RequiredPrecision = 0.7f;
            if (GameManager.Instance.LevelIndex < 10)
            {
                // Early levels get a lower bar: LevelIndex 0 needs 0.6, LevelIndex 5 needs 0.7 -
                // 0.5*0.1 = 0.65, and 10 or higher needs 0.7.
                RequiredPrecision -= (1 - (GameManager.Instance.LevelIndex / 10.0f)) * 0.1f;
            }
        }

        private void CalculateIsInEndZone()
        {
            if (GameManager.Instance.Vehicle == null)
			{
                IsInFinishZone = false;
				return;
			}

            // Besides the trigger state, the zone counts only when the vehicle reports a correct
            // approach angle and every waypoint has been visited.
            IsInFinishZone = IsVehicleInEndZone() && GameManager.Instance.Vehicle.CorrectApproachAngle && WaypointManager.Instance.VisitedAll;
        }

        bool IsVehicleInEndZone()
        {
            if (requireAllPartsInEndZone)
            {
               // With requireAllPartsInEndZone set, the car and every trailer must be in the zone,
               // and having no trailers satisfies the trailer part. Otherwise the car or any
               // single trailer is enough.
               return isCarInEndZone && (GameManager.Instance.Trailers == null || trailersInEndZone == GameManager.Instance.Trailers.Length);
            }
            else
            return isCarInEndZone || (GameManager.Instance.Trailers != null && trailersInEndZone > 0);
        }

        private void CalculateCanEndGame()
        {
            if (GameManager.Instance.Vehicle == null)
			{
                InInFinishZoneStopped = false;
				return;
            }

            // Stopped means a speed under 0.22 while in the zone.
            InInFinishZoneStopped = IsInFinishZone && GameManager.Instance.Vehicle.Velocity < 0.22f;
        }

        private void CalculateParkingPrecision()
        {
            if (IsInFinishZone)
            {
                ParkingPrecision = CalculatePrecisionMultiplayer();
            }
            else
            {
                ParkingPrecision = 0;
            }
        }

        public float CalculatePrecisionMultiplayer()
        {
            
            distances = CalculateDistances(GetTruckPlacement(), GetTrailerPlacement());
            // The sum is the car distance plus the average trailer distance, so several trailers
            // weigh no more than one.
            distance = distances.Sum();
            distanceMultiplier = Mathf.Clamp01((maxRewardedDistance - distance) / maxRewardedDistance);

            if (!includeAngleInCalculation)
            {
                return distanceMultiplier;
            }

            angles = CalculateAngles(GetTruckPlacement(), GetTrailerPlacement());
            alignment = angles.Sum();
            // Worked through: a distance factor of 0.8 and a summed angle of 6 give an angle
            // factor of (30-6)/30 + 0.05 = 0.85. The result is (0.8 + 0.85*0.8)/2 = 0.74. A
            // perfect angle clamps to 1 and returns the distance factor, and the angle can at most
            // halve it.
            angleMultiplier = Mathf.Clamp01((maxApproachAngle - alignment) / maxApproachAngle + 0.05f);

            return (distanceMultiplier + (angleMultiplier * distanceMultiplier)) / 2;
        }

        private float[] CalculateAngles(GameObject truckPlacement, GameObject[] trailerPlacement)
        {
            float vehicleAngle = 0, trailerAngle = 0;
            if (GameManager.Instance.Vehicle != null)
            {
                vehicleAngle = Vector3.Angle(GameManager.Instance.Vehicle.transform.forward, truckPlacement.transform.forward);
            }
            if (GameManager.Instance.Trailers != null)
            {
                float angle = 0;
                for (int i = 0; i < GameManager.Instance.Trailers.Length; i++)
                {
                    angle += Vector3.Angle(GameManager.Instance.Trailers[i].transform.forward, trailerPlacement[i].transform.forward);
                }
                // Vector3.Angle gives 0 to 180 degrees; the trailer value is the average over all
                // trailers.
                trailerAngle = angle / GameManager.Instance.Trailers.Length;
            }
            return new float[] { vehicleAngle, trailerAngle };
        }

        public float[] CalculateDistances()
        {
            return CalculateDistances(GetTruckPlacement(), GetTrailerPlacement());
        }

        private GameObject[] GetTrailerPlacement()
        {
            if (trailerPlacement == null)
            {
                trailerPlacement = GameObject.FindGameObjectsWithTag("TrailerPlacement");
                // Found once and cached. Sorting by name makes placement i pair with Trailers[i],
                // so there must be at least as many tagged placements as trailers.
                trailerPlacement = trailerPlacement.OrderBy(x => x.name).ToArray();
            }
            return trailerPlacement;
        }

        private GameObject GetTruckPlacement()
        {
            if (truckPlacement == null)
            {
                truckPlacement = GameObject.FindWithTag("TruckPlacement");
            }
            return truckPlacement;
        }

        private float[] CalculateDistances(GameObject truckPlacement, GameObject[] trailerPlacement)
        {
            float vehicleDistance = 0, trailerDistance = 0;
            Vector3 truckPos = GameManager.Instance.Vehicle.transform.position;
            // Zeroing y measures only horizontal distance; for example, a car at (3,1,4) and a
            // placement at (0,0,0) are 5 apart.
            truckPos.y = 0;
            Vector3 truckPlacementPos = truckPlacement.transform.position;
            truckPlacementPos.y = 0;
            if (GameManager.Instance.Vehicle != null)
            {
                vehicleDistance = Vector3.Distance(truckPos, truckPlacementPos);
            }
            if (GameManager.Instance.Trailers != null)
            {
                float trailerDistanceSum = 0;
                for (int i = 0; i < GameManager.Instance.Trailers.Length; i++)
                {
                    Vector3 trailerPos = GameManager.Instance.Trailers[i].transform.position;
                    Vector3 trailerPlacementPos = trailerPlacement[i].transform.position;
                    trailerPos.y = 0;
                    trailerPlacementPos.y = 0;
                    trailerDistanceSum += Vector3.Distance(trailerPos, trailerPlacementPos);
                }
                trailerDistance = trailerDistanceSum / GameManager.Instance.Trailers.Length;
            }

            return new float[] { vehicleDistance, trailerDistance };
        }

        private void InitCarSettings()
        {
            if (GameManager.Instance.Vehicle != null)
            {
                InitCarEvents();
            }
            else
            {
                // With no vehicle yet, binding waits for VehicleLoaded; the handler unsubscribes
                // itself, so it runs once.
                GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
            }

        }

        private void HandleVehicleLoaded()
        {
            GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
            InitCarEvents();
        }

        private void InitCarEvents()
        {
            GameManager.Instance.Vehicle.EndGameTriggerEntered -= CarInEndZone;
            GameManager.Instance.Vehicle.EndGameTriggerExited -= CarOutOfEndZone;
            GameManager.Instance.Vehicle.EndGameTriggerEntered += CarInEndZone;
            GameManager.Instance.Vehicle.EndGameTriggerExited += CarOutOfEndZone;

            if (GameManager.Instance.Trailers != null)
            {
                for (int i = 0; i < GameManager.Instance.Trailers.Length; i++)
                {
                    GameManager.Instance.Trailers[i].EndGameTriggerEntered -= TrailerInEndZone;
                    GameManager.Instance.Trailers[i].EndGameTriggerExited -= TrailerOutOfEndZone;
                    GameManager.Instance.Trailers[i].EndGameTriggerEntered += TrailerInEndZone;
                    GameManager.Instance.Trailers[i].EndGameTriggerExited += TrailerOutOfEndZone;
                }
            }
        }

        private void CarInEndZone(Transform trigger)
        {
            isCarInEndZone = true;
        }

        private void CarOutOfEndZone(Transform trigger)
        {
            isCarInEndZone = false;
        }

        private void TrailerInEndZone(Transform trigger, int index)
        {
            trailersInEndZone++;
        }

        private void TrailerOutOfEndZone(Transform trigger, int index)
        {
            trailersInEndZone--;
        }
    }
}
