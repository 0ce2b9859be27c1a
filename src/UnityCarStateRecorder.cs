/*
 * Records and replays a car's physical state for rewinding. Each recorded frame stores the body
 * pose, velocities, and wheel and engine values through UnityCarStateRecord. Gear, controller
 * target gear and automatic mode are kept separately as time-stamped change lists. On rewind,
 * SetObjectState blends two neighbouring records and writes the result onto the transforms,
 * rigidbody, wheels and drivetrain. SetVehicleParamsState then restores gear and gear-stick state
 * for that time. StopRewind clears audio, effects and skidmarks and trims the change lists at the
 * resume time.
 */
using UnityEngine;
using ParkingGame;

public class UnityCarStateRecorder : IntervalFrameRecorder<UnityCarStateRecord>
{
    public override IObjectState ObjectState
    {
        get { return unityCarState; }
    }

    public override UnityCarStateRecord[] Records
    {
        get { return unityCarState.records; }
    }
   
    UnityCarState unityCarState;
    
    Car car;
    Axles axles;
    Drivetrain drivetrain;
    TouchScreenCarController controller;
    SoundController soundController;
    VehicleEffectsManager vehicleEffects;

    int lastGearValue;
    int lastControllerTargerGearValue = 0;
    bool lastTargerGearAutomaticValue = false;

    Quaternion bodyRotation;
    Vector3 bodyPosition;
    Quaternion[] wheelRotations;
    Vector3[] wheelPositions;

    Quaternion bodyRotationNext;
    Vector3 bodyPositionNext;
    Quaternion[] wheelRotationsNext;
    float steer;
       
    /// <summary>
    /// Left empty so that base setup happens in Start instead, and only when recording is enabled.
    /// </summary>
    protected override void Awake()
    {
    }

    protected void Start()
    {
        if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
        {
            drivetrain = GetComponent<Drivetrain>();
            controller = GetComponent<TouchScreenCarController>();
            axles = GetComponent<Axles>();
            car = GetComponent<Car>();
            soundController = GetComponent<SoundController>();
            vehicleEffects = GetComponentInChildren<VehicleEffectsManager>();

            // Runs only after the components are fetched and only when recording is enabled;
            // otherwise axles stays null and RecordFrame does nothing.
            base.Awake();
        }
    }

    public override void InitObject(float bufferLengthSeconds)
    {
        base.InitObject(bufferLengthSeconds);

        // Record capacity is ceil(buffer seconds / interval); example: 10 s at a 0.1 s interval
        // gives 100 records. This needs axles, which only Start fills in.
        unityCarState = new UnityCarState(Mathf.CeilToInt(BufferLengthSeconds / recordInterval), axles.allWheels.Length) ;
        if (drivetrain != null)
        {
            unityCarState.gearChanges = new ValueChangeTracker<int>(drivetrain.gear);
            lastGearValue = drivetrain.gear;
        }

        if (controller != null)
        {
            lastControllerTargerGearValue = controller.inputTargetGear;
            unityCarState.targetControllerGearChanges = new ValueChangeTracker<int>(controller.targetForwardValue);

            // Automatic mode means the target gear equals targetAutomaticValue; both the tracker
            // and the cached flag start from that comparison.
            lastTargerGearAutomaticValue = controller.inputTargetGear == controller.targetAutomaticValue;
            unityCarState.targetGearAutomaticChanges = new ValueChangeTracker<bool>(lastTargerGearAutomaticValue);
        }
                
        // Scratch arrays sized to the wheel count and reused on every SetObjectState call.
        wheelRotations = new Quaternion[axles.allWheels.Length];
        wheelPositions = new Vector3[axles.allWheels.Length];

        wheelRotationsNext = new Quaternion[axles.allWheels.Length];  
    }

    public override void RecordFrame(float time)
    {
        if (axles != null)
        {
            base.RecordFrame(time);
            
            // Change tracking runs on every RecordFrame call, independently of what
            // base.RecordFrame stores.
            RecordFrameContinuous(time);
        }
    }

    public override void SetFrame(float time)
    {
        base.SetFrame(time);
        SetVehicleParamsState(time);
    }
        
