/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;
using ParkingGame.Gameplay;


public class GUITestController : MonoBehaviour
{
}
