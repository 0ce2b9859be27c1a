/*
 * Draws an immediate-mode button, an eighth of the screen wide and tall, that calls the score data
 * manager's UnlockAllLevels when pressed.
 */
using UnityEngine;

public class GUIUnlockAll : MonoBehaviour 
{
    void Start () 
    {
    }

    void OnGUI () 
    {
        if(GUILayout.Button("UNLOCK ALL LEVELS", GUILayout.Width(Screen.width/8f), GUILayout.Height(Screen.height/8f)))
        {
            ParkingGame.Scoring.LevelScoreDataManager.Instance.UnlockAllLevels();
        }
    }
}
