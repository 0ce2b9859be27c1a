using UnityEngine;

namespace ParkingGame.Levels
{
    /// <summary>
    /// Used in segment connectors to signal LoadLevelAdditiveTriggers in the attached segment to reset it's saved level history
    /// </summary>
    public class ScenerySegmentConnectorElement : MonoBehaviour
    {
        public LoadLevelAdditiveTrigger[] loadLevelTriggers;

        protected void Awake()
        {
            UnitySceneManager.LoadSceneStarted += HandleLoadSceneStarted;
        }

        protected void OnDestroy()
        {
            UnitySceneManager.LoadSceneStarted -= HandleLoadSceneStarted;
        }

        /// <summary>
        /// Clears the static lastLoadedLevel shared by all triggers, not only the ones listed, on
        /// any scene load.
        /// </summary>
        private void HandleLoadSceneStarted(string nextScene)
        {
            LoadLevelAdditiveTrigger.lastLoadedLevel = null;
        }
    }
}
