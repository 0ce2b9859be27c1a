/*
 * Each frame writes the attached Rigidbody's velocity, its magnitude times 3.6, and its angular
 * velocity as uppercase text into the sprite font, when one is set.
 */
using System;
using UnityEngine;

public class ShowVelocity : MonoBehaviour 
{
	public exSpriteFont font;
	void Update () 
	{
		if(font!=null){
			font.text = ("v = " + this.GetComponent<Rigidbody>().velocity.ToString() + "\n" + 
			             " vmag = " + (this.GetComponent<Rigidbody>().velocity.magnitude*3.6f).ToString("F2") + "\n" +
			             "ang=" + this.GetComponent<Rigidbody>().angularVelocity.ToString("F2")).ToUpper();
		}
	}
}
