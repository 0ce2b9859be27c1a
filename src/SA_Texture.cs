/*
 * Gives its renderer a private copy of the material on Awake and exposes that copy's main texture,
 * so texture changes affect only this object.
 */
using UnityEngine;

public class SA_Texture : MonoBehaviour
{
	public Texture texture
	{
		get
		{
			return GetComponent<Renderer>().material.mainTexture;
		}
		set
		{
			GetComponent<Renderer>().material.mainTexture = value;
		}
	}

	private void Awake()
	{
		GetComponent<Renderer>().material = new Material(GetComponent<Renderer>().material);
	}
}
