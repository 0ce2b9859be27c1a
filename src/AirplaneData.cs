/*
 * Serializable snapshot of an airplane's position, rotation and whether it was on land.
 */
using UnityEngine;

[System.Serializable]
public class AirplaneData {
    public Vector3 airplanePos = Vector3.zero;
    public Quaternion airplaneRot;
    public bool wasOnLand = true;
}
