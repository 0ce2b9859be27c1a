/*
 * Each vector is stored as a three-float array behind a Vector3 property that converts on every
 * get and set. The default constructor gives zero position, zero rotation and unit scale.
 */
using System;
using UnityEngine;

/// <summary>
/// Position, Euler rotation and scale of a transform, kept as plain floats so that the serializer
/// stores them.
/// </summary>
[Serializable]
public class TransformValue
{
    public Vector3 Position
    {
        get { return ToVector(PositionValues); }
        set { PositionValues = FromVector(value); }
    }

    public Vector3 Rotation
    {
        get { return ToVector(RotationValues); }
        set { RotationValues = FromVector(value); }
    }

    public Vector3 Scale
    {
        get { return ToVector(ScaleValues); }
        set { ScaleValues = FromVector(value); }
    }

    public float[] PositionValues { get; set; }
    public float[] RotationValues { get; set; }
    public float[] ScaleValues { get; set; }

    public TransformValue()
        : this(Vector3.zero, Quaternion.identity, Vector3.one)
    {
    }

    public TransformValue(Vector3 position, Quaternion rotation, Vector3 scale)
    {
        Position = position;
        // Stored as Euler angles in degrees, each from 0 to 360, so a yaw of -90 is kept as 270.
        Rotation = rotation.eulerAngles;
        Scale = scale;
    }

    private static Vector3 ToVector(float[] values)
    {
        // A null array, or one with fewer than three values, reads as zero rather than throwing.
        if (values == null || values.Length < 3)
        {
            return Vector3.zero;
        }
        return new Vector3(values[0], values[1], values[2]);
    }

    private static float[] FromVector(Vector3 vector)
    {
        return new float[] { vector.x, vector.y, vector.z };
    }
}
