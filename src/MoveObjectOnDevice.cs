/*
 * Moves this object once in Awake by positionChangeVector whenever Util.IsScreenBig returns false.
 */
using UnityEngine;
using ParkingGame;

public class MoveObjectOnDevice : MonoBehaviour
{
    public Vector3 positionChangeVector;

    void Awake()
    {
        CheckAndMove();
    }

    private void CheckAndMove()
    {
        if (!Util.IsScreenBig())
        {
            transform.position += positionChangeVector;
        }
    }
}
