using UnityEngine;

namespace ParkingGame.VehicleDamage
{
    /// <summary>
    /// Marks a part that has come off a car and now moves on its own.
    /// </summary>
    public class DetachedPart : MonoBehaviour
    {
    }
}
