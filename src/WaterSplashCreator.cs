/*
 * Spawns the water splash prefab from Resources as a child at this object's position and registers
 * it as the boat's engine spume.
 */
using UnityEngine;

public class WaterSplashCreator : MonoBehaviour
{    
	void Start()
    {
	    GameObject WaterSplash = Instantiate(Resources.Load("Prefabs/ParticleAnimations/Water Surface Splash")) as GameObject;  
        WaterSplash.transform.parent = gameObject.transform;
        WaterSplash.transform.position = gameObject.transform.position;
        BoatController.Instance.engineSpume = WaterSplash.transform;
    }
}
