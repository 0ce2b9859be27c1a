/*
 * Shows a precision bar for the active parking target, which is either a checkpoint where parking
 * has started or a PreciseParkingFinish monitor. On level load it subscribes to each Checkpoint's
 * parking-started and visited events. On vehicle load it adopts the finish monitor when that
 * monitor is a PreciseParkingFinish. Each frame it moves the indicator between two layers when the
 * target's in-zone flag changes, and while the target is in zone it eases the bar's width and
 * colour toward the target's precision. A visit to the current checkpoint hands the target back to
 * the finish monitor.
 */
using ParkingGame.Gameplay;
using ParkingGame.Waypoints;
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Levels
{
    public class ParkingIndicator : MonoBehaviour
    {
        private Vector3 scale = Vector3.one;
        public SpriteRenderer precisionBar;
        public Transform requiredPrecisionIndicator;
        public Color colorStart;
        public Color colorFinish;

        string[] layersNames = { "GUIInvisible", "GUI" };
        bool lastState;

        IParkingPoint currentParkingPoint;
        List<Checkpoint> checkpoints;
        PreciseParkingFinish preciseParkingFinish;

        private void Awake()
        {
            GameManager.Instance.VehicleLoaded += Init;
            GameManager.Instance.LevelLoaded += InitCheckpoints;
        }

        private void OnDestroy()
        {
            if (GameManager.Instance != null)
            {
                GameManager.Instance.VehicleLoaded -= Init;
                GameManager.Instance.LevelLoaded -= InitCheckpoints;
            }
        }

        void Update()
        {
            if (currentParkingPoint != null)
            {
                // SetState runs only when the flag changes, so the layer move does not repeat
                // every frame.
                if (lastState != currentParkingPoint.IsInFinishZone)
                    SetState(currentParkingPoint.IsInFinishZone);

                if (lastState)
                {
                    SetBarScale();
                }
            }
        }

        void Init()
        {
            // A checkpoint still active from earlier is treated as visited, which resets the
            // target to the stored finish before it is refreshed below.
            if (currentParkingPoint != null)
            {
                if (currentParkingPoint is Checkpoint)
                {
                    HandleWaypointVisited(currentParkingPoint as Checkpoint);
                }
            }

            if (GameManager.Instance.FinishMonitor is PreciseParkingFinish)
            {
                preciseParkingFinish = GameManager.Instance.FinishMonitor as PreciseParkingFinish;
                // HandleGameFinished removes itself, so it runs once for each subscription made
                // here.
                GameManager.Instance.GameFinished += HandleGameFinished;
                currentParkingPoint = preciseParkingFinish;

                HandleLevelLoaded();
                SetState(preciseParkingFinish.IsInFinishZone);
            }
            else
            {
                // Removing a handler that is not subscribed has no effect.
                GameManager.Instance.GameFinished -= HandleGameFinished;
                SetState(false);
            }
        }

        void InitCheckpoints()
        {
            // The list is replaced even when there are no waypoints.
            checkpoints = new List<Checkpoint>();

            if (WaypointManager.Instance == null || WaypointManager.Instance.Waypoints.Count <= 0)
                return;

            for (int i = 0; i < WaypointManager.Instance.Waypoints.Count; i++)
            {
                if (WaypointManager.Instance.Waypoints[i] is Checkpoint)
                {
                    Checkpoint checkpoint = WaypointManager.Instance.Waypoints[i] as Checkpoint;
                    checkpoints.Add(checkpoint);
                    checkpoint.ParkingStarted += HandleParkingStarted;
                    checkpoint.WaypointVisited += HandleWaypointVisited;
                }
            }
        }

        void HandleParkingStarted(Checkpoint checkpoint)
        {
            currentParkingPoint = checkpoint;
            SetRequiredPrecisionIndicator();
        }

        void HandleWaypointVisited(Waypoint waypoint)
        {
            // Visits to checkpoints other than the current target are ignored.
            if (waypoint == currentParkingPoint)
            {
                currentParkingPoint = preciseParkingFinish;
                SetRequiredPrecisionIndicator();
                SetState(false);
            }
        }

        void SetBarScale()
        {
            if (precisionBar != null)
            {
                // Each frame moves the bar 5 times deltaTime of the way toward the precision. At
                // 60 fps that is about 0.083 of the gap, so a bar at 0 heading for 0.8 reaches
                // about 0.067 after one frame.
                scale.x = Mathf.Lerp(scale.x, currentParkingPoint.ParkingPrecision, Time.deltaTime * 5);
                precisionBar.transform.localScale = scale;

                // The colour compares the eased bar width rather than the raw precision, so it
                // turns to colorFinish only once the bar passes the required mark.
                if (scale.x > currentParkingPoint.RequiredPrecision)
                {
                    precisionBar.color = Color.Lerp(precisionBar.color, colorFinish, Time.deltaTime * 5);
                }
                else
                {
                    precisionBar.color = Color.Lerp(precisionBar.color, colorStart, Time.deltaTime * 5);
                }
            }
        }

        void SetRequiredPrecisionIndicator()
        {
            if (currentParkingPoint != null)
            {
                float xScale = 1.0f;
                Vector3 requiredPrecisionPos = requiredPrecisionIndicator.localPosition;
                // The marker sits at the bar's X plus RequiredPrecision. For example, a bar at
                // -0.5 with a required precision of 0.7 places it at 0.2.
                requiredPrecisionPos.x = precisionBar.transform.localPosition.x + (xScale * currentParkingPoint.RequiredPrecision);
                requiredPrecisionIndicator.transform.localPosition = requiredPrecisionPos;
            }
        }

        void HandleLevelLoaded()
        {
            SetRequiredPrecisionIndicator();
            SetState(false);
        }

        void HandleGameFinished()
        {
            GameManager.Instance.GameFinished -= HandleGameFinished;

            // Only a timeout, with TimeLeft exactly 0, hides the bar; other finishes leave it as
            // it is.
            if (GameManager.Instance.TimeLeft == 0)
            {
                SetState(false);
            }
        }

        void SetState(bool state)
        {
            // Hiding collapses the bar to zero width and resets its colour, so the next show grows
            // the bar from empty.
            if (!state)
            {
                scale.x = 0;
                precisionBar.transform.localScale = scale;
                precisionBar.color = colorStart;
            }

            lastState = state;
            Util.MoveToLayer(transform, LayerMask.NameToLayer(layersNames[Util.BoolToInt(lastState)]));
        }
    }
}
