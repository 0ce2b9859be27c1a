/*
 * Ends the game only after a vehicle enters this trigger zone once every waypoint has been
 * visited. Awake spawns a copy of the zone visuals, and Start fits that copy to the box collider.
 * The copy is shown when all waypoints are visited, checked on level load and on each visit, and
 * hidden when the game finishes. Ending the game switches input to remote control with the brakes
 * set to 1. The finish event then restores player input and clears the visit flag.
 */
using UnityEngine;
using ParkingGame.Waypoints;
using ParkingGame.Gameplay;

namespace ParkingGame.Levels
{
    public class EnterZoneFinish : GameFinishMonitor
    {
        public GameObject zoneVisuals;
        GameObject zoneVisualsInstance;

        Vector3 visualsSize;
        Vector3 visualAnchorOffset;

        bool wasVisited;
        int vehicleLayer;

        protected override void Awake()
        {
            // The body runs only in play mode, so in the editor no visuals are spawned and no
            // singleton events are touched.
            if (Application.isPlaying)
            {
                base.Awake();

                GameManager.Instance.GameFinished += HandleGameFinished;

                vehicleLayer = LayerMask.NameToLayer("Vehicle");
                if (zoneVisuals != null)
                {
                    zoneVisualsInstance = Instantiate(zoneVisuals);
                }

                WaypointManager.Instance.WaypointVisited += HandleWaypointVisited;
                GameManager.Instance.LevelLoaded += HandleLevelLoaded;
            }
        }

        void Start()
        {
            if (Application.isPlaying)
            {
                if (zoneVisualsInstance != null)
                {
                    SetupVisuals();
                }
            }
        }

        protected override void OnDestroy()
        {
            if (Application.isPlaying)
            {
                base.OnDestroy();

                if (WaypointManager.Instance != null)
                {
                    WaypointManager.Instance.WaypointVisited -= HandleWaypointVisited;
                }

                if (zoneVisualsInstance != null)
                {
                    Destroy(zoneVisualsInstance);
                }

                if (GameManager.Instance != null)
                {
                    GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
                }
            }
        }

        void OnTriggerEnter(Collider collider)
        {
            // An entry before all waypoints are visited is not counted. Only enter events are
            // handled, so the vehicle must leave and re-enter after the last waypoint.
            if (collider.gameObject.layer == vehicleLayer && WaypointManager.Instance.VisitedAll)
            {
                wasVisited = true;
            }
        }

        void HandleLevelLoaded()
        {
            if (zoneVisualsInstance != null)
            {
                if (WaypointManager.Instance.VisitedAll)
                {
                    zoneVisualsInstance.SetActive(true);
                }
                else
                {
                    zoneVisualsInstance.SetActive(false);
                }
            }
        }

        void HandleWaypointVisited(Waypoint waypoint, bool result)
        {
            // Shows the visuals on the visit that completes the set; the result argument is not
            // used.
            if (WaypointManager.Instance.VisitedAll && zoneVisualsInstance != null)
            {
                zoneVisualsInstance.SetActive(true);
            }
        }

        void HandleGameFinished()
        {
            // Clearing the flag means the next game needs a fresh entry into the zone.
            wasVisited = false;
            PlayerInput.Instance.UseRemote = false;
            if (zoneVisualsInstance != null)
            {
                zoneVisualsInstance.SetActive(false);
            }
        }

        protected override bool CanEndGame()
        {
            return wasVisited;
        }

        protected override void EndGame()
        {
            base.EndGame();
            PlayerInput.Instance.UseRemote = true;
            PlayerInput.Instance.Brakes = 1;
        }

        /// <summary>
        /// Sets the spawned visuals' X and Z scale to the ratio of the collider's scaled size to
        /// the visuals' bounds, keeping their Y scale. It then places and rotates them to match
        /// this object.
        /// </summary>
        void SetupVisuals()
        {
            Bounds zoneVisualBounds = Util.CalculateObjectBounds(zoneVisualsInstance);
            visualsSize = zoneVisualBounds.size;
            visualAnchorOffset = zoneVisualsInstance.transform.position - zoneVisualBounds.center;

            // The cast throws unless the collider on this object is a BoxCollider.
            BoxCollider boxCollider = (BoxCollider)GetComponent<Collider>();

            Vector3 collScale = Vector3.Scale(boxCollider.size, transform.localScale);

            // Example: a collider size of 4 times a localScale of 2 gives 8; over visual bounds 2
            // wide, the X scale is 4.
            float neccessaryScale = collScale.x / visualsSize.x;
            zoneVisualsInstance.transform.localScale = new Vector3(neccessaryScale, zoneVisualsInstance.transform.localScale.y, collScale.z / visualsSize.z);
            // Lowers the visuals by half their height less 0.05. For example, a height of 0.2
            // drops them by 0.05.
            zoneVisualsInstance.transform.position = transform.position - visualAnchorOffset + Vector3.down * (visualsSize.y / 2.0f - 0.05f);
            zoneVisualsInstance.transform.localRotation = transform.localRotation;
        }
    }
}
