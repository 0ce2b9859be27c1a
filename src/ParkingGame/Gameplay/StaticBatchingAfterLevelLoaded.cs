/*
 * Waits until the game manager exists and reports its level as loaded, polling once per frame, and
 * then statically batches this object's children into combined meshes.
 */
using System.Collections;
using UnityEngine;

namespace ParkingGame.Gameplay
{
    public class StaticBatchingAfterLevelLoaded : MonoBehaviour
    {
        private void Awake()
        {

        }

        private IEnumerator WaitForGameManager()
        {
            while (GameManager.Instance == null)
            {
                yield return new WaitForEndOfFrame();
            }
            HandleLevelLoaded();
        }

        private void OnDestroy()
        {

        }

        private void HandleLevelLoaded()
        {
            if (GameManager.Instance != null)
            {
                // The coroutine is started by name, so this string must match the method name
                // exactly.
                StartCoroutine("WaitForload");
            }
        }

        private IEnumerator WaitForload()
        {
            while (GameManager.Instance.IsLevelLoaded == false)
            {
                yield return new WaitForEndOfFrame();
            }
            StaticBatchingUtility.Combine(gameObject);
        }
    }
}
