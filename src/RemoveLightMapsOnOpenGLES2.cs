/*
 * Strips lightmaps when running on OpenGL ES 2. Start logs the device version and subscribes to
 * the GameManager's LevelLoaded event, but only when a GameManager exists. After each level load,
 * if the device version contains "OpenGL ES 2.", every active renderer's lightmap index is
 * cleared. OnDestroy removes the subscription.
 */
using UnityEngine;
using ParkingGame;
using ParkingGame.Gameplay;

public class RemoveLightMapsOnOpenGLES2 : MonoBehaviour {
	private void Start () {
		Debug.Log("------------------------- RemoveLightMapsOnOpenGLES2 -> graphicsDeviceVersion: " + SystemInfo.graphicsDeviceVersion+"|");

        // Outside gameplay there is no GameManager, so nothing subscribes and this component does
        // nothing.
        if (GameManager.Instance != null)//in case its in a game
        {
            GameManager.Instance.LevelLoaded += GameManager_Instance_LevelLoaded;
        } 
	}

    private void GameManager_Instance_LevelLoaded()
    {
        RemoveLightMapsOnOGL2();
    }

    private void RemoveLightMapsOnOGL2(){
        // Only a device version string naming OpenGL ES 2 counts as a match.
        if(SystemInfo.graphicsDeviceVersion.IndexOf("OpenGL ES 2.", System.StringComparison.Ordinal) != -1){
            Debug.Log("------------------------- DEACTIVATE");

            Renderer[] allRenderers = FindObjectsOfType<Renderer>();
            
            foreach (Renderer renderer in allRenderers)
            {
                 // In Unity, -1 means no lightmap is assigned, so the renderer draws without baked
                 // lighting.
                 renderer.lightmapIndex = -1;
            }
        }
    }

    private void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded -= GameManager_Instance_LevelLoaded;
        } 
    } 
}
