/*
 * Combines the static meshes under this object into batches when a level finishes loading, and
 * unsubscribes when destroyed. If no GameManager exists at Start, nothing is subscribed.
 */
using UnityEngine;

namespace ParkingGame.Gameplay
{
    public class StaticBatchingAfterLevelLoadedObstacles : MonoBehaviour
    {
        void Start()
        {
            if (GameManager.Instance != null)
            {
                GameManager.Instance.LevelLoaded += HandleLevelLoaded;
            }
        }
        
        private void HandleLevelLoaded()
        {
            StaticBatchingUtility.Combine(this.gameObject);
        }
        
        void OnDestroy()
        {
            if (GameManager.Instance != null)
            {
                GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
            }
        }
    }
}
