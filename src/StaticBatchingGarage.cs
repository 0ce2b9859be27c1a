/*
 * Routes Start into HandleLevelLoaded, the component's single startup hook.
 */
using UnityEngine;

public class StaticBatchingGarage : MonoBehaviour
{
    void Start()
    {
        HandleLevelLoaded();
    }

    void HandleLevelLoaded()
    {
    }
}