    public override void StopRewind(float time)
    {
        if (soundController != null)
        {
            soundController.ClearAudio();
        }

        if (vehicleEffects != null)
        {
            vehicleEffects.StopAllEffects();
        }

        if (axles!=null)
        {
            for (int i = 0; i < axles.allWheels.Length; i++)
            {
                if (axles.allWheels[i] != null)
                {
                    axles.allWheels[i].ResetSkidmarks();
                }
            }
        }

        base.StopRewind(time);

        // After the base stop, the change lists are trimmed with RemoveToTime at the resume time,
        // and the cached last values are re-read from the live car. The next RecordFrameContinuous
        // then compares against the restored state.
        if (drivetrain != null)
        {
            unityCarState.gearChanges.RemoveToTime(time);
            lastGearValue = drivetrain.gear;
        }

        if (controller != null)
        {
            lastControllerTargerGearValue = controller.inputTargetGear;
            unityCarState.targetControllerGearChanges.RemoveToTime(time);

            lastTargerGearAutomaticValue = controller.inputTargetGear == controller.targetAutomaticValue;
            unityCarState.targetGearAutomaticChanges.RemoveToTime(time);
        }
    }
    
    /// <summary>
    /// Builds the pose from record. When recordNext exists, body position, rotation, steering and
    /// wheel heights are lerped by interpolationProgress, where 0 gives record and 1 gives
    /// recordNext. Wheel rotations and all velocities come from record alone.
    /// </summary>
    protected override void SetObjectState(UnityCarStateRecord record, UnityCarStateRecord recordNext, float interpolationProgress)
    {
        bodyRotation.x = record.bodyRotationX;
        bodyRotation.y = record.bodyRotationY;
        bodyRotation.z = record.bodyRotationZ;
        bodyRotation.w = record.bodyRotationW;
        bodyPosition.x = record.bodyPositionX;
        bodyPosition.y = record.bodyPositionY;
        bodyPosition.z = record.bodyPositionZ;
        steer = record.steer;

        for (int i = 0; i < wheelRotations.Length; i++)
        {
            wheelRotations[i].x = record.wheelsRotationsX[i];
            wheelRotations[i].y = record.wheelsRotationsY[i];
            wheelRotations[i].z = record.wheelsRotationsZ[i];
            wheelRotations[i].w = record.wheelsRotationsW[i];
            // Only each wheel's local height is recorded; x and z keep the model's current local
            // position.
            wheelPositions[i] = axles.allWheels[i].model.transform.localPosition;
            wheelPositions[i].y = record.wheelsPositionsY[i];
        }

        if (recordNext != null)
        {
            bodyRotationNext.x = recordNext.bodyRotationX;
            bodyRotationNext.y = recordNext.bodyRotationY;
            bodyRotationNext.z = recordNext.bodyRotationZ;
            bodyRotationNext.w = recordNext.bodyRotationW;

            bodyPositionNext.x = recordNext.bodyPositionX;
            bodyPositionNext.y = recordNext.bodyPositionY;
            bodyPositionNext.z = recordNext.bodyPositionZ;

            for (int i = 0; i < wheelRotations.Length; i++)
            {
                // Example: heights 0.2 and 0.4 at progress 0.25 give 0.2 + 0.25 * 0.2 = 0.25.
                wheelPositions[i].y = Mathf.Lerp(wheelPositions[i].y, recordNext.wheelsPositionsY[i], interpolationProgress);
                
                wheelRotationsNext[i].x = recordNext.wheelsRotationsX[i];
                wheelRotationsNext[i].y = recordNext.wheelsRotationsY[i];
                wheelRotationsNext[i].z = recordNext.wheelsRotationsZ[i];
                wheelRotationsNext[i].w = recordNext.wheelsRotationsW[i];
            }

            bodyPosition = Vector3.Lerp(bodyPosition, bodyPositionNext, interpolationProgress);
            // Quaternion.Lerp normalizes its result, so the blended rotation stays a valid
            // rotation.
            bodyRotation = Quaternion.Lerp(bodyRotation, bodyRotationNext, interpolationProgress);
            steer = Mathf.Lerp(steer, recordNext.steer, interpolationProgress);
        }

        axles.transform.position = bodyPosition;
        axles.transform.rotation = bodyRotation;

        axles.GetComponent<Rigidbody>().velocity = new Vector3(record.velocityX, record.velocityY, record.velocityZ);
        axles.GetComponent<Rigidbody>().angularVelocity = new Vector3(record.angularVelocityX, record.angularVelocityY, record.angularVelocityZ);

        for (int i = 0; i < axles.allWheels.Length; i++)
        {
            axles.allWheels[i].model.transform.localPosition = wheelPositions[i];
            axles.allWheels[i].model.transform.localRotation = wheelRotations[i];
            axles.allWheels[i].angularVelocity = record.wheelAngularVelocity[i];
            axles.allWheels[i].rotation = record.wheelsRotations[i];
        }

        if (drivetrain != null)
        {
            drivetrain.engineAngularVelo = record.engineAngularVelocity;
            drivetrain.rpm = record.rpm;
        }

        if (car != null)
        {
            // Car speed is recomputed as the magnitude of the restored rigidbody velocity.
            car.Velocity = car.GetComponent<Rigidbody>().velocity.magnitude;
        }

        if (controller != null)
        {
            controller.steering = steer;
        }
    }
    
