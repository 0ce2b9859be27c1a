/*
 * Parking-spot waypoint that the vehicle must enter, stop in and hold long enough to complete.
 * Trigger enter and exit track how many vehicle colliders are inside and switch IsInFinishZone.
 * While this is the active waypoint, Update compares the vehicle and trailers with the placement
 * outlines to get a precision value. Once the vehicle is slow and precise enough, a 3-2-1
 * countdown runs on the shared CheckPointCounter, and at zero the component disables itself and
 * calls the base VisitWaypoint. Placement objects are fetched lazily from the
 * VehicleVisualPlacementLift component, and the outline frame fades between colours through a
 * coroutine.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using ParkingGame.Levels;
using UnityEngine;

namespace ParkingGame.Waypoints {
	
	public class Checkpoint : Waypoint, IParkingPoint {

		public GameObject timerObj;
		public Vector3 textOffset;
		public float checkpointTime = 10;
		public float CounterTimeDeactivation;
		/// <summary>
		/// Precision, from 0 to 1, that ParkingPrecision must reach before the countdown may run.
		/// </summary>
		public float requiredPrecision = 0.7f;
		public bool IsInFinishZone {get; private set;}
		public float RequiredPrecision {get { return requiredPrecision;}}
		public float ParkingPrecision { get;private set;}
	    public bool includeAngleInCalculation;

        readonly string goText = "GO!";
        readonly string stopText = "STOP!";

	    public bool IsInFinishZoneStopped {get; private set;}
		public event Action<Checkpoint> ParkingStarted;    

        GameObject timerObjectInstance;
        bool IsBusIndicator;
        private exSpriteFont timer;
	    /// <summary>
	    /// Recomputed each frame while counting down, and reset to checkpointTime whenever the
	    /// vehicle moves or loses precision.
	    /// </summary>
	    public float checkpointTimeLeft;
	    private float checkpointTimeStart;

		
		protected override void Start(){
			
			base.Start();
			
			checkpointTimeLeft = checkpointTime;
			initialCheckpointTime = checkpointTime;

			// The placement and text can only be built once a vehicle exists, so otherwise setup
			// waits for LevelLoaded.
			if(GameManager.Instance.Vehicle != null) {
				GetTruckPlacement();
				SetVehiclePlacementFrameColor(0);
				InitTextObject();
			}
			else {
				GameManager.Instance.LevelLoaded += HandleVehicleLoaded;
			}

			if(counter == null && CheckPointCounter.instance != null)
				counter = CheckPointCounter.instance;
		}

		void OnDisable() {
			if(timer != null)
				timer.text = string.Empty;
		}

		void HandleVehicleLoaded() {
			// Unsubscribes first so this setup runs only once.
			GameManager.Instance.LevelLoaded -= HandleVehicleLoaded;
			GetTruckPlacement();
			SetVehiclePlacementFrameColor(0);
			
			InitTextObject();
		}
				
		void InitTextObject() {

			if(timerObj != null) {

				timerObjectInstance = Instantiate(timerObj) as GameObject;
				
				var size = 5f;
				if(waypointVisualInstance != null) {
					// The visual's depth sets how far ahead of the checkpoint the text sits in the
					// cab camera. The default of 5 gives 6 units forward.
					size = waypointVisualInstance.Size.z;
				}
				
				var timerGameObject = timerObjectInstance.transform.GetChild(0).gameObject;

				timer = timerGameObject.GetComponent<exSpriteFont>();
				if(timer != null)
					timer.text = string.Empty;
				
				
				// TranslatePosition keeps the text over this checkpoint on screen, with one offset
				// for the cab camera and another for outside cameras.
				TranslatePosition translatePosition = timerObjectInstance.AddComponent<TranslatePosition>();
				translatePosition.guiCam = Camera.main;
				translatePosition.worldCam = CameraSettingsManager.Instance.CarCamera.camera;
				translatePosition.worldTarget = transform;
				translatePosition.targetOffsetCabCam = size * 1.2f * translatePosition.worldTarget.forward + translatePosition.worldTarget.up * 3 + textOffset;
				translatePosition.targetOffsetOutsideCam = (translatePosition.worldTarget.up * 4 )+ textOffset;
				
				translatePosition.scaleWithDistance = true;
				translatePosition.guiCamDepthOffset = 32;
			}
		}

	    float maxRewardedDistance = 20;
	    public float maxApproachAngle = 20;
			
		
		void Update(){

            // Nothing runs before the game starts, without a vehicle, or for checkpoints that are
            // not the active waypoint.
            if (!GameManager.Instance.IsGameStarted || GameManager.Instance.Vehicle == null)
                return;

            if (WaypointManager.Instance.ActiveWaypoint != this){

				if(timer != null && timer.text != string.Empty)
					timer.text = string.Empty;

                return;
            }


			if(IsInFinishZone) {

				CalculateEndZone();

				// EndZone reads ParkingPrecision from the last frame in which the vehicle was not
				// yet settled, because precision is only recomputed in the else branch. While the
				// vehicle stays stopped and precise, that value is frozen.
				if(EndZone() && checkpointTimeLeft <= checkpointTime) {
					// checkpointTimeStart was last set in the else branch, so the countdown starts
					// when the vehicle settles. With checkpointTime 10 and settling at elapsed
					// 100, elapsed 104 gives 6 seconds left.
					checkpointTimeLeft = checkpointTime - (GameManager.Instance.ElapsedTime - checkpointTimeStart);

					if(CheckPointCounter.instance != null && timer != null) {

						// initialCheckpointTime holds the checkpointTime captured in Start, so the
						// thirds stay fixed even if checkpointTime is later reloaded.
						var text = SetTextBasedOnTime(initialCheckpointTime);
						timer.text = string.Empty;

						if(counter.GetText() != text) {
							counter.SetText(text);
							SetColorOnCheckpointCounter(text);
						}

						if(!counter.GetFontActive()) {
							counter.SetFontActive(true);
						}

						if(checkpointTimeLeft <= 0) {
							counter.SetText(goText);
							SetColorOnCheckpointCounter(goText);
							SetVehiclePlacementFrameColor(0);
							// Disabling stops further Update calls. The call goes to the base
							// VisitWaypoint, skipping this class's override.
							enabled = false;
							base.VisitWaypoint();
						}
					}

					// The flag makes the show and hide events fire once per transition instead of
					// every frame.
					if(!IsBusIndicator) {
						OnShowBusIndicator();
						IsBusIndicator = true;
					}
				}
				else {
                    CalculateParkingPrecision();

					if(timer != null) {
						if(counter.GetText() != string.Empty) {
							counter.SetText(string.Empty);
						}

						// alignment is the summed truck and trailer angle from the last precision
						// calculation. It is only updated when includeAngleInCalculation is set,
						// otherwise it stays 0 and STOP! is shown.
						if(alignment < 90)
							timer.text = stopText;
						else
							timer.text = "TURN AROUND!";
					}

					if(IsBusIndicator) {
						OnHideBusIndicator();
						IsBusIndicator = false;
					}

					if(counter.GetFontActive()) {
						counter.SetFontActive(false);
					}

					// Keeps pushing the countdown start forward until the vehicle settles.
					checkpointTimeStart = GameManager.Instance.ElapsedTime;
					checkpointTimeLeft = checkpointTime;
				}	
			} else if(timer != null) {
				timer.text = stopText;
			}
		}

	    float initialCheckpointTime;

		/// <summary>
		/// Splits totalTime into thirds: with totalTime = 9, time left 6..9 gives "3", 3..6 gives
		/// "2", below 3 gives "1", and 0 or less gives "GO!".
		/// </summary>
		public string SetTextBasedOnTime(float totalTime) {
			if(checkpointTimeLeft > 0) {
				if(checkpointTimeLeft >= (2 * totalTime / 3)) {
					return "3";
				}
				else if(checkpointTimeLeft < (2 * totalTime / 3) && checkpointTimeLeft >= (totalTime / 3)) {
					return "2";
				}
				else if(checkpointTimeLeft < totalTime / 3) {
					return "1";
				}
				else if(checkpointTimeLeft <= 0) {
					return "GO!";
				}
				else {
					return "";
				}
			}
			else return "GO!";
		}

		/// <summary>
		/// Maps countdown text to counter colours, from red at 3 to green at 1. GO! is shown as a
		/// green message through SetMessage.
		/// </summary>
		public void SetColorOnCheckpointCounter(string text) {

			switch(text) {
			case "1":
				counter.SetColor(Color.green);
				break;
			case "2":
				counter.SetColor(Color.yellow);
				break;
			case "3":
				counter.SetColor(Color.red);
				break;
			case "GO!":
                counter.SetMessage(Color.green, goText, 2);
				break;
			case "STOP!":
				counter.SetColor(Color.red);
				break;
			}
		}     

		public override void OnTriggerEnter(Collider collider){
		    Debug.Log("sdsadasdasd");

		    if (collider.gameObject.layer == vehicleLayer){

                // Only the first vehicle collider to enter starts the visit, so a vehicle with
                // several colliders triggers it once.
                if (collidersCount == 0){
                    enabled = true;
                    VisitWaypoint();
                }

                collidersCount++;
            }
		}

		int collidersCount;

		public void OnTriggerExit(Collider collider){

			if (collider.gameObject.layer == vehicleLayer){

                collidersCount--;

                // The finish zone ends only when the last vehicle collider has left.
                if (collidersCount == 0)
                    IsInFinishZone = false;

				if(timer != null && timer.text == goText) {
					timer.text = string.Empty;
				}

				// A GO! that is already showing is left visible on exit, and any other counter
				// text is hidden.
				if(counter.GetText() != goText) {
					counter.SetFontActive(false);
				}

				if(IsVisited) {
					SetVehiclePlacementFrameColor(0);
				}
            }
		}



		protected override void OnDestroy(){
			timer = null;

			if(timerObjectInstance != null)
				Destroy(timerObjectInstance);

			base.OnDestroy();

            if (GameManager.Instance != null)
			    GameManager.Instance.LevelLoaded -= HandleVehicleLoaded;
		}

		/// <summary>
		/// The casts unbox, so the stored values must be floats. textOffset is optional and must be
		/// a three-element float array.
		/// </summary>
		protected override void ElementParametersLoaded() {
			base.ElementParametersLoaded();
			
			if(elementParameters != null) {
				checkpointTime = (float)elementParameters["checkpointTime"];
				requiredPrecision = (float)elementParameters["requiredPrecision"];

				object savedOffset;

				if (elementParameters.TryGetValue("textOffset", out savedOffset)){
					var offset = (float[]) savedOffset;
					textOffset.x = offset[0];
					textOffset.y = offset[1];
					textOffset.z = offset[2];
				}
			}
		}

		protected override void ElementParametersSaving() {
			base.ElementParametersSaving();
			
			if(elementParameters == null) {
				elementParameters = new Dictionary<object, object>();
			}

			elementParameters["checkpointTime"] = checkpointTime;
			elementParameters["requiredPrecision"] = requiredPrecision;
			elementParameters["textOffset"] = new float[]{textOffset.x, textOffset.y,textOffset.z};
		}

		/// <summary>
		/// Returns the checkpoint to its pre-visit state: no colliders counted, not in the zone,
		/// the timer refilled and the component enabled.
		/// </summary>
		public override void ResetObjectState() {

			base.ResetObjectState();
			
			if(timer != null)
				timer.text = string.Empty;
			SetVehiclePlacementFrameColor(0);

			collidersCount = 0;
			IsBusIndicator = false;
			enabled = true;
			IsInFinishZone = false;
			checkpointTimeLeft = checkpointTime;
		}

		public override void SetActive(float visibility) {

			// vehiclePlacement is set by GetTruckPlacement, so nothing happens before placement
			// setup has run.
			if(!vehiclePlacement)
				return;
			
			if(visibility == 0) {
				enabled = false;
				if(waypointVisualInstance) {
					waypointVisualInstance.Enabled = false;
				}
				truckPlacement.SetActive(false);
				SetVehiclePlacementFrameColor(0);
			}
			else {
				if(waypointVisualInstance) {
					if(!waypointVisualInstance.Enabled) {
						waypointVisualInstance.Enabled = true;
					}
					waypointVisualInstance.Visibility = visibility;
				}
				truckPlacement.SetActive(true);
				// A visited checkpoint stays disabled when shown again.
				if(!IsVisited)
					enabled = true;
				SetVehiclePlacementFrameColor(1);
			}
		}

		GameObject truckPlacement = null;
		GameObject[] trailerPlacement;
		GameObject vehiclePlacement = null;
		FrameVisual outlineFrame;
		CheckPointCounter counter;

		void SetVehiclePlacementFrameColor(float visibility) {
			if(outlineFrame == null) return;
			// Full visibility on the active waypoint fades to translucent green. Anything else
			// fades to the frame's default colour with alpha scaled by visibility, so 0 is
			// transparent.
			if(visibility == 1 && WaypointManager.Instance.ActiveWaypoint == this) {
				StartCoroutine(
						ColorChangeCourutine(new Color(0, 1, 0, 0.75f), 0.5f)
					);
			}
			else {
				var color = outlineFrame.DefaultColor;
				color.a *= visibility;
				StartCoroutine(
					ColorChangeCourutine(color, 0.5f)
				);
			}
		}

		IEnumerator ColorChangeCourutine(Color targetColor, float animationTime) {
			// Real time is used, so the fade also runs while game time is paused or scaled. Lerp
			// clamps past the end, so the last step lands exactly on the target.
			var startTime = Time.realtimeSinceStartup;
			var elapsedTime = 0f;
			var startColor = outlineFrame.Color;
			while(elapsedTime < animationTime) {
				elapsedTime = Time.realtimeSinceStartup - startTime;
				outlineFrame.Color = Color.Lerp(startColor, targetColor, elapsedTime / animationTime);
				outlineFrame.visibility = Mathf.Lerp(startColor.a, targetColor.a, elapsedTime / animationTime);
				yield return null;
			}
		}

		public override void VisitWaypoint() {
			Debug.Log("VISIT WAYPOINT " + IsVisited);
			// Only the active, not yet visited checkpoint enters the finish zone. A pause keeps
			// the current time left instead of refilling it.
			if(!IsVisited && WaypointManager.Instance.ActiveWaypoint == this) {

				IsInFinishZone = true;

				if(!GameManager.Instance.IsPaused) {
					checkpointTimeLeft = checkpointTime;
				}

				OnParkingStarted();
			}
		}

		protected override void SetupVisual() {
		}

	
		void CalculateEndZone(){
			// Below this speed the vehicle counts as stopped.
			IsInFinishZoneStopped = (GameManager.Instance.Vehicle.Velocity < 0.22f);			
		}

        void CalculateParkingPrecision() {
            ParkingPrecision = CalculatePrecisionMultiplayer();
        }

		bool EndZone() {
			return IsInFinishZoneStopped && ParkingPrecision >= requiredPrecision;
		}

		float[] distances;
		float distance;
		float distanceMultiplier;
		float[] angles;
		float alignment;
		float angleMultiplier;
		
		/// <summary>
		/// Returns Clamp01((20 - d) / 20), where d is the truck distance plus the average trailer
		/// distance. d = 5 gives 0.75. With angles, the result is (dm + am * dm) / 2, where am =
		/// Clamp01((maxApproachAngle - a) / maxApproachAngle + 0.05). a = 10 gives am = 0.55 and a
		/// result of about 0.58. The angle term can never push the result above the distance
		/// multiplier.
		/// </summary>
		public float CalculatePrecisionMultiplayer(){


			distances = CalculateDistances(GetTruckPlacement(), GetTrailerPlacement());

			//distances = sum up given distances
			distance = distances.Sum();

			distanceMultiplier = Mathf.Clamp01((maxRewardedDistance - distance) / maxRewardedDistance);

			if(!includeAngleInCalculation)
				return distanceMultiplier;

			angles = CalculateAngles(GetTruckPlacement(), GetTrailerPlacement());

			alignment = angles.Sum();

			angleMultiplier = Mathf.Clamp01((maxApproachAngle - alignment) / maxApproachAngle + 0.05f);

			return (distanceMultiplier + angleMultiplier * distanceMultiplier) / 2;
		}

		float[] CalculateAngles(GameObject truckPlacement, GameObject[] trailerPlacement){

			float truckAngle = 0f, trailerAngle = 0f;

			if(GameManager.Instance.Vehicle != null) {
				truckAngle			= Vector3.Angle(GameManager.Instance.Vehicle.transform.forward, truckPlacement.transform.forward);				
			}

			if(GameManager.Instance.Trailers != null) {

				var trailerAngleSum = 0.0f;

				// Trailer i is compared with outline i, so there must be at least one outline per
				// trailer. The trailer angles are averaged, not summed.
				for(int i = 0; i < GameManager.Instance.Trailers.Length; i++) {
						trailerAngleSum += Vector3.Angle(GameManager.Instance.Trailers[i].transform.forward, trailerPlacement[i].transform.forward);
				}
				trailerAngle = trailerAngleSum / GameManager.Instance.Trailers.Length;
			}
			
			return new float[]{truckAngle, trailerAngle};
        }


		public float[] CalculateDistances() {
			return CalculateDistances(GetTruckPlacement(), GetTrailerPlacement());
		}

		private GameObject[] GetTrailerPlacement() {
			if(trailerPlacement == null) {
				trailerPlacement = transform.GetComponent<VehicleVisualPlacementLift>().trailerOutlines;
			}
			return trailerPlacement;
		}

		/// <summary>
		/// Also caches vehiclePlacement and the outline frame on first call, which SetActive and
		/// the frame colour methods rely on.
		/// </summary>
		private GameObject GetTruckPlacement() {
			if(truckPlacement == null) {
				truckPlacement = transform.GetComponent<VehicleVisualPlacementLift>().cabOutline;
			}
			if(vehiclePlacement == null) {
				vehiclePlacement = transform.GetComponent<VehicleVisualPlacementLift>().vehiclePlacement;
				outlineFrame = transform.GetComponentInChildren<FrameVisual>();
			}
			return truckPlacement;
		}

		private float[] CalculateDistances(GameObject truckPlacement, GameObject[] trailerPlacement){

            float truckDistance = 0f, trailerDistance = 0f;

            Vector3 vehiclePos = GameManager.Instance.Vehicle.transform.position;
            // Heights are zeroed so only the horizontal offset counts toward distance.
            vehiclePos.y = 0;

            Vector3 vehicleTargetPos = truckPlacement.transform.position;
            vehicleTargetPos.y = 0;

			if (GameManager.Instance.Vehicle != null){
				truckDistance = Vector3.Distance(vehiclePos, vehicleTargetPos);
			}

			if (GameManager.Instance.Trailers != null){

				var trailerDistanceSum = 0.0f;

                for(int i = 0; i < GameManager.Instance.Trailers.Length; i++) {

                    var trailerPos = GameManager.Instance.Trailers[i].transform.position;
                    var trailerTargetPos = trailerPlacement[i].transform.position;
                    trailerPos.y = 0;
                    trailerTargetPos.y = 0;
                    trailerDistanceSum += Vector3.Distance(trailerPos, trailerTargetPos);
                }

				trailerDistance = trailerDistanceSum / GameManager.Instance.Trailers.Length;
			}
			return new float[]{truckDistance, trailerDistance};
		}

		private void OnParkingStarted() {
			if(ParkingStarted != null)
				ParkingStarted(this);
		}

        private void OnShowBusIndicator() {
            if(ShowBusIndicator != null)
                ShowBusIndicator(this);
        }

        private void OnHideBusIndicator() {
            if(HideBusIndicator != null)
                HideBusIndicator(this);
        }

        public event Action<Checkpoint> ShowBusIndicator;
        public event Action<Checkpoint> HideBusIndicator;
	}

}
