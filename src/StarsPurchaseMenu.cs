/*
 * Empty Start and Update bodies; the component has no behaviour.
 */
using UnityEngine;

public class StarsPurchaseMenu : MonoBehaviour {
	void Start () {
	
	}
	
	void Update () {
	
	}
}
