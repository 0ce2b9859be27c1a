/*
 * Registers a named input control with PlayerInput on Awake and again on every enable; an empty
 * name falls back to the GameObject's name.
 */
using UnityEngine;

public class InputControll : MonoBehaviour
{
    public new string name;

    public float Value { get; set; }

    protected virtual void Awake()
    {
        if (string.IsNullOrEmpty(name))
        {
            name = gameObject.name;
        }
        PlayerInput.Instance.RegisterControll(this);
    }

    protected virtual void OnEnable()
    {
        PlayerInput.Instance.RegisterControll(this);
    }
}
