/*
 * Holds one relative camera position value set in the inspector and has no behaviour of its own.
 */
using ParkingGame.Cameras;
using UnityEngine;

public class CarProximitySensor : MonoBehaviour
{
    public RelativeCameraPosition relativePosition;
}
