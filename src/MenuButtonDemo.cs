/*
 * Draws a 60 by 45 button at the top centre that loads the Demo Menu scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuButtonDemo : MonoBehaviour
{
	void OnGUI()
	{
		if(GUI.Button(new Rect(Screen.width / 2 - 30, 1f, 60f, 45f), "Menu")) 
		{
			SceneManager.LoadScene("Demo Menu");
		}
    }
}
