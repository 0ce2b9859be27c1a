/*
 * Draws one immediate-mode button for each configured scene name, each button a tenth of the
 * screen wide and tall; pressing one loads that scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneGUI : MonoBehaviour
{
    public string[] sceneName;

    private void OnGUI()
    {
        for(int i = 0; i < sceneName.Length; i++)
        {
            if (GUILayout.Button("LOAD " + sceneName[i], GUILayout.Width(Screen.width / 10f), GUILayout.Height(Screen.height / 10f)))
            {
                SceneManager.LoadScene(sceneName[i]);
            }
        }
    }
}
