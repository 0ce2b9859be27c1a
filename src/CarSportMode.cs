/*
 * Toggles a car between normal and sport tuning by scaling settings on its drivetrain, controller,
 * sound and both axles. Awake caches these sibling components and clears the flag. Each ChangeMode
 * call multiplies by the factors when entering sport mode and by their reciprocals when leaving,
 * then has CarDynamics reapply wheel and brake settings.
 */
using UnityEngine;

public class CarSportMode : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to false, so a value set in the inspector is not kept.
    /// </summary>
    public bool sportMode;

    /// <summary>
    /// Each factor scales the same-named field on a car component when sport mode turns on and
    /// divides it back out when it turns off; a factor of 1 leaves that field unchanged.
    /// </summary>
    [Space(5)]
    [Header("Multiplers (no overrides)")]

    [Space(20)]
    public float maxPower = 2f;
    public float maxTorque = 2f;
    public float shiftTime = 0.5f;
    public float finalDriveRatio = 0.8f;

    [Space(10)]
    public float steerReleaseTime = 0.5f;
    public float steerTime = 0.5f;
    public float veloSteerReleaseTime = 0.5f;
    public float veloSteerTime = 0.5f;

    [Space(10)]
    public float engineThrottlePitchFactor = 1.5f;

    [Space(10)]
    public float forwardGripFactor = 1f;
    public float sidewaysGripFactor = 1f;
    public float brakeFrictionTorque = 1f;
    public float suspensionRate = 1f;
    public float bumpRate = 1f;
    public float reboundRate = 1f;

    private CarController _controller;
    private Drivetrain _drivetrain;
    private SoundController _soundController;
    private Axles _axles;
    private CarDynamics _carDynamics;

    void Awake()
    {
        sportMode = false;
        _controller = GetComponent<CarController>();
        _drivetrain = GetComponent<Drivetrain>();
        _soundController = GetComponent<SoundController>();
        _axles = GetComponent<Axles>();
        _carDynamics = GetComponent<CarDynamics>();
    }

    public void ChangeMode()
    {
        // If any component is missing, nothing is scaled and the flag is not flipped, which keeps
        // the mode and the values in step.
        if (_controller == null ||
            _drivetrain == null ||
            _soundController == null ||
            _axles == null ||
            _carDynamics == null)
        {
            Debug.LogWarning("Missing some car component");
            return;
        }

        // Example: entering sport mode with maxPower 2 turns a drivetrain maxPower of 100 into
        // 200; leaving multiplies by 1/2, giving 100 again.
        _drivetrain.maxPower *= sportMode ? 1f / maxPower : maxPower;
        _drivetrain.maxTorque *= sportMode ? 1f / maxTorque : maxTorque;
        _drivetrain.shiftTime *= sportMode ? 1f / shiftTime : shiftTime;
        _drivetrain.finalDriveRatio *= sportMode ? 1f / finalDriveRatio : finalDriveRatio;

        _controller.steerReleaseTime *= sportMode ? 1f / steerReleaseTime : steerReleaseTime;
        _controller.steerTime *= sportMode ? 1f / steerTime : steerTime;
        _controller.veloSteerReleaseTime *= sportMode ? 1f / veloSteerReleaseTime : veloSteerReleaseTime;
        _controller.veloSteerTime *= sportMode ? 1f / veloSteerTime : veloSteerTime;

        _soundController.engineThrottlePitchFactor *= sportMode ? 1f / engineThrottlePitchFactor : engineThrottlePitchFactor;

        _axles.frontAxle.forwardGripFactor *= sportMode ? 1f / forwardGripFactor : forwardGripFactor;
        _axles.frontAxle.sidewaysGripFactor *= sportMode ? 1f / sidewaysGripFactor : sidewaysGripFactor;
        _axles.frontAxle.brakeFrictionTorque *= sportMode ? 1f / brakeFrictionTorque : brakeFrictionTorque;
        _axles.frontAxle.suspensionRate *= sportMode ? 1f / suspensionRate : suspensionRate;
        _axles.frontAxle.bumpRate *= sportMode ? 1f / bumpRate : bumpRate;
        _axles.frontAxle.reboundRate *= sportMode ? 1f / reboundRate : reboundRate;

        _axles.rearAxle.forwardGripFactor *= sportMode ? 1f / forwardGripFactor : forwardGripFactor;
        _axles.rearAxle.sidewaysGripFactor *= sportMode ? 1f / sidewaysGripFactor : sidewaysGripFactor;
        _axles.rearAxle.brakeFrictionTorque *= sportMode ? 1f / brakeFrictionTorque : brakeFrictionTorque;
        _axles.rearAxle.suspensionRate *= sportMode ? 1f / suspensionRate : suspensionRate;
        _axles.rearAxle.bumpRate *= sportMode ? 1f / bumpRate : bumpRate;
        _axles.rearAxle.reboundRate *= sportMode ? 1f / reboundRate : reboundRate;

        // Called after every field is scaled, so both calls see the new values.
        _carDynamics.SetWheelsParams();
        _carDynamics.SetBrakes();

        // Flipped last, so every ternary above reads the mode being left.
        sportMode = !sportMode;
    }
}
