/*
 * One serializable snapshot of a car for replay. It holds the body position and rotation and the
 * rigidbody's linear and angular velocity. Per wheel, it holds the model's local rotation, local
 * height, angular velocity and rotation, and it also stores engine speed, rpm and steering. The
 * wheel arrays are sized from the wheel count when the record is constructed, and SetRecordValue
 * fills them in place, so a record can be reused for a car with no more wheels than that.
 * Drivetrain and controller may be null, in which case their fields keep their earlier values.
 */
using UnityEngine;

[System.Serializable]
public class UnityCarStateRecord : IFrameRecord {
    public float FrameTime { get; set; }
    public float bodyPositionX;
    public float bodyPositionY;
    public float bodyPositionZ;
    public float bodyRotationX;
    public float bodyRotationY;
    public float bodyRotationZ;
    public float bodyRotationW;
    public float[] wheelsRotationsX;
    public float[] wheelsRotationsY;
    public float[] wheelsRotationsZ;
    public float[] wheelsRotationsW;
    public float[] wheelAngularVelocity;
    public float[] wheelsPositionsY;
    public float[] wheelsRotations;
    public float velocityX;
    public float velocityY;
    public float velocityZ;
    public float angularVelocityX;
    public float angularVelocityY;
    public float angularVelocityZ;
    public float engineAngularVelocity;
    public float rpm;
    public float steer;

    public UnityCarStateRecord(int wheelCount) {
        // FrameTime starts at -1, before any real frame time, until SetRecordValue sets it.
        FrameTime = -1;
        wheelsRotationsX = new float[wheelCount];
        wheelsRotationsY = new float[wheelCount];
        wheelsRotationsZ = new float[wheelCount];
        wheelsRotationsW = new float[wheelCount];
        wheelAngularVelocity = new float[wheelCount];
        wheelsPositionsY = new float[wheelCount];
        wheelsRotations = new float[wheelCount];
    }
    /// <summary>
    /// Chaining to the first constructor sizes the arrays from axles.allWheels.Length before they
    /// are filled.
    /// </summary>
    public UnityCarStateRecord(float frameTime, Axles axles, Drivetrain drivetrain, TouchScreenCarController controller)
        : this(axles.allWheels.Length)
    {
        SetRecordValue(frameTime, axles, drivetrain, controller);
    }

    public void SetRecordValue(float frameTime, Axles axles,Drivetrain drivetrain, TouchScreenCarController controller)
    {
        FrameTime = frameTime;
        // Body state is read from the GameObject that holds Axles, so the Rigidbody must be on
        // that same object.
        GameObject CarBody = axles.gameObject;

        bodyPositionX = CarBody.transform.position.x;
        bodyPositionY = CarBody.transform.position.y;
        bodyPositionZ = CarBody.transform.position.z;
        // The raw quaternion components (x, y, z, w) are stored instead of Euler angles, so the
        // rotation can be rebuilt exactly.
        bodyRotationX = CarBody.transform.rotation.x;
        bodyRotationY = CarBody.transform.rotation.y;
        bodyRotationZ = CarBody.transform.rotation.z;
        bodyRotationW = CarBody.transform.rotation.w;

        for (int i = 0; i < axles.allWheels.Length; i++)
        {
            // Wheel rotation and height come from the wheel model's local transform, relative to
            // its parent, not from world space.
            wheelsRotationsX[i] = axles.allWheels[i].model.transform.localRotation.x;
            wheelsRotationsY[i] = axles.allWheels[i].model.transform.localRotation.y;
            wheelsRotationsZ[i] = axles.allWheels[i].model.transform.localRotation.z;
            wheelsRotationsW[i] = axles.allWheels[i].model.transform.localRotation.w;
            wheelsPositionsY[i] = axles.allWheels[i].model.transform.localPosition.y;
            wheelAngularVelocity[i] = axles.allWheels[i].angularVelocity;
            wheelsRotations[i] = axles.allWheels[i].rotation;
        }


        velocityX = CarBody.GetComponent<Rigidbody>().velocity.x;
        velocityY = CarBody.GetComponent<Rigidbody>().velocity.y;
        velocityZ = CarBody.GetComponent<Rigidbody>().velocity.z;
        angularVelocityX = CarBody.GetComponent<Rigidbody>().angularVelocity.x;
        angularVelocityY = CarBody.GetComponent<Rigidbody>().angularVelocity.y;
        angularVelocityZ = CarBody.GetComponent<Rigidbody>().angularVelocity.z;
        if (drivetrain != null)
        {
            engineAngularVelocity = drivetrain.engineAngularVelo;
            rpm = drivetrain.rpm;
        }
        if (controller != null)
        {
            steer = controller.steering;
        }
    }
}
