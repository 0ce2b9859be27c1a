/*
 * Scores drifts for the player's car. On VehicleLoaded it resets counters and texts and stays
 * disabled until the level's Car and powered Wheels are found. FixedUpdate then averages the
 * powered wheels' slip readings to start a drift, add points under a growing multiplier and end
 * it. An ended drift is banked into totalPoints and shown green, while a car collision discards it
 * and shows red; either result is hidden two seconds later. FinishLevel disables scoring and banks
 * any running drift, and HandleTimeUp plays the failed end-game animation.
 */
using UnityEngine;
using System;
using System.Collections;
using ParkingGame.Gameplay;

public class PointsManager : MonoBehaviour
{
    public GameObject debugTitles;
    public exSpriteFont totalPointValueTxt;
    public exSpriteFont currentPointValueTxt;
    public exSpriteFont currentMultiplierTxt;
    public GuiTranslateObject txtObject;

    /// <summary>
    /// Final scale applied to each physics step's drift score in CalculateDriftPoints.
    /// </summary>
    public float scoreMultiplier = 0.1f;

    private Car car;
    private Wheel[] poweredWheels;

    private Color whiteCol;
    private Color greenCol;
    private Color redCol;

    private int totalPoints;
    private int currentPoints;
    private int currentPointsMultiplier;

    private bool drift;
    private bool waitForHideTxt;
    /// <summary>
    /// Time the last drift ended or was cancelled; its text hides 2 seconds after this.
    /// </summary>
    private float endDriftTime;
    /// <summary>
    /// Next Time.time at which the running drift's multiplier goes up by one.
    /// </summary>
    private float addMultiplierTime;
    /// <summary>
    /// Start of the current stretch where the average slip angle is below endAngle; the flag below
    /// marks that such a stretch is in progress.
    /// </summary>
    private float endAngleStartTime;
    private bool endAngleOccured;

    /// <summary>
    /// A drift starts only when speed, average slip angle and average slip ratio all exceed their
    /// start thresholds in the same physics step.
    /// </summary>
    public float startVelocity;

    /// <summary>
    /// A running drift ends as soon as car speed falls below this.
    /// </summary>
    public float endVelocity;

    public float startAngle;

    /// <summary>
    /// A drift also ends once the average slip angle has stayed below endAngle for longer than
    /// endAngleDurationTime seconds.
    /// </summary>
    public float endAngle;

    public float endAngleDurationTime;

    public float startSlipRatio;

    /// <summary>
    /// Seconds between multiplier increments during a drift.
    /// </summary>
    public float addMultiplierTimeInterval;

    /// <summary>
    /// This factor and the next three weight the four terms summed in CalculateDriftPoints.
    /// </summary>
    public float velocityFactor;

    public float angleFactor;

    public float slipVelocityFactor;

    public float lateralSlipFactor;

    [SerializeField]
    private bool _showDebugStats;

    public exSpriteFont slipAngle;
    public exSpriteFont slipRatio;
    public exSpriteFont slipVelo;
    public exSpriteFont lateralSlip;
    public exSpriteFont carVelocity;

    /// <summary>
    /// Setting the property also shows or hides debugTitles; a value set only on the field takes
    /// effect in HandleVehicleLoaded.
    /// </summary>
    public bool showDebugStats
    {
        get
        {
            return _showDebugStats;
        }
        set
        {
            _showDebugStats = value;
            debugTitles.SetActive(_showDebugStats);
        }
    }


    /// <summary>
    /// singleton section
    /// </summary>

    //:i have brain only for one instance
    private static PointsManager instance = null;

    //:and return it here
    public static PointsManager Instance
    {
        // Searches the scene on access and caches the result; while no PointsManager exists, every
        // access searches again and returns null.
        get
        {
            if (instance == null)
            {
                instance = (PointsManager)FindObjectOfType(typeof(PointsManager));
            }
            return instance;
        }
    }


