using UnityEngine;

public abstract class SpaceshipController : MonoBehaviour
{
    // Implement this method to inject different control schemes into the spaceship
    public abstract void GetInput(out float throttle, out float brakes, out float spinAngle, out float verticalTurn, out float horizontalTurn);
}
