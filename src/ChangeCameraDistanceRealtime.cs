/*
 * Lowers or raises QualitySettings.lodBias each frame according to the measured frame rate, so
 * that slow frames reduce detail and fast frames add it back. The GameManager's start, restart and
 * finish events drive a shared notInitialized flag. Finishing pauses the adjustment, and starting
 * or restarting resumes it half a second later through the SetInit coroutine.
 */
using System.Collections;
using ParkingGame.Gameplay;
using UnityEngine;

public class ChangeCameraDistanceRealtime : MonoBehaviour
{

    void Start()
    {
        camera = GetComponent<Camera>();

        distanceOffset = 0;

        bias = MaxLODBias;

        // Update stays idle until this coroutine clears notInitialized after its half-second wait.
        StartCoroutine(SetInit());
        GameManager.Instance.GameFinished += GameManager_Instance_GameFinished;
        GameManager.Instance.GameStarted += GameManager_Instance_GameStarted;
        GameManager.Instance.GameRestart += GameManager_Instance_GameRestart;
    }

    void OnDestroy()
    {
        // Instance can be null during teardown, so unsubscribing is skipped in that case.
        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameFinished -= GameManager_Instance_GameFinished;
            GameManager.Instance.GameStarted -= GameManager_Instance_GameStarted;
            GameManager.Instance.GameRestart -= GameManager_Instance_GameRestart;
        }
    }

    void GameManager_Instance_GameRestart()
    {
        Debug.LogError("GameManager_Instance_GameRestart");
        notInitialized = true;
        StartCoroutine(SetInit());
    }

    void GameManager_Instance_GameStarted()
    {
        Debug.LogError("GameManager_Instance_GameStarted");
        // Each start or restart launches its own coroutine, so overlapping events each clear the
        // flag when their own delay ends.
        notInitialized = true;
        StartCoroutine(SetInit());
    }

    void GameManager_Instance_GameFinished()
    {
        Debug.LogError("GameManager_Instance_GameFinished");
        // Only pauses adjustment; the lodBias already reached is left as it is.
        notInitialized = true;
    }

    /// <summary>
    /// Starts true, so nothing is adjusted before the first SetInit completes.
    /// </summary>
    private bool notInitialized = true;

    private IEnumerator SetInit()
    {
        yield return new WaitForSeconds(0.5f);
        SetInitialDistance();
        notInitialized = false;
    }

    public float MinFPSThreshold;
    public float MaxFPSThreshold;

    public float MinDistance;
    public float MaxDistance;

    public float SpeedFactor;

    private void SetInitialDistance()
    {
    }

    private Camera camera;

    private float distanceOffset;
    private float bias;

    private float distFactor;
    private float currentFPS;

    public float MinLODBias;
    public float MaxLODBias;
    public float BiasStep;

    public bool biasChangeEnabled;

    void Update()
    {
        if (notInitialized)
        {
            return;
        }

        // Unscaled time keeps the reading independent of Time.timeScale; a 0.02 s frame gives 50
        // FPS.
        currentFPS = 1f / Time.unscaledDeltaTime;

        // With currentFPS 20 and a minimum of 30, the factor is 0.67 and detail drops. With 90 over
        // a maximum of 60, it is 1.5. Both thresholds must be non-zero. Between them nothing
        // changes.
        if (currentFPS < MinFPSThreshold)
        {
            distFactor = currentFPS/MinFPSThreshold;
        }
        else if (currentFPS > MaxFPSThreshold)
        {
            distFactor = currentFPS/MaxFPSThreshold;
        }
        else
        {
            return;
        }

        if (biasChangeEnabled)
        {
            // The target is scaled from the current bias, so a run of slow frames keeps lowering
            // it until MinLODBias. For example, bias 2 with factor 0.67 gives a target of 1.33,
            // but with BiasStep 0.1 the bias only moves to 1.9 this frame.
            QualitySettings.lodBias = Mathf.MoveTowards(QualitySettings.lodBias,
            Mathf.Clamp(QualitySettings.lodBias*distFactor, MinLODBias, MaxLODBias),
            BiasStep);
        }
    }
}
