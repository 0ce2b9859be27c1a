/*
 * Copies throttle, brakes and steer from PlayerInput into public fields every frame.
 */
using UnityEngine;

public class CubeCarController : MonoBehaviour
{
    public float throttle;
    public float breaks;
    public float steer;

    void Update()
    {
        throttle = PlayerInput.Instance.Throttle;
        breaks = PlayerInput.Instance.Brakes;
        steer = PlayerInput.Instance.Steer;
    }
}
