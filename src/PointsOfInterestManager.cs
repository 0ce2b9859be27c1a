using System.Collections.Generic;
using ParkingGame.Levels;
using UnityEngine;

public class PointsOfInterestManager : MonoBehaviour
{
    /// <summary>
    /// Single instance
    /// </summary>
    private static PointsOfInterestManager instance;
    
    /// <summary>
    /// Points of interest
    /// </summary>
    private List<PointOfInterest> points = new List<PointOfInterest>();

    #region Properties

    /// <summary>
    /// Gets the single instance
    /// </summary>
    public static PointsOfInterestManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Gets the number of already visited points
    /// </summary>
    public int visitedPoints { get; private set; }

    /// <summary>
    /// Gets the number of remaining points
    /// </summary>
    public int remainingPoints { get; private set; }

    /// <summary>
    /// Returns the number of pont of interests
    /// </summary>
    public int pointsCount { get; private set; }

    // can the massage be shown
    private bool canShowMassage = true;

    #endregion

    public System.Action<PointOfInterest> PointOfInterestVisited;
    private void OnPointOfInterestVisited(PointOfInterest point)
    {
        if(PointOfInterestVisited !=  null)
        {
            PointOfInterestVisited(point);
        }
    }

    /// <summary>
    /// Allow game finish on last point
    /// </summary>
    public bool allowGameFinishOnLastPoint;

    #region Init

    //==============================================================================
    // Unity methods
    //==============================================================================

    void Awake()
    {
        // The last manager to run Awake becomes the instance. Instance is never looked up lazily.
        instance = this;
        points.Clear();
        Init();

        ParkingGame.Gameplay.GameManager.Instance.LevelLoaded += HandleLevelLoaded;
        ParkingGame.Gameplay.GameManager.Instance.LevelPreload += HandleLevelPreloaded;

        CrashHandling.Instance.ShouldGameEnd += HandleShouldGameEnd;
    }

    void OnDestroy()
    {
        if (ParkingGame.Gameplay.GameManager.Instance != null)
        {
            ParkingGame.Gameplay.GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
            ParkingGame.Gameplay.GameManager.Instance.LevelPreload -= HandleLevelPreloaded;
        }

        if (CrashHandling.Instance != null)
        {
            CrashHandling.Instance.ShouldGameEnd -= HandleShouldGameEnd;
        }
    }

    /// <summary>
    /// Init properties
    /// </summary>
    private void Init()
    {
        visitedPoints = 0;
        remainingPoints = 0;
        pointsCount = 0;

        // Messages are off on Baby difficulty.
        canShowMassage = (Settings.GameSettings.Instance.loadedLevelSettings.GameDifficulty != GameDifficulty.Baby);
    }

    #endregion

    #region Event Handling

    /// <summary>
    /// Cleanup after level loaded
    /// </summary>
    private void HandleLevelLoaded()
    {
        Init();
        UpdatePointsOfInterest();
    }

    /// <summary>
    /// Cleanup on level reload
    /// </summary>
    private void HandleLevelPreloaded()
    {
        // A level restart keeps the registered points. Any other preload starts with an empty
        // list, and points must register again.
        if (ParkingGame.Gameplay.GameManager.Instance.GameState != ParkingGame.Gameplay.GameState.RestartingLevel)
            points.Clear();
    }

    /// <summary>
    /// Handle crash happened
    /// </summary>
    /// <param name="crashResult">Crash result</param>
    private void HandleShouldGameEnd(CrashHandling.CrashHandlingResult crashResult)
    {
        // This applies only to levels that have points and only when crash handling was canceled.
        // The level ends as Finished if at least one point was visited, or as Failed if none were.
        if (pointsCount > 0 && crashResult == CrashHandling.CrashHandlingResult.CrashHandlingCanceled)
        {
            // If any point was visited then allow game to be treated as finished
            if (visitedPoints > 0)
            {
                ParkingGame.Gameplay.GameManager.Instance.PlayEndGameAnimation(ParkingGame.Gameplay.GameResult.Finished);
            }
            else
            {
                ParkingGame.Gameplay.GameManager.Instance.PlayEndGameAnimation(ParkingGame.Gameplay.GameResult.Failed);
            }
        }
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Registers a new point of interest to this instance
    /// </summary>
    /// <param name="point">Point of interest to register</param>
    public void RegisterPoint(PointOfInterest point)
    {
        // Duplicate registrations are ignored, so each point is counted once.
        if (!points.Contains(point))
        {
            points.Add(point);
            UpdatePointsOfInterest();
        }
    }

    /// <summary>
    /// Deregisters a point of interest from this instance
    /// </summary>
    /// <param name="point">Point of interest to remove</param>
    public void DeregisterPoint(PointOfInterest point)
    {
        if (points.Remove(point))
        {
            UpdatePointsOfInterest();
        }
    }

    /// <summary>
    /// Points of interest is mareked as visited
    /// </summary>
    /// <param name="point">Visited point of interest</param>
    public void PointVisited(PointOfInterest point, float bonus)
    {
        // The time bonus is added even if the point does not report itself as visited.
        ParkingGame.Gameplay.GameManager.Instance.IncreaseTimeLimit(bonus);

        // Counts are rebuilt from each point's IsVisited flag, so the point should already be
        // marked visited. Otherwise remainingPoints still includes it.
        UpdatePointsOfInterest();
        
        OnPointOfInterestVisited(point);
        
        // When the last point is visited and finishing is allowed, the level ends and the bonus
        // message is skipped. For example, with 3 points and the third visited, remainingPoints is
        // 0.
        if (remainingPoints == 0 && allowGameFinishOnLastPoint)
        {
            ParkingGame.Gameplay.GameManager.Instance.PlayEndGameAnimation();
        }
        else if (point.IsVisited)
        {
            MessageDisplayManager.Instance.DisplayMessage("Bonus time: +" + point.timeBonus + " sec.", 0.5f, 0.25f);
            AudioManager.Instance.Play(Sound.Bong, true);
        }
    }

    #endregion

    /// <summary>
    /// Updates count of visited and remaining points of interest
    /// </summary>
    private void UpdatePointsOfInterest()
    {
        // Counts are rebuilt from scratch, so visitedPoints + remainingPoints always equals
        // pointsCount.
        visitedPoints = 0;
        remainingPoints = 0;

        pointsCount = points.Count;

        for (int i = 0; i < points.Count; i++)
        {
            if (points[i].IsVisited)
            {
                visitedPoints++;
            }
            else
            {
                remainingPoints++;
            }
        }
    }

    /// <summary>
    /// Returns all points
    /// </summary>
    public PointOfInterest[] GetAllPoints()
    {
        return points.ToArray();
    }

}
