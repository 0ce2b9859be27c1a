/*
 * Applies aerodynamic drag each physics step as 0.5 · Cx · Area · air density · speed², with the
 * air density read from the sibling CarDynamics. The force points opposite the velocity, and drag
 * is zero below a squared speed of 0.001.
 */
using UnityEngine;

public class AerodynamicResistance : MonoBehaviour
{
    //https://wiki.unity3d.com/index.php/Aerodynamic_Drag

    public float Cx = 0.3f;
    public float Area = 1.858f;
    public float dragForce;
    private Rigidbody body;
    private CarDynamics cardynamics;

    void Start()
    {
        body = GetComponent<Rigidbody>();
        cardynamics = GetComponent<CarDynamics>();
    }

    void FixedUpdate()
    {
        if (body.velocity.sqrMagnitude <= .001f)
        {
            dragForce = 0;
        }
        else
        {
            dragForce = 0.5f * Cx * Area * cardynamics.airDensity * body.velocity.sqrMagnitude;
        }

        body.AddForce(-dragForce * body.velocity.normalized);
    }
}