    ///////////////////////////////////////////////

    public int GetTotalPoints()
    {
        return totalPoints;
    }

    /// <summary>
    /// Subscribes in Awake, so GameManager.Instance must already exist at that point.
    /// </summary>
    private void Awake()
    {
        GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
        GameManager.Instance.TimeUp += HandleTimeUp;

        Debug.Log("[POINTS MANAGER STARTING]");
    }

    private void OnDestroy()
    {
        if (GameManager.Instance)
        {
            GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
            // LevelLoaded is removed too, because HandleVehicleLoaded may have added
            // FindPoweredWheels to it.
            GameManager.Instance.LevelLoaded -= FindPoweredWheels;
            GameManager.Instance.TimeUp -= HandleTimeUp;
        }
    }

    private void HandleTimeUp()
    {
        // Time running out fails the game only while it is started.
        if (GameManager.Instance.IsGameStarted)
        {
            GameManager.Instance.PlayEndGameAnimation(GameResult.Failed);
        }
    }

    void HandleVehicleLoaded()
    {
        transform.position = Vector3.zero;
        debugTitles.SetActive(_showDebugStats);


        whiteCol = new Color(1, 1, 1);
        greenCol = new Color(0, 1, 0);
        redCol = new Color(1, 0, 0);

        currentPoints = 0;
        currentPointsMultiplier = 0;
        totalPoints = 0;

        currentPointValueTxt.text = string.Empty;
        currentMultiplierTxt.text = string.Empty;
        totalPointValueTxt.text = "0";

        drift = false;

        // Disabled, FixedUpdate stops running and CancelDrift ignores collisions until
        // FindPoweredWheels enables the component again.
        this.enabled = false;

        if (GameManager.Instance.IsLevelLoaded)
        {
            FindPoweredWheels();
        }
        else
        {
            // Deferred until the level loads; the handler stays subscribed until OnDestroy.
            GameManager.Instance.LevelLoaded += FindPoweredWheels;
        }
    }

    private void FindPoweredWheels()
    {
        // Takes whichever Car FindObjectOfType returns, so only one car is scored.
        car = (Car)FindObjectOfType(typeof(Car));

        //:find all powered wheels
        ArrayList poweredWheelList = new ArrayList();
        // Only wheels with isPowered are kept; the averaging helpers divide by this count, so with
        // none they yield NaN (0f/0).
        UnityEngine.Object[] wheels = FindObjectsOfType(typeof(Wheel));
        for (int i = 0; i < wheels.Length; i++)
        {
            Wheel wheel = (Wheel)wheels[i];
            if (wheel.isPowered) poweredWheelList.Add(wheel);
        }

        poweredWheels = new Wheel[poweredWheelList.Count];
        for (int i = 0; i < poweredWheelList.Count; i++)
        {
            poweredWheels[i] = poweredWheelList[i] as Wheel;
        }


        this.enabled = true;
        // Collisions of the car cancel a running drift through CancelDrift.
        car.VehicleCollision += CancelDrift;
    }

    private void StartDrift()
    {
        txtObject.Show();
        drift = true;
        currentPoints = 0;
        // The multiplier starts at 1, so the first interval is unweighted and the multiplier text
        // stays empty.
        currentPointsMultiplier = 1;
        currentPointValueTxt.text = "0";
        currentMultiplierTxt.text = string.Empty;
        currentPointValueTxt.botColor = whiteCol;
        currentPointValueTxt.topColor = whiteCol;
        // The first multiplier increment comes addMultiplierTimeInterval seconds after the start.
        addMultiplierTime = Time.time + addMultiplierTimeInterval;
    }

    private void EndDrift()
    {
        drift = false;
        // Only EndDrift banks points; CancelDrift leaves totalPoints unchanged and discards
        // currentPoints.
        totalPoints += currentPoints;
        currentPointValueTxt.botColor = greenCol;
        currentPointValueTxt.topColor = greenCol;
        endDriftTime = Time.time;
        waitForHideTxt = true;
    }

