/*
 * Each frame after movement (LateUpdate), and once in Start, places the camera height units above
 * the target and distance units toward world -Z, then turns it to face the target; it does nothing
 * while the target is null.
 */
using UnityEngine;

public class SideScrollerCamera : MonoBehaviour
{

    public GameObject target;
    public float distance = 10.0f;
    public float height = 10.0f;
    // Use this for initialization
    void Start()
    {
        UpdateCamera();

    }

    // Update is called once per frame
    void LateUpdate()
    {
        UpdateCamera();
    }

    void UpdateCamera()
    {
        if (target == null) return;
        transform.position = new Vector3(target.transform.position.x, target.transform.position.y + height, target.transform.position.z - distance);
        transform.rotation = Quaternion.LookRotation(target.transform.position - transform.position);
    }
}
