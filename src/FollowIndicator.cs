/*
 * Drives the follow-a-vehicle HUD: a distance bar, two countdown rings and an animated indicator,
 * and turns their callbacks into three events. It stays idle until the first vehicle load. It then
 * acts only when the level's finish monitor is a FollowVehicleFinish: it hooks the bar, rings,
 * ghost and end-game events, and resets its visuals on that load and every later one. Other code
 * starts and stops the rings through the Show and Hide timer methods and listens for the events.
 * The bar's zone numbers become distance brackets, which are also cached in distance.
 */
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using UnityEngine;
using System;
using CyroRex;

public class FollowIndicator : MonoBehaviour
{
    /// <summary>
    /// These enum values do not match the bar's zone numbers; HandleZoneChanged does the mapping.
    /// </summary>
    public enum DistanceBracket
    {
        TooClose = 0,
        JustRight,
        TooFar
    }

    public event Action<DistanceBracket> WarningDistanceChanged;
    public event Action VisibilityTimePassed;
    public event Action DistanceTimePassed;

    public RoundProgress roundProgressVisibility;
    public RoundProgress roundProgressDistance;
    public BarProgress barProgress;
    public TranslatePosition carIndicator;
    public GameObjectAnimation gameObjectAnimation;

    private DistanceBracket _distance;
    /// <summary>
    /// Filled by Instance through a scene search; if none is found it stays null and the search
    /// repeats on the next access.
    /// </summary>
    private static FollowIndicator instance;

    /// <summary>
    /// Reflects only the visibility ring, not the distance ring.
    /// </summary>
    public bool IsRunning
    {
        get { return roundProgressVisibility.IsRunning; }
    }

    public float Progress
    {
        get { return barProgress.Progress; }
        set { barProgress.Progress = value; }
    }

    public bool IsEnabled { get; private set; }

    public DistanceBracket distance
    {
        get { return _distance; }
    }

