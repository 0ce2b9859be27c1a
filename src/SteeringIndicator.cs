/*
 * Each frame, this turns the object about z to match PlayerInput steering, scaled by maxRotation
 * and negated.
 */
using UnityEngine;

public class SteeringIndicator : MonoBehaviour 
{
    public float maxRotation = 30f;
    float currentRotation;

    void Update()
    {
     
        currentRotation = GetCurrentRotation();

        Vector3 rotationCopy = transform.localRotation.eulerAngles;

        if (rotationCopy.z != currentRotation)
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -1 * currentRotation));
        }
    }
    float GetCurrentRotation() 
    {
		
        // Example: Steer 0.5 with maxRotation 30 gives 15, which is applied as -15 degrees about
        // z.
        return maxRotation * PlayerInput.Instance.Steer;

    }

}