    /// <summary>
    /// Restores the discrete state at time from the change trackers. Any in-progress gear change is
    /// cancelled, and the gear stick is stepped toward reverse or forward to match the target gear.
    /// A true automatic flag then overrides the target gear with targetAutomaticValue.
    /// </summary>
    void SetVehicleParamsState(float time)
    {
        if (drivetrain != null)
        {
            drivetrain.changingGear = false;
            drivetrain.gear = unityCarState.gearChanges.GetValue(time);
        }

        if (controller != null)
        {
            controller.inputTargetGear = unityCarState.targetControllerGearChanges.GetValue(time);

            GearStick gearStick = SteeringOptionsManager.Instance.CurrentSteeringSetupObject.GetComponentInChildren<GearStick>();
            
            if (controller.inputTargetGear == controller.targetReverseValue && gearStick.State != controller.targetReverseValue)
            {
                gearStick.DecreaseState();
            }
            else if(controller.inputTargetGear == controller.targetForwardValue && gearStick.State == controller.targetReverseValue)
            {
                gearStick.IncreaseState();
            }
            
            if (unityCarState.targetGearAutomaticChanges.GetValue(time))
            {
                controller.inputTargetGear = controller.targetAutomaticValue;
            }
        }

        if (drivetrain != null && controller != null)
        {
            // reverse becomes true only when it was false, the gear is at or below firstReverse,
            // and automatic and autoReverse are both on; in every other case, including reverse
            // already being true, it is set to false.
            if (!controller.reverse && drivetrain.gear <= drivetrain.firstReverse && drivetrain.automatic && drivetrain.autoReverse)
                controller.reverse = true;
            else
                controller.reverse = false;
        }
    }

    protected override void SetRecordValue(float time, ref UnityCarStateRecord record)
    {        
        // The per-interval snapshot is taken by the record type, which reads from axles,
        // drivetrain and controller.
        record.SetRecordValue(time, axles, drivetrain, controller);
    }

    void RecordFrameContinuous(float time)
    {
        if (drivetrain != null)
        {
            // Neutral is never logged and does not update lastGearValue, so a shift from 1 through
            // neutral to 2 logs only the change to 2.
            if (lastGearValue != drivetrain.gear && drivetrain.gear != drivetrain.neutral)
            {
                unityCarState.gearChanges.AddChange(time, drivetrain.gear);
                lastGearValue = drivetrain.gear;
            }
        }

        if (controller != null)
        {
            if (lastControllerTargerGearValue != controller.inputTargetGear)
            {
                // A change to the automatic value updates the cache but is not logged as a target
                // gear; the automatic flag below tracks it instead.
                if (controller.inputTargetGear != controller.targetAutomaticValue)
                {
                    unityCarState.targetControllerGearChanges.AddChange(time, controller.inputTargetGear);
                }
                
                lastControllerTargerGearValue = controller.inputTargetGear;
            }

            if (lastTargerGearAutomaticValue != (controller.inputTargetGear == controller.targetAutomaticValue))
            {
                // Logs the flipped flag and flips the cache; since a bool has only two values, the
                // flipped value equals the new comparison result.
                unityCarState.targetGearAutomaticChanges.AddChange(time, !lastTargerGearAutomaticValue);

                lastTargerGearAutomaticValue = !lastTargerGearAutomaticValue;
            }
        }
    }
}