    public void CancelDrift(Collision collision)
    {
        // This also runs when no drift is active, turning the current text red and scheduling the
        // hide.
        if (this.enabled)
        {
            drift = false;
            currentPointValueTxt.botColor = redCol;
            currentPointValueTxt.topColor = redCol;
            endDriftTime = Time.time;
            waitForHideTxt = true;
        }
    }

    public void FinishLevel()
    {
        // Disabled first so later collisions cannot recolour the banked result; only a running
        // drift is banked.
        this.enabled = false;

        if (drift)
        {
            EndDrift();
        }
        UpdateDisplayedTxts();
    }

    /// <summary>
    /// Subtracts from the banked total, clamping at zero: a total of 30 minus 50 gives 0. The shown
    /// total refreshes on the next UpdateDisplayedTxts call.
    /// </summary>
    public void DecPoints(int val)
    {
        totalPoints -= val;
        if (totalPoints < 0)
            totalPoints = 0;
    }

    private void HideTxt()
    {
        waitForHideTxt = false;
        txtObject.Hide();
    }

    void FixedUpdate()
    {
        // Nothing, not even the debug stats, updates until the game is started.
        if (!GameManager.Instance.IsGameStarted)
            return;

        if (drift)
        {
            // The flag latches when the angle first drops below endAngle and clears when it
            // recovers. For example, with endAngle 5 and a duration of 0.5, an angle below 5 from
            // t=10.0 ends the drift after t=10.5.
            if (GetSlipAngle() < endAngle)
            {
                if (!endAngleOccured)
                {
                    endAngleOccured = true;
                    endAngleStartTime = Time.time;
                }
            }
            else endAngleOccured = false;
            if (car.Velocity < endVelocity || (endAngleOccured && Time.time > endAngleStartTime + endAngleDurationTime))
            {
                endAngleOccured = false;
                EndDrift();
            }

            // With an interval of 2, the multiplier is 1 at the start, 2 after 2 s and 3 after 4
            // s.
            if (Time.time > addMultiplierTime)
            {
                currentPointsMultiplier++;
                addMultiplierTime = Time.time + addMultiplierTimeInterval;
            }
            CalculateDriftPoints();
            UpdateDisplayedTxts();
        }
        else
        {
            if (GetSlipRatio() > startSlipRatio && car.Velocity > startVelocity && GetSlipAngle() > startAngle)
            {
                StartDrift();
            }
            // Hides the last result 2 seconds after the drift ended or was cancelled.
            if (waitForHideTxt && Time.time > endDriftTime + 2)
            {
                HideTxt();
            }
        }



        if (showDebugStats)
        {
            ShowDebugStats();
        }

    }

    private void CalculateDriftPoints()
    {


        // Worked example: a multiplier of 2, a weighted sum of 30 and a scoreMultiplier of 0.1
        // give CeilToInt(6.0) = 6 points this step. Ceiling makes any small positive sum add at
        // least 1.
        currentPoints += Mathf.CeilToInt(currentPointsMultiplier * (car.Velocity * velocityFactor + GetSlipAngle() * angleFactor + GetSlipVelocity() * slipVelocityFactor + GetLateralSlip() * lateralSlipFactor) * scoreMultiplier);
    }

    /// <summary>
    /// The last shown values, so each text is rewritten only when its number changes. They start at
    /// 0, which is why HandleVehicleLoaded writes "0" directly.
    /// </summary>
    private int lastTotal, lastCurrent, lastMultiplier;

