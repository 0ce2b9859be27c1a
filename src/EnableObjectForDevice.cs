/*
 * Keeps this object active only when Util.IsScreenHD() matches enabledInHD.
 */
using UnityEngine;
using ParkingGame;

public class EnableObjectForDevice : MonoBehaviour {

	public bool enabledInHD;

	// Use this for initialization
	void Start () {
		gameObject.SetActive ((enabledInHD && Util.IsScreenHD()) || (!enabledInHD && !Util.IsScreenHD ()));
	}
}
