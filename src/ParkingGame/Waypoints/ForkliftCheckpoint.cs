/*
 * Runs a parking checkpoint for a forklift vehicle. Once the level and vehicle are ready, it
 * checks every frame, while it is the active waypoint, whether the vehicle has stopped and how
 * closely the cab and trailers sit over their placement outlines. Stopping with enough precision
 * starts the forklift, shows WAIT! and disables the component. The forklift's AnimationEnded
 * callback then shows GO! and marks the animation as played. A vehicle entering the trigger
 * re-enables the component. The floating text follows isActive, playedAnimation and the zone
 * flags, and the settings round-trip through the element parameter dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Levels;
using UnityEngine;

namespace ParkingGame.Waypoints
{
	public class ForkliftCheckpoint : Waypoint, IParkingPoint
	{
        /// <summary>
        /// Set true by VisitWaypoint when this is the active, unvisited waypoint and the first
        /// vehicle collider enters; cleared when the last vehicle collider leaves, or on reset.
        /// </summary>
        public bool IsInFinishZone { get; private set; }

        public GameObject timerObj;
        public Vector3 textOffset;

        /// <summary>
        /// Compared with ParkingPrecision in EndZone. Precision is clamped to 0..1, so a value
        /// above 1 can never be met. On load it is overwritten from the "requiredPrecision"
        /// parameter.
        /// </summary>
        public float requiredPrecision = 0.7f;
        public float RequiredPrecision {
            get {
                return requiredPrecision;
            }
        }
        /// <summary>
        /// Holds the last CalculatePrecisionMultiplayer result. It is refreshed in
        /// HandleVehicleLoaded and in each Update frame that does not trigger the animation.
        /// </summary>
        public float ParkingPrecision { get; private set; }
        /// <summary>
        /// When false, only the distance score counts toward precision.
        /// </summary>
        public bool includeAngleInCalculation;

        private GameObject timerObjectInstance;
        /// <summary>
        /// True between raising ShowBusIndicator and raising HideBusIndicator, so each event fires
        /// once per change of state rather than every frame.
        /// </summary>
        private bool IsBusIndicator;

        private exSpriteFont timer;
        private readonly string goText = "GO!";
        private readonly string waitText = "WAIT!";
        private readonly string stopText = "STOP!";
        private readonly string warningText = "TURN AROUND!";
        /// <summary>
        /// True while the vehicle's Velocity is below 0.22; recomputed in CalculateEndZone.
        /// </summary>
        public bool IsInFinishZoneStopped { get; private set; }

        public float checkpointTimeLeft;
        private float checkpointTimeStart;
        /// <summary>
        /// Number of vehicle-layer colliders currently inside the trigger. Only the first entry and
        /// the last exit change state.
        /// </summary>
        private int collidersCount;
        /// <summary>
        /// Filled lazily by GetTruckPlacement, which is also the only place that sets
        /// vehiclePlacement. Until it has run, SetActive does nothing.
        /// </summary>
        private GameObject truckPlacement;
        private GameObject[] trailerPlacement;
        private GameObject vehiclePlacement;
        private float[] distances;
        private float distance;
        /// <summary>
        /// Summed distance at which the distance score reaches 0.
        /// </summary>
        private float maxRewardedDistance = 20;
        private float distanceMultiplier;
        private float[] angles;
        private float alignment;
        /// <summary>
        /// Summed cab and average trailer angle, in degrees, at which the angle score falls to
        /// 0.05; the score reaches 0 at 1.05 times this angle.
        /// </summary>
        public float maxApproachAngle = 20;
        private float angleMultiplier;


        /// ACTIONS
        public event System.Action<ForkliftCheckpoint> ParkingStarted;
        public event System.Action<ForkliftCheckpoint> ShowBusIndicator;
        public event System.Action<ForkliftCheckpoint> HideBusIndicator;
        ////////////////////////////////////////////////


        [HideInInspector]
        public bool isActive;
        [HideInInspector]
        public bool playedAnimation;

        private PortCustoms.ForkliftController forkliftController;
        private MeshRenderer directionArrow;

        public ForkliftCameraAnimationType animationType;
        private ForkliftCameraAnimation myCameraAnimation;

        #region UNITY_METHODS
        /// <summary>
        /// If the vehicle already exists, setup runs immediately; otherwise it waits for the
        /// manager's events. LevelLoaded unsubscribes itself, while HandleVehicleLoaded stays
        /// subscribed until OnDestroy. The camera animation is created only for types other than
        /// NoAnimation, and every later use null-checks it.
        /// </summary>
        protected override void Start()
		{
			base.Start();

			if (Gameplay.GameManager.Instance.Vehicle != null)
			{
				LevelLoaded();
				HandleVehicleLoaded();
			}
			else
			{
				Gameplay.GameManager.Instance.LevelLoaded += LevelLoaded;
				Gameplay.GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
			}
            if(animationType != ForkliftCameraAnimationType.NoAnimation)
            {
                myCameraAnimation = new ForkliftCameraAnimation(this, animationType);
            }
            playedAnimation = false;
		}

        private void LevelLoaded()
		{
            Gameplay.GameManager.Instance.LevelLoaded -= LevelLoaded;

            VehicleVisualPlacementLift placement = transform.GetComponent<VehicleVisualPlacementLift>();
            if (placement != null && placement.pointerArrow != null)
            {
                // The arrow is shrunk to 60% and hidden here; SetProperText and SetActive show it
                // again while the vehicle still has to park.
                directionArrow = placement.pointerArrow.GetComponentInChildren<MeshRenderer>();
                if (directionArrow != null)
                {
                    directionArrow.transform.localScale *= 0.6f;
                    directionArrow.enabled = false;
                }
            }

            InitTextObject();
		}

		private void HandleVehicleLoaded()
		{
			// Without a forklift controller the component disables itself, so Update never runs.
			// CalculateParkingPrecision also caches the truck and vehicle placements that
			// SetActive and CalculateAngle depend on.
			forkliftController = Gameplay.GameManager.Instance.Vehicle.GetComponentInChildren<PortCustoms.ForkliftController>();
            if (forkliftController == null)
			{
				Debug.LogError("No forklift controller on the scene!");
				this.enabled = false;
				return;
			}
            forkliftController.AnimationEnded += WaitForAnimationFinish;
            this.CalculateEndZone();
            this.CalculateParkingPrecision();
		}

		private void WaitForAnimationFinish()
		{
			// Acts only when this checkpoint started the animation, so a checkpoint that did not
			// trigger it ignores the event. Setting playedAnimation stops Update from triggering
			// the animation again.
			if (isActive)
			{
                if (timer != null)
                {
                    timer.text = goText;
                }
				isActive = false;
				playedAnimation = true;
                if(myCameraAnimation != null)
                {
                    myCameraAnimation.EndAnimation();
                }
			}
		}
        

		private void InitTextObject()
		{
			if (timerObj != null)
			{
                this.timerObjectInstance = Instantiate(timerObj);
                // The default depth of 5 applies when no visual exists; otherwise the visual's
                // depth is used.
                float visualDepth = 5;
                if (waypointVisualInstance != null)
                {
                    visualDepth = waypointVisualInstance.Size.z;
                }

                this.timer = this.timerObjectInstance.transform.GetChild(0).GetComponent<exSpriteFont>();
                if (this.timer != null)
                {
                    this.timer.text = string.Empty;
                }

                TranslatePosition translation = this.timerObjectInstance.AddComponent<TranslatePosition>();
                translation.guiCam = Camera.main;
                translation.worldCam = Cameras.CameraSettingsManager.Instance.CarCamera.camera;
                translation.worldTarget = this.transform;

                // For example, with a depth of 5 and a zero textOffset, the text sits 6 units
                // ahead of and 3 units above the checkpoint in the cab camera, and 4 units above
                // it in the outside camera.
                translation.targetOffsetCabCam = translation.worldTarget.forward * visualDepth * 1.2f + translation.worldTarget.up * 3 + textOffset;
                translation.targetOffsetOutsideCam = translation.worldTarget.up * 4 + textOffset;
                translation.scaleWithDistance = true;
                translation.guiCamDepthOffset = 32.0f;
            }
        }

        /// <summary>
        /// Requires forkliftController, which is set in HandleVehicleLoaded. Disabling the
        /// component stops Update until a vehicle re-enters the trigger. base.VisitWaypoint raises
        /// WaypointVisited, which the override in this class does not do. isActive then means the
        /// animation has started but not ended.
        /// </summary>
        public void TriggerAnimation()
        {
            forkliftController.StartForklift();
            if(myCameraAnimation != null)
            {
                myCameraAnimation.Animate();                
            }
            this.enabled = false;
            base.VisitWaypoint();
            if (directionArrow != null)
            {
                directionArrow.enabled = false;
            }
            isActive = true;
            if (timer != null)
            {
                timer.text = waitText;
            }
        }

        private bool CalculateAngle()
        {
            float angle = 0f;
            
            if (Gameplay.GameManager.Instance.Vehicle != null)
            {
                // Reads the cached truckPlacement. In Update, CalculateParkingPrecision runs
                // before this call and fills the cache.
                angle = Vector3.Angle(Gameplay.GameManager.Instance.Vehicle.transform.forward, truckPlacement.transform.forward);
            }
            
            // More than 90 degrees between the vehicle's forward and the cab outline's forward
            // means the vehicle faces the opposite way.
            if (angle > 90f)
                return true;
            
            return false;
        }

		private void Update()
		{
			// Runs only while the game is started, a vehicle exists and this is the active
			// waypoint.
			if (Gameplay.GameManager.Instance.IsGameStarted && Gameplay.GameManager.Instance.Vehicle != null && WaypointManager.Instance.ActiveWaypoint == this)
			{
                CalculateEndZone();
				// EndZone reads the ParkingPrecision computed in an earlier frame, because this
				// frame's value is only computed in the else branch.
				if (EndZone() && !isActive && !playedAnimation)
				{
					TriggerAnimation();
                    if (!IsBusIndicator)
                    {
                        this.OnShowBusIndicator();
						IsBusIndicator = true;
                    }
				}
				else
				{
					// Worked example with the angle included and maxApproachAngle 20: a cab
					// distance of 3 plus an average trailer distance of 2 gives a distance score
					// of (20-5)/20 = 0.75. An alignment of 10 degrees gives an angle score of
					// (20-10)/20 + 0.05 = 0.55. Precision is (0.75 + 0.55*0.75)/2 ≈ 0.58, below
					// the default requirement of 0.7.
					CalculateParkingPrecision();
                    if (timer != null)
                    {
                        if (IsInFinishZone)
                        {
							// The inequality check avoids reassigning the same text every frame.
							// TURN AROUND! appears only when the vehicle has stopped inside the
							// zone facing backward.
							if (IsInFinishZoneStopped && timer.text != warningText && CalculateAngle())
							{
								timer.text = warningText;
							}
                        }
                        else if (timer.text != stopText)
                        {
                            timer.text = stopText;
                        }
                    }
                    if (IsBusIndicator)
                    {
						this.OnHideBusIndicator();
                        IsBusIndicator = false;
                    }
				}
			}
		}


		public override void OnTriggerEnter(Collider collider)
		{
			// Replaces the base handler, so the pause check there does not apply. Only the first
			// vehicle collider re-enables the component and visits the waypoint; later colliders
			// only increase the count.
			if (collider.gameObject.layer == vehicleLayer)
			{
				if (collidersCount == 0)
				{
                    this.enabled = true;
                    VisitWaypoint();
				}

				this.collidersCount++;
			}
		}

		public void OnTriggerExit(Collider collider)
		{
			if (collider.gameObject.layer == vehicleLayer)
			{
                // When the count drops to zero the vehicle has fully left. A GO! text left over
                // from a finished animation is cleared on any vehicle collider exit.
                this.collidersCount--;
                if (this.collidersCount == 0)
                {
                    this.IsInFinishZone = false;
                }
                if(timer != null && timer.text == goText)
                { 
                    timer.text = string.Empty;
                }
			}
		}

		protected override void OnDestroy()
		{
            // The text object was instantiated without a parent, so it is destroyed explicitly
            // here.
            timer = null;
            if(timerObjectInstance != null)
            {
                Destroy(timerObjectInstance);
            }

			base.OnDestroy();

			if (Gameplay.GameManager.Instance != null)
			{
				Gameplay.GameManager.Instance.LevelLoaded -= LevelLoaded;
				Gameplay.GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
			}
			if (forkliftController != null)
			{
				forkliftController.AnimationEnded -= WaitForAnimationFinish;
			}
            if(myCameraAnimation!= null)
            {
                myCameraAnimation.UnregisterFromEvents();
            }
		}

		/// <summary>
		/// Chooses the text from the state. On the active waypoint: STOP! and the arrow before
		/// parking, WAIT! during the animation, and empty text with the arrow hidden afterwards.
		/// Any other waypoint gets empty text and a hidden arrow.
		/// </summary>
		public void SetProperText()
		{
			if (this.timer == null)
				return;
            
			if (WaypointManager.Instance.ActiveWaypoint == this)
			{
				if (!this.isActive && !this.playedAnimation)
				{
					this.timer.text = this.stopText;
                    if (directionArrow != null)
                    {
                        directionArrow.enabled = true;
                    }
				}
				else
				{
					if (this.isActive && !this.playedAnimation)
					{
						this.timer.text = this.waitText;
					}
					else
					{
                        if (directionArrow != null)
                        {
                            directionArrow.enabled = false;
                        }
                        this.timer.text = string.Empty;
					}
				}
			}
			else
			{
                if (directionArrow != null)
                {
                    directionArrow.enabled = false;
                }

                this.timer.text = string.Empty;
			}
		}
		#endregion

		#region IELEMENT_HANDLERS
		protected override void ElementParametersLoaded()
		{
			base.ElementParametersLoaded();

			if (elementParameters != null)
			{
				// The "requiredPrecision" entry is read unconditionally. textOffset is read only
				// if present and is expected as a float[3], matching what ElementParametersSaving
				// writes. animationType is stored as an int.
				requiredPrecision = (float)elementParameters["requiredPrecision"];
                object objMyTextOffset;
                if (elementParameters.TryGetValue("textOffset", out objMyTextOffset))
                {
                    textOffset.x = ((float[])objMyTextOffset)[0];
                    textOffset.y = ((float[])objMyTextOffset)[1];
                    textOffset.z = ((float[])objMyTextOffset)[2];
                }
                objMyTextOffset = null;
                if(elementParameters.TryGetValue("animationType", out objMyTextOffset))
                {
                    animationType = (ForkliftCameraAnimationType)((int)objMyTextOffset);
                }
                
            }
		}

		protected override void ElementParametersSaving()
		{
			base.ElementParametersSaving();

			if (elementParameters == null)
			{
				elementParameters = new Dictionary<object, object>();
			}

			elementParameters["requiredPrecision"] = requiredPrecision;
            elementParameters["textOffset"] = new float[3] { textOffset.x, textOffset.y, textOffset.z };
            elementParameters["animationType"] = (int)animationType;
		}
		#endregion

		/// <summary>
		/// Returns the checkpoint to its state before any parking attempt. The disabled component
		/// wakes only when a vehicle collider next enters the trigger.
		/// </summary>
		public override void ResetObjectState()
		{
			base.ResetObjectState();

            if(timer != null)
            {
                timer.text = string.Empty;
            }
            if (myCameraAnimation != null)
            {
                myCameraAnimation.ResetState(this);
            }
            collidersCount = 0;
            IsBusIndicator = false;
            if (directionArrow != null)
            {
                directionArrow.enabled = false;
            }
			this.enabled = false;
			IsInFinishZone = false;
			isActive = false;
			playedAnimation = false;
		}

        /// <summary>
        /// Does nothing until both the visual and vehiclePlacement exist, and does not call the
        /// base SetActive. Visibility 0 hides the visual and both outlines, clearing the text
        /// unless the animation is running. Any other value shows them and, on the active waypoint
        /// before the animation, shows STOP! and the arrow.
        /// </summary>
        public override void SetActive(float visibility)
        {
            if (waypointVisualInstance && vehiclePlacement)
            {
                if (visibility == 0)
                {
                    this.enabled = false;
                    waypointVisualInstance.Enabled = false;
                    truckPlacement.SetActive(false);
                    vehiclePlacement.SetActive(false);
                    if (timer != null && !isActive)
                    {
                        timer.text = string.Empty;
                    }
                }
                else
                {
                    if (!waypointVisualInstance.Enabled)
                    {
                        waypointVisualInstance.Enabled = true;
                    }
                    if (timer != null && !isActive && WaypointManager.Instance.ActiveWaypoint == this)
                    {
                        timer.text = stopText;
                        if (directionArrow != null)
                        {
                            directionArrow.enabled = true;
                        }
                    }
                    waypointVisualInstance.Visibility = visibility;
                    vehiclePlacement.SetActive(true);
                    truckPlacement.SetActive(true);
                }
            }
        }

        public override void VisitWaypoint()
        {
            Debug.Log("VISIT WAYPOINT " + this.IsVisited);
            // Raises ParkingStarted only for the active, not yet visited waypoint. Unlike the base
            // method, it does not raise WaypointVisited.
            if (!this.IsVisited && WaypointManager.Instance.ActiveWaypoint == this)
            {
                this.IsInFinishZone = true;
                this.OnParkingStarted();
            }
        }

		protected override void SetupVisual()
		{
            // The visual is sized to the vehicle's total bounds. The collider keeps its own
            // height, but its x and z are divided by the local scale so its world footprint
            // matches the vehicle. For example, a 3-unit-wide vehicle with localScale.x of 2 gives
            // a collider x of 1.5, which is 3 units in world space.
            if (Application.isPlaying)
			{
                GameObject waypointVisual = Resources.Load(waypointVisualPath) as GameObject;
                waypointVisual = Instantiate(waypointVisual);
                this.waypointVisualInstance = waypointVisual.GetComponent<WaypointVisual>();

                BoxCollider bc = (BoxCollider)this.GetComponent<Collider>();
                Vector3 size = Gameplay.GameManager.Instance.VehicleSize.totalBounds.size;
                this.waypointVisualInstance.Size = size;

				size.y = bc.size.y;
                size.x = size.x / transform.localScale.x;
                size.z = size.z / transform.localScale.z;
                bc.size = size;

                this.waypointVisualInstance.Position = this.transform.position;

                this.waypointVisualInstance.transform.localRotation = this.transform.localRotation;
                this.waypointVisualInstance.Enabled = false;
                this.waypointVisualInstance.transform.parent = this.transform;
			}
		}

        private void CalculateEndZone()
        {
            // 0.22 is the speed below which the vehicle counts as stopped.
            this.IsInFinishZoneStopped = Gameplay.GameManager.Instance.Vehicle.Velocity < 0.22f;
        }
        private void CalculateParkingPrecision()
        {
            this.ParkingPrecision = this.CalculatePrecisionMultiplayer();
        }
        private bool EndZone()
        {
            return this.IsInFinishZoneStopped && this.ParkingPrecision >= this.requiredPrecision;
        }


        /// <summary>
        /// The distance score falls linearly from 1 at a summed distance of 0 to 0 at
        /// maxRewardedDistance of 20 and beyond. With angles included, the angle score is 1 at an
        /// alignment of 1 degree or less and 0 at 21 degrees or more. The result then ranges from
        /// half the distance score up to the full distance score.
        /// </summary>
        public float CalculatePrecisionMultiplayer()
        {
            // calculate distance
            distances = CalculateDistances(GetTruckPlacement(), GetTrailerPlacement());
            distance = distances.Sum();
            distanceMultiplier = Mathf.Clamp01((this.maxRewardedDistance - distance) / this.maxRewardedDistance);

            if (!includeAngleInCalculation)
            {
                return distanceMultiplier;
            }

            // calculate angle between Placeholder and vehicle
            angles = CalculateAngles(GetTruckPlacement(), GetTrailerPlacement());
            alignment = angles.Sum();
            angleMultiplier = Mathf.Clamp01((maxApproachAngle - alignment) / this.maxApproachAngle + 0.05f);

            return (distanceMultiplier + angleMultiplier * distanceMultiplier) / 2;
        }

        private float[] CalculateAngles(GameObject truckPlacement, GameObject[] trailerPlacement)
        {
            // The cab angle is measured against the cab outline, and the trailer angle is the
            // average over all trailers. Trailer i is paired with outline i, so the outline array
            // must have an entry for each trailer.
            float cabAngle = 0f;
            float trailerAngle = 0f;

            if (Gameplay.GameManager.Instance.Vehicle != null)
            {
                cabAngle = Vector3.Angle(Gameplay.GameManager.Instance.Vehicle.transform.forward, truckPlacement.transform.forward);
            }

            if (Gameplay.GameManager.Instance.Trailers != null)
            {
                float trailerAngleSum = 0f;
                for (int i = 0; i < Gameplay.GameManager.Instance.Trailers.Length; i++)
                {
                    trailerAngleSum += Vector3.Angle(Gameplay.GameManager.Instance.Trailers[i].transform.forward, trailerPlacement[i].transform.forward);
                }

                trailerAngle = trailerAngleSum / Gameplay.GameManager.Instance.Trailers.Length;
            }

            return new float[] { cabAngle, trailerAngle };
        }


        public float[] CalculateDistances()
        {
            return CalculateDistances(this.GetTruckPlacement(), this.GetTrailerPlacement());
        }

        /// <summary>
        /// Both placements are cached on first use from the VehicleVisualPlacementLift component.
        /// </summary>
        private GameObject[] GetTrailerPlacement()
        {
            if (this.trailerPlacement == null)
            {
                this.trailerPlacement = this.transform.GetComponent<VehicleVisualPlacementLift>().trailerOutlines;
            }
            return this.trailerPlacement;
        }

        private GameObject GetTruckPlacement()
        {
            if (this.truckPlacement == null)
            {
                this.truckPlacement = this.transform.GetComponent<VehicleVisualPlacementLift>().cabOutline;
                this.vehiclePlacement = this.transform.GetComponent<VehicleVisualPlacementLift>().vehiclePlacement;
            }
            return this.truckPlacement;
        }

        private float[] CalculateDistances(GameObject truckPlacement, GameObject[] trailerPlacement)
        {
            // Y is zeroed on both points so only the horizontal offset counts. The result holds
            // the cab distance and the average trailer distance, which
            // CalculatePrecisionMultiplayer adds together.
            float cabDistance = 0f;
            float trailerDistance = 0f;

            Vector3 cabPosition = Gameplay.GameManager.Instance.Vehicle.transform.position;
            cabPosition.y = 0;
            Vector3 placeholderPosition = truckPlacement.transform.position;
            placeholderPosition.y = 0;

            if (Gameplay.GameManager.Instance.Vehicle != null)
            {
                cabDistance = Vector3.Distance(cabPosition, placeholderPosition);
            }

            if (Gameplay.GameManager.Instance.Trailers != null)
            {
                float trailerDistanceSum = 0f;
                for (int i = 0; i < Gameplay.GameManager.Instance.Trailers.Length; i++)
                {
                    Vector3 trailerPosition = Gameplay.GameManager.Instance.Trailers[i].transform.position;
                    Vector3 trailerPlaceholderPosition = trailerPlacement[i].transform.position;
                    trailerPosition.y = 0;
                    trailerPlaceholderPosition.y = 0;
                    trailerDistanceSum += Vector3.Distance(trailerPosition, trailerPlaceholderPosition);
                }

                trailerDistance = trailerDistanceSum / Gameplay.GameManager.Instance.Trailers.Length;
            }

            return new float[] { cabDistance, trailerDistance };
        }

        #region EVENT_INVOKERS
        private void OnParkingStarted()
        {
            if (this.ParkingStarted != null)
            {
                this.ParkingStarted.Invoke(this);
            }
        }
        private void OnShowBusIndicator()
        {
            if (this.ShowBusIndicator != null)
            {
                this.ShowBusIndicator.Invoke(this);
            }
        }
        private void OnHideBusIndicator()
        {
            if (this.HideBusIndicator != null)
            {
                this.HideBusIndicator.Invoke(this);
            }
        }
        #endregion
    }
}
