/*
 * Renders the attached camera once on Awake, then destroys its own game object at once.
 */
using UnityEngine;

public class DestroyOnGameManagerAwake : MonoBehaviour
{
	Camera rendCamera;


	void Awake ()
	{
		if(rendCamera==null)
		{
			rendCamera=GetComponent<Camera>();
		}

		Render();
	}

	void Render()
	{
		rendCamera.Render();
		DestroyImmediate(gameObject);
	}
}