    private void UpdateDisplayedTxts()
    {

        if (lastTotal != totalPoints)
        {
            lastTotal = totalPoints;
            totalPointValueTxt.text = totalPoints.ToString();
        }
        if (lastCurrent != currentPoints)
        {
            lastCurrent = currentPoints;
            currentPointValueTxt.text = currentPoints.ToString();
        }
        if (lastMultiplier != currentPointsMultiplier)
        {
            lastMultiplier = currentPointsMultiplier;
            // A multiplier of 1 leaves the text as StartDrift cleared it, so it first appears at
            // X2.
            if (currentPointsMultiplier > 1)
            {
                currentMultiplierTxt.text = "CURRENT MULTIPLIER X" + currentPointsMultiplier.ToString();
            }
        }
    }


    /// <summary>
    /// Average of absolute slip angles over the powered wheels.
    /// </summary>
    private float GetSlipAngle()
    {
        float ret = 0f;
        for (int i = 0; i < poweredWheels.Length; i++)
        {
            ret += Mathf.Abs(poweredWheels[i].slipAngle);
        }
        return ret / poweredWheels.Length;
    }

    /// <summary>
    /// Signed average; unlike slip angle and lateral slip, no Abs is applied.
    /// </summary>
    private float GetSlipVelocity()
    {
        float ret = 0f;
        for (int i = 0; i < poweredWheels.Length; i++)
        {
            ret += (poweredWheels[i].slipVelo);
        }
        return ret / poweredWheels.Length;
    }

    /// <summary>
    /// Also a signed average of the powered wheels.
    /// </summary>
    private float GetSlipRatio()
    {
        float ret = 0f;
        for (int i = 0; i < poweredWheels.Length; i++)
        {

            ret += (poweredWheels[i].slipRatio);
        }
        return ret / poweredWheels.Length;
    }

    private float GetLateralSlip()
    {
        float ret = 0f;
        for (int i = 0; i < poweredWheels.Length; i++)
        {
            ret += Mathf.Abs(poweredWheels[i].lateralSlip);
        }
        return ret / poweredWheels.Length;
    }

    /// <summary>
    /// The readouts show the first powered wheel only, while the colour checks use the averages.
    /// Green marks a met start condition while idle; during a drift only speed is coloured, red
    /// once below endVelocity.
    /// </summary>
    private void ShowDebugStats()
    {
        carVelocity.text = "CAR VELOCITY " + car.Velocity.ToString("0.00");
        slipAngle.text = "SLIP ANGLE " + poweredWheels[0].slipAngle.ToString("0.00");
        slipRatio.text = "SLIP RATIO " + poweredWheels[0].slipRatio.ToString("0.00");
        slipVelo.text = "SLIP VELOCITY " + poweredWheels[0].slipVelo.ToString("0.00");
        lateralSlip.text = "LATERAL SLIP " + poweredWheels[0].lateralSlip.ToString("0.00");

        if (!drift)
        {
            if (GetSlipRatio() > startSlipRatio)
            {
                slipRatio.botColor = greenCol;
                slipRatio.topColor = greenCol;
            }
            else
            {
                slipRatio.botColor = redCol;
                slipRatio.topColor = redCol;
            }
            if (car.Velocity > startVelocity)
            {
                carVelocity.botColor = greenCol;
                carVelocity.topColor = greenCol;
            }
            else
            {
                carVelocity.botColor = redCol;
                carVelocity.topColor = redCol;
            }
            if (GetSlipAngle() > startAngle)
            {
                slipAngle.botColor = greenCol;
                slipAngle.topColor = greenCol;
            }
            else
            {
                slipAngle.botColor = redCol;
                slipAngle.topColor = redCol;
            }
        }
        else
        {
            slipRatio.botColor = whiteCol;
            slipRatio.topColor = whiteCol;

            if (car.Velocity < endVelocity)
            {
                carVelocity.botColor = redCol;
                carVelocity.topColor = redCol;
            }
            else
            {
                carVelocity.botColor = greenCol;
                carVelocity.topColor = greenCol;
            }
            slipAngle.botColor = whiteCol;
            slipAngle.topColor = whiteCol;
        }


    }
}
