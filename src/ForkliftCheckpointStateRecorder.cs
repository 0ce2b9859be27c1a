/*
 * Records and replays a forklift checkpoint's state for rewinding. It registers with
 * GameStateRecorder only when recording is enabled. InitObject must run before RecordFrame, Reset
 * or SetFrame, because those methods use the change trackers it creates. RecordFrame logs the
 * enabled, active and played-animation flags only when they change, and it stores the time of the
 * first visit once. SetFrame restores those flags for a given time and sets IsVisited from the
 * recorded visit time, telling WaypointManager when it changes. StartRewind captures a final
 * frame, and StopRewind resyncs the cached flags with the live checkpoint.
 */
using UnityEngine;
using ParkingGame;
using ParkingGame.Waypoints;

public class ForkliftCheckpointStateRecorder : MonoBehaviour, IObjectStateRecorder
{
    private ForkliftCheckpointState checkpointState;
    private ForkliftCheckpoint checkpoint;
    // if ForkliftCheckpointRecorder is created, when a checkpoint is visited, then at start(StartRewind) it is no longer visited, at end(StopRewind) it is visited
    // could use this to check visit time, but this flag system is needed to avoid time comparison issues for visited records starting at time 0
    private bool checkpointVisitRecorded;
    /// <summary>
    /// These are the last values seen. A change is logged only when a live value differs from its
    /// cache, so because the caches start false, a flag that is already true is logged on the first
    /// frame.
    /// </summary>
    private bool lastEnabledValue, lastIsActive, lastPlayedAnimation;

    public IObjectState ObjectState
    {
        get { return checkpointState; }
    }

    public float BufferLengthSeconds { get; private set; }

    /// <summary>
    /// Without a recorder instance, or with recording disabled, checkpoint stays null and
    /// RecordFrame writes nothing.
    /// </summary>
    void Awake()
    {
        if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
        {
            checkpoint = GetComponent<ForkliftCheckpoint>();
            lastEnabledValue = false;
            lastIsActive = false;
            lastPlayedAnimation = false;

            GameStateRecorder.Instance.RegisterRecorder(this);
        }
    }

    void OnDestroy()
    {
        if (GameStateRecorder.Instance != null)
        {
            GameStateRecorder.Instance.DeregisterRecorder(this);
        }
    }

    /// <summary>
    /// Clears the cached flags and the visit flag, and trims each tracker with RemoveToTime(0), so
    /// the next RecordFrame logs again any flag that is true.
    /// </summary>
    public void Reset()
    {
        lastEnabledValue = false;
        lastIsActive = false;
        lastPlayedAnimation = false;
        checkpointVisitRecorded = false;
        checkpointState.scriptEnabledChanges.RemoveToTime(0);
        checkpointState.isActiveChanges.RemoveToTime(0);
        checkpointState.playedAnimationChanges.RemoveToTime(0);
    }

    public void InitObject(float bufferLengthSeconds)
    {
        BufferLengthSeconds = bufferLengthSeconds;
        checkpointState = new ForkliftCheckpointState();
        checkpointState.scriptEnabledChanges = new ValueChangeTracker<bool>(false);
        checkpointState.isActiveChanges = new ValueChangeTracker<bool>(false);
        checkpointState.playedAnimationChanges = new ValueChangeTracker<bool>(false);
    }

    public void StartRewind(float time)
    {
        RecordFrame(time);
    }

    public void StopRewind(float time)
    {
        // If the rewind ended before the visit happened, the visit flag is cleared so that a later
        // visit is recorded with its new time.
        if (!checkpoint.IsVisited && checkpointVisitRecorded) {
            checkpointVisitRecorded = false;
        }

        // The caches take the restored values so that the next RecordFrame does not log a change
        // that did not happen.
        lastEnabledValue = checkpoint.enabled;
        lastIsActive = checkpoint.isActive;

        if (lastIsActive)
        {
            checkpoint.TriggerAnimation();
        }
    }

    public void RecordFrame(float time)
    {
        if (checkpoint != null)
        {

            // The visit time is taken only once, at the first frame the checkpoint is seen as
            // visited. For example, a visit first seen at 12.5 s stores waypointChangeTime 12.5.
            if (!checkpointVisitRecorded && checkpoint.IsVisited) {
                checkpointState.waypointChangeTime = time;
                checkpointVisitRecorded = true;
            }

            if (lastEnabledValue != checkpoint.enabled)
            {
                lastEnabledValue = checkpoint.enabled;
                checkpointState.scriptEnabledChanges.AddChange(time, checkpoint.enabled);
            }

            if (lastIsActive != checkpoint.isActive)
            {
                lastIsActive = checkpoint.isActive;
                checkpointState.isActiveChanges.AddChange(time, checkpoint.isActive);
            }

            if (lastPlayedAnimation != checkpoint.playedAnimation)
            {
                lastPlayedAnimation = checkpoint.playedAnimation;
                checkpointState.playedAnimationChanges.AddChange(time, checkpoint.playedAnimation);
            }
        }
    }

    public void SetFrame(float time)
    {
        // Only a checkpoint whose visit was recorded is restored. Any other checkpoint keeps its
        // live values.
        if (checkpointVisitRecorded) {

            // With a visit time of 12.5, SetFrame(14) marks the checkpoint visited and
            // SetFrame(10) marks it unvisited. WaypointManager is notified only when IsVisited
            // actually flips.
            if (!checkpoint.IsVisited && time >= checkpointState.waypointChangeTime) {
                checkpoint.IsVisited = true;
                WaypointManager.Instance.WaypointStateChanged(checkpoint);
            }
            else if (checkpoint.IsVisited && time < checkpointState.waypointChangeTime) {
                checkpoint.IsVisited = false;
                WaypointManager.Instance.WaypointStateChanged(checkpoint);
            }

            checkpoint.enabled = checkpointState.scriptEnabledChanges.GetValue(time);
            checkpoint.isActive = checkpointState.isActiveChanges.GetValue(time);
            checkpoint.playedAnimation = checkpointState.playedAnimationChanges.GetValue(time);

            // The text is refreshed after all three flags are restored, so it reflects the state
            // at that time.
            checkpoint.SetProperText();
        }
    } 
}
