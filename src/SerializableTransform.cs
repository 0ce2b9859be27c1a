using UnityEngine;

/// <summary>
/// Reads and writes the object's world position and rotation and its local scale as one
/// TransformValue.
/// </summary>
public class SerializableTransform : MonoBehaviour
{
    public TransformValue TransformValue
    {
        get
        {
            return new TransformValue(transform.position, transform.rotation, transform.localScale);
        }
        set
        {
            transform.position = value.Position;
            transform.rotation = Quaternion.Euler(value.Rotation);
            transform.localScale = value.Scale;
        }
    }
}
