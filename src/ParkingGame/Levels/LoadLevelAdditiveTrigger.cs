/*
 * When a vehicle enters this trigger, a coroutine clears the lightmaps, unloads unused assets and
 * the current scenery, then loads levelToLoad additively while a loading indicator is shown. The
 * static lastLoadedLevel is shared by every trigger, so the scenery that is already present is not
 * reloaded.
 */
using UnityEngine;
using System.Collections;
using ParkingGame.UI;
using Settings;

namespace ParkingGame.Levels
{
    public class LoadLevelAdditiveTrigger : MonoBehaviour
    {
        public static string lastLoadedLevel;
        public string levelToLoad;
        int vehicleLayer;
        AsyncOperation loadingOperation;

        IEnumerator loadingCoroutine;

        void Awake()
        {
            vehicleLayer = LayerMask.NameToLayer("Vehicle");
        }

        void OnTriggerEnter(Collider collider)
        {
            // Skips the load while one is running. Before any load, the target is compared with
            // "game_" plus the scenery name; for example, with a scenery name X, the level game_X
            // is skipped.
            if (collider.gameObject.layer == vehicleLayer && ((!string.IsNullOrEmpty(lastLoadedLevel) && levelToLoad != lastLoadedLevel) || (string.IsNullOrEmpty(lastLoadedLevel) && ("game_" + GameSettings.Instance.levelSettings.SceneryName) != levelToLoad)) && loadingOperation == null)
            {
                loadingCoroutine = LoadLevelAdditiveAsync();
                StartCoroutine(loadingCoroutine);
            }
        }

        IEnumerator LoadLevelAdditiveAsync()
        {
            LoadingIndicator.ShowActivityView();

            // Clears the lightmaps.
            // If the user jumps between several levels, the memory could run full at one point without this.
            LightmapSettings.lightmaps = new LightmapData[0];

            // Unloads assets no longer used.
            Resources.UnloadUnusedAssets();

            LevelElementManager.Instance.ClearScenery();

            loadingOperation = Application.LoadLevelAdditiveAsync(levelToLoad);
            yield return loadingOperation;
            // Clearing the operation lets a later entry start a new load. lastLoadedLevel changes
            // only after the load completes.
            loadingOperation = null;

            lastLoadedLevel = levelToLoad;

            LoadingIndicator.HideActivityView();
        }
    }
}
