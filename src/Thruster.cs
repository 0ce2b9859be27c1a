/*
 * Serialized thruster settings: a maximum force and one of four thrust types.
 */
using UnityEngine;

public class Thruster : MonoBehaviour {

	public float maxForce;
	public ThrusterType type;
	public enum ThrusterType { Forward, Brakes, Horizontal, Vertical}

	void Start () {
		 
	}
}
