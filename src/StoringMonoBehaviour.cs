/*
 * Base class that stores this object's Transform, Collider, Renderer and Rigidbody in fields that
 * hide the inherited members. The fields are filled in Reset in the editor and again in Awake.
 * Subclasses that override either method must call the base version, or the fields stay unset. A
 * missing component leaves its field null.
 */
using UnityEngine;

//! Caches "components" of this game. Makes code faster
public class StoringMonoBehaviour : MonoBehaviour
{
    [HideInInspector]
    public new Transform transform;
    [HideInInspector]
    public new Collider collider;
    [HideInInspector]
    public new Renderer renderer;
    [HideInInspector]
    public new Rigidbody rigidbody;

    protected virtual void Reset()
    {
        InitMonoBehaviourVariables();
    }

    protected virtual void Awake()
    {
        InitMonoBehaviourVariables();
    }

    private void InitMonoBehaviourVariables()
    {
        transform = gameObject.transform;
        collider = gameObject.GetComponent<Collider>();
        renderer = gameObject.GetComponent<Renderer>();
        rigidbody = gameObject.GetComponent<Rigidbody>();
    }
}
