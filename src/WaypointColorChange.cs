/*
 * Switches up to two mesh renderers to materialWanted on request, and puts the original material
 * back when the game restarts.
 */
using UnityEngine;
using ParkingGame.Gameplay;

public class WaypointColorChange : MonoBehaviour {

	public Material materialWanted;

	public MeshRenderer meshRen1;
	public MeshRenderer meshRen2;

	Material materialDefault;

    void OnDestroy()
    {
        if (ParkingGame.Gameplay.GameManager.Instance != null)
        {
            ParkingGame.Gameplay.GameManager.Instance.GameRestart -= HandleGameRestart;
        }
    }

    // Use this for initialization
    void Start () {
		// The default material comes from meshRen1, or from meshRen2 if meshRen1 is unset. With
		// neither set, the restart handler is never subscribed.
		if (meshRen1 != null)
		{
			materialDefault = meshRen1.sharedMaterial;
		}
		else if (meshRen2 != null)
		{
			materialDefault = meshRen2.sharedMaterial;
		}
		else
			return;

		{
			ParkingGame.Gameplay.GameManager.Instance.GameRestart += HandleGameRestart;
		}
	}

	void HandleGameRestart ()
	{
		if (meshRen1 != null)
		{
			// Assigning sharedMaterial sets the renderer's material without creating a
			// per-renderer instance.
			meshRen1.sharedMaterial = materialDefault;
		}
		if (meshRen2 != null)
		{
			meshRen2.sharedMaterial = materialDefault;
		}
	}

	public void ChangeMaterial()
	{
		if (meshRen1 != null)
		{
			meshRen1.sharedMaterial = materialWanted;
		}
		if (meshRen2 != null)
		{
			meshRen2.sharedMaterial = materialWanted;
		}
	}

}
