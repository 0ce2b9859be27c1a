/*
 * Base class for level waypoints. Awake caches the vehicle layer and builds the visual as soon as
 * a vehicle exists, and Start registers the waypoint with WaypointManager. A vehicle-layer
 * collider entering the trigger while the game is not paused raises WaypointVisited. The visual
 * prefab is chosen by waypointVisualType, sized from the collider's scaled size, parented under
 * the waypoint and left hidden until SetActive receives a nonzero visibility. Subclasses override
 * SetupVisual, SetActive and VisitWaypoint.
 */
using System;
using UnityEngine;

namespace ParkingGame.Waypoints
{
	public class Waypoint : Levels.LevelElement
	{
		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
			}
		}
		public int Group { get; set; }
		/// <summary>
		/// Casts the object's collider to BoxCollider, so the waypoint needs a box collider.
		/// </summary>
		private BoxCollider BoxCollider
		{
			get { return (BoxCollider)GetComponent<Collider>(); }
		}
		public Vector3 Center { 
            get 
                {
                    // Adds the collider's center offset directly to the world position.
                    return transform.position + BoxCollider.center;
                } 
        }
        
        public bool IsVisited { get; set; }

        public WaypointVisual waypointVisualInstance;
        public WaypointVisualType waypointVisualType;
        public string waypointVisualPath = "Prefabs/Particles/waypoint";
        public string[] waypointVisualPathTab = new string[4] 
        { "Prefabs/Particles/waypoint", "Prefabs/Particles/WayPointRoundNew", "Prefabs/Particles/WayPointLetter", "Prefabs/Particles/WayPointColumn" };

		protected int vehicleLayer;

		/// <summary>
		/// Read and written through Index; loaded from the "index" element parameter.
		/// </summary>
		[WaypointIndexAttribute]
		public int index = -1;
        private Traffic_v2.TrafficPointData _trafficPoint;

        /// ACTIONS
        public event Action<Waypoint> WaypointVisited;
        ////////////////////////////////////////////////

        #region UNITY_METHODS
        protected override void Awake()
		{
			base.Awake();

			// Cached once so trigger checks compare against a layer number instead of looking up
			// the name each time.
			vehicleLayer = LayerMask.NameToLayer("Vehicle");

			if (Gameplay.GameManager.Instance.Vehicle != null)
			{
				InitVisuals();
			}
			else
			{
				Gameplay.GameManager.Instance.VehicleLoaded += InitVisuals;
			}
		}

		protected virtual void Start()
		{
			// Registers with WaypointManager; OnDestroy removes the registration.
			if (WaypointManager.Instance != null)
			{
				WaypointManager.Instance.RegisterClient(this);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (WaypointManager.Instance != null)
			{
				WaypointManager.Instance.RemoveClient(this);
			}

            // Drops every subscriber so none outlives this waypoint.
            WaypointVisited = null;

			if (Gameplay.GameManager.Instance != null)
			{
				Gameplay.GameManager.Instance.VehicleLoaded -= InitVisuals;
			}
		}

		public virtual void OnTriggerEnter(Collider collider)
		{
			// Vehicle entries during a pause are ignored.
			if (collider.gameObject.layer == vehicleLayer && !Gameplay.GameManager.Instance.IsPaused)
			{
				VisitWaypoint();
			}
		}
        #endregion

		public override void ResetObjectState ()
		{
			base.ResetObjectState ();
            this.IsVisited = false;
			// Visibility 0 hides and disables the visual.
			SetActive(0.0f);
		}

        private void InitVisuals()
		{
			// Unsubscribes first, so the visual is built only once per waypoint.
			Gameplay.GameManager.Instance.VehicleLoaded -= InitVisuals;

			SetupVisual();
		}

		protected virtual void SetupVisual()
		{
			if (Application.isPlaying)
			{

                switch (waypointVisualType)
                {
                    case WaypointVisualType.Ring:
                         #region newWaypoints
                        // The enum's integer value indexes waypointVisualPathTab, so the array
                        // order must follow the enum values. The bounds check and the null load
                        // check let the fallback below take over.
                        if (waypointVisualPathTab.Length > (int)waypointVisualType)
                        {
                            GameObject waypointObject = Resources.Load(waypointVisualPathTab[(int)waypointVisualType]) as GameObject;
                            if (waypointObject != null)
                            {
                                waypointObject = Instantiate(waypointObject);
                                this.waypointVisualInstance = waypointObject.GetComponent<WaypointVisual>();

                                BoxCollider bc = (BoxCollider)this.GetComponent<Collider>();
                                // The collider size times the local scale gives the world size.
                                // For example, a size of (2,4,2) with a scale of (3,1,3) gives
                                // (6,4,6).
                                Vector3 size = Vector3.Scale(bc.size, transform.localScale);
                                this.waypointVisualInstance.Size = size;

                                this.waypointVisualInstance.Position = this.transform.position;

                                this.waypointVisualInstance.transform.localRotation = this.transform.localRotation;
                                this.waypointVisualInstance.transform.parent = this.transform;
                                // The ring is scaled to 0.1 locally, and the particle start size
                                // is a third of the world width: 6 gives 2.
                                this.waypointVisualInstance.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

                                ParticleWaypointVisualCircle particleCircle = this.waypointVisualInstance.GetComponent<ParticleWaypointVisualCircle>();
                                if (particleCircle != null)
                                {
                                    foreach (ParticleSystem ps in particleCircle.particles)
                                    {
                                        ps.startSize = (size.x / 3f);
                                    }
                                }

                                SetActive(0.0f);
                            }
                            
                        }                        
                        #endregion
                        break;
                    case WaypointVisualType.Column:
                        if (waypointVisualPathTab.Length > (int)waypointVisualType)
                        {

                            GameObject waypointVisual = Resources.Load(waypointVisualPathTab[(int)waypointVisualType]) as GameObject;
                            if (waypointVisual != null)
                            {
                                waypointVisual = Instantiate(waypointVisual);
                                this.waypointVisualInstance = waypointVisual.GetComponent<WaypointVisual>();

                                BoxCollider bc = (BoxCollider)this.GetComponent<Collider>();
                                Vector3 size = Vector3.Scale(bc.size, transform.localScale);
                                this.waypointVisualInstance.Size = size;
                                // The column is lowered by a quarter of its height, so a height of
                                // 4 moves it down by 1.
                                this.waypointVisualInstance.Position = this.transform.position + Vector3.down * waypointVisualInstance.Size.y / 4;
                                this.waypointVisualInstance.transform.localRotation = this.transform.localRotation;
                                this.waypointVisualInstance.transform.parent = this.transform;

                                SetActive(0.0f);
                            }
                        }
                        break;

                    case WaypointVisualType.Letterbox:
                        if (waypointVisualPathTab.Length > (int)waypointVisualType)
                        {
                            GameObject waypointVisual = Resources.Load(waypointVisualPathTab[(int)waypointVisualType]) as GameObject;
                            if (waypointVisual != null)
                            {
                                waypointVisual = Instantiate(waypointVisual);
                                this.waypointVisualInstance = waypointVisual.GetComponent<WaypointVisual>();

                                // set the visual size
                                BoxCollider bc = (BoxCollider)this.GetComponent<Collider>();
                                Vector3 size = Vector3.Scale(bc.size, transform.localScale);
                                this.waypointVisualInstance.Size = size;
                                this.waypointVisualInstance.Position = this.transform.position;
                                this.waypointVisualInstance.transform.localRotation = this.transform.localRotation;
                                this.waypointVisualInstance.transform.parent = this.transform;

                                SetActive(0.0f);
                            }
                        }
                        break;

                    default:
                        
                        break;

                }

				// The Default type, or a failed prefab load, falls back to waypointVisualPath.
				if (waypointVisualInstance == null)
				{
                   
                        GameObject waypointVisual = Resources.Load(waypointVisualPath) as GameObject;
                        waypointVisual = Instantiate(waypointVisual);
                        this.waypointVisualInstance = waypointVisual.GetComponent<WaypointVisual>();

                        BoxCollider bc = (BoxCollider)this.GetComponent<Collider>();
						Vector3 size = Vector3.Scale(bc.size, transform.localScale);
                        this.waypointVisualInstance.Size = size;
                        this.waypointVisualInstance.Position = this.transform.position;

                        this.waypointVisualInstance.transform.localRotation = this.transform.localRotation;
                        this.waypointVisualInstance.transform.parent = this.transform;

                        SetActive(0.0f);
                }
			}
		}

        public virtual void SetActive(float visibility)
		{
            // Visibility is passed to the visual, and the visual is enabled exactly when
            // visibility is nonzero.
            if (this.waypointVisualInstance)
            {
                this.waypointVisualInstance.Visibility = visibility;

                if (visibility == 0.0f)
                {
                    this.waypointVisualInstance.Enabled = false;
                }
                else
                {
                    this.waypointVisualInstance.Enabled = true;
                }
            }
		}

		#region IELEMENT_HANDLERS
		protected override void ElementParametersLoaded()
		{
			base.ElementParametersLoaded();

			if (elementParameters != null)
			{
				// "index" is required. "visualType" is optional and defaults to Default when
				// absent.
				this.Index = (int)elementParameters["index"];
                if(elementParameters.ContainsKey("visualType"))
                {
                    this.waypointVisualType = (WaypointVisualType)elementParameters["visualType"];
                }
                else
                {
                    this.waypointVisualType = WaypointVisualType.Default;
                }
			}
		}

		protected override void ElementParametersSaving()
		{
			base.ElementParametersSaving();

			if (this.elementParameters == null)
			{
				this.elementParameters = new System.Collections.Generic.Dictionary<object, object>();
			}

			this.elementParameters["index"] = this.Index;
            // The visual type is stored as an int and converted back to the enum on load.
            this.elementParameters["visualType"] = (int)this.waypointVisualType;
		}
		#endregion

        public virtual void VisitWaypoint()
        {
            this.OnWaypointVisited();
        }

        #region EVENT_INVOKERS
        
        private void OnWaypointVisited()
        {
            if (this.WaypointVisited != null)
            {
                this.WaypointVisited.Invoke(this);
            }
        }
        
        #endregion

        #region TRAFFIC_CODE
        /// <summary>
        /// Empty hook in this class; subclasses may override it.
        /// </summary>
        public virtual void OnBecameActive()
        {
        }
        #endregion
    }
}