    public static FollowIndicator Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(FollowIndicator)) as FollowIndicator;
            }

            return instance;
        }
    }

    private void Awake()
    {
        // Init unsubscribes itself, so only the first vehicle load configures this object.
        GameManager.Instance.VehicleLoaded += Init;
    }

    private void OnDestroy()
    {
        // Removing a handler that was never added does nothing, so this cleanup works whichever
        // branch Init took.
        if(GameManager.Instance != null)
        {
            GameManager.Instance.VehicleLoaded -= HandleLevelLoaded;
            GameManager.Instance.EndGameAnimationStarted -= HandleEndGameAnimationStarted;
            GameManager.Instance.VehicleLoaded -= Init;
        }

        if(roundProgressVisibility)
        {
            roundProgressVisibility.TimePassed -= HandleTimePassed;
            roundProgressVisibility.gameObject.SetActive(false);
        }

        if (roundProgressDistance)
        {
            roundProgressDistance.TimePassed -= HandleTimePassedDistance;
            roundProgressDistance.gameObject.SetActive(false);
        }

        if(barProgress)
        {
            barProgress.ZoneChanged -= HandleZoneChanged;
        }

        if( GhostManager.Instance != null)
        {
            GhostManager.Instance.GhostLoaded -= HandleGhostLoaded;
        }
    }

    /// <summary>
    /// Re-sends the bar's current zone so listeners get a bracket once the ghost is loaded, even if
    /// the zone itself did not change.
    /// </summary>
    private void HandleGhostLoaded()
    {
        HandleZoneChanged( barProgress.zone );
    }

    private void Init()
    {
        GameManager.Instance.VehicleLoaded -= Init;
        if (!(GameManager.Instance.FinishMonitor is FollowVehicleFinish))
        {
            HideVisibilityTimer();
            HideDistanceTimer();
            HideIndicator();
        }
        else
        {
            // Every later vehicle load resets the visuals through HandleLevelLoaded.
            GameManager.Instance.VehicleLoaded += HandleLevelLoaded;

            if (GhostManager.Instance != null)
            {
                GhostManager.Instance.GhostLoaded += HandleGhostLoaded;
            }

            // The ghost may have loaded before the subscription above, in which case its handler
            // is run directly.
            if (GhostManager.Instance != null && GhostManager.Instance.IsLoaded)
            {
                HandleGhostLoaded();
            }

            GameManager.Instance.EndGameAnimationStarted += HandleEndGameAnimationStarted;
            roundProgressVisibility.TimePassed += HandleTimePassed;
            roundProgressDistance.TimePassed += HandleTimePassedDistance;
            barProgress.ZoneChanged += HandleZoneChanged;

            // Applies the reset state right away for the vehicle load that triggered Init.
            HandleLevelLoaded();
        }
    }

    private void HandleLevelLoaded()
    {
        // 0.5 puts the bar in the middle; the indicator starts disabled with its show animation
        // rewound and both rings hidden.
        Progress = 0.5f;
        roundProgressVisibility.gameObject.SetActive(false);
        roundProgressDistance.gameObject.SetActive(false);
        IsEnabled = false;
        if (gameObjectAnimation != null)
            gameObjectAnimation.Rewind();
        if (carIndicator)
            carIndicator.gameObject.SetActive(true);
        HideVisibilityTimer();
        HideDistanceTimer();
    }

    private void HandleEndAnimationStarted()
    {
        if (carIndicator)
            carIndicator.gameObject.SetActive(false);
    }

    private void HandleEndGameAnimationStarted()
    {
        HideIndicator();
    }

    public void ShowIndicator()
    {
        IsEnabled = true;
        if (gameObjectAnimation != null)
            gameObjectAnimation.Play();
    }

    public void HideIndicator()
    {
        IsEnabled = false;
        if (gameObjectAnimation != null)
            gameObjectAnimation.PlayReverse();
    }

    /// <summary>
    /// Activates the ring and runs it over the given time; when it completes, its TimePassed is
    /// relayed as VisibilityTimePassed. Nothing happens when no ring is assigned.
    /// </summary>
    public void ShowVisibilityTimer(float time)
    {
        if (roundProgressVisibility != null)
        {
            roundProgressVisibility.gameObject.SetActive(true);
            roundProgressVisibility.PlayProgress(time);
        }
    }

    public void HideVisibilityTimer()
    {
        if (roundProgressVisibility != null)
        {
            roundProgressVisibility.StopProgress();
            roundProgressVisibility.gameObject.SetActive(false);
        }
    }

    public void ShowDistanceTimer(float time)
    {
        if (roundProgressDistance != null)
        {
            roundProgressDistance.gameObject.SetActive(true);
            roundProgressDistance.PlayProgress(time);
        }
    }

    public void HideDistanceTimer()
    {
        if (roundProgressDistance != null)
        {
            roundProgressDistance.StopProgress();
            roundProgressDistance.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Zone 0 maps to TooFar, 1 to JustRight and 2 to TooClose; for example, zone 2 stores TooClose
    /// and raises WarningDistanceChanged(TooClose). Any other zone leaves distance unchanged and
    /// raises nothing. The event fires on every call, even when the bracket is the same as before.
    /// </summary>
    private void HandleZoneChanged(int zone)
    {
        switch (zone)
        {
            case 1:
                _distance = DistanceBracket.JustRight;
                OnWarningDistanceChanged(DistanceBracket.JustRight);
                break;
            case 0:
                _distance = DistanceBracket.TooFar;
                OnWarningDistanceChanged(DistanceBracket.TooFar);
                break;
            case 2:
                _distance = DistanceBracket.TooClose;
                OnWarningDistanceChanged(DistanceBracket.TooClose);
                break;
            default:
                break;
        }
    }

    private void HandleTimePassedDistance()
    {
        OnDistanceTimePassed();
    }

    private void HandleTimePassed()
    {
        OnVisibilityTimePassed();
    }

    /// <summary>
    /// The event is raised only when a listener is attached, since invoking a null delegate throws.
    /// </summary>
    private void OnWarningDistanceChanged(DistanceBracket bracket)
    {
        if (WarningDistanceChanged != null)
        {
            WarningDistanceChanged(bracket);
        }
    }

    private void OnVisibilityTimePassed()
    {
        if (VisibilityTimePassed != null)
        {
            VisibilityTimePassed();
        }
    }

    private void OnDistanceTimePassed()
    {
        if (DistanceTimePassed != null)
        {
            DistanceTimePassed();
        }
    }
}
