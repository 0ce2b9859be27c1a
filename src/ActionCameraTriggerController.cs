/*
 * Marks a level trigger volume that switches an action camera on or off when a vehicle enters it,
 * and stores candidate camera positions for the in-trigger variant. Positions are read from child
 * transforms and flattened into float triples for the level element parameters on save. On load
 * they are rebuilt into vectors and shown as spawned yellow gizmo children. The object's name
 * chooses the role: the in-trigger moves the camera to a random stored position and activates it
 * above a speed threshold, and the out-trigger deactivates it. The triggered flag blocks re-firing
 * until a vehicle collider leaves.
 */
using UnityEngine;
using System.Collections.Generic;
using ParkingGame;
using ParkingGame.Gameplay;
using ParkingGame.Levels;

public class ActionCameraTriggerController : LevelElement
{
    public Vector3[] camPositions;
    public float[][] disassembledVectors;
    public List<GameObject> spawnedCameraPositionObjects;

    public int camerasAmount;
    public bool triggered;

    public void Start()
    {
        // Only the in-trigger reads its children, and it does so before the replace step below,
        // which destroys those children and respawns them from camPositions.
        if (gameObject.name == "Trials_ActionCamInTrigger")
        {
            GetPositionsFromChildren();

            //to save vectors.
            if (disassembledVectors == null)
            {
                disassembledVectors = new float[camerasAmount][];
            }
            if (camPositions == null)
            {
                camPositions = new Vector3[camerasAmount];
            }
        }

        // Runs for every trigger; with camerasAmount at zero it only clears the old children and
        // spawns nothing.
        ReplaceChildrenWithSavedCamPositions();
    }

    public void OnTriggerEnter(Collider collider)
    {
		if (collider.gameObject.layer != LayerMask.NameToLayer("Vehicle") || triggered)
		{
			return;
		}
		
		// Set before the controller check, so a vehicle entering while no action camera controller
		// exists still uses up the trigger until it exits.
		triggered = true;
		
		if (ActionCameraController.Instance == null)
		{
			return;
		}
		
		if (gameObject.name == "Trials_ActionCamInTrigger" && GameManager.Instance.Vehicle.Velocity > ActionCameraController.Instance.minSpeedForActionCamTrigger)
		{
			if(camerasAmount>0)
			{
				// Random.Range with int bounds excludes the upper bound, so with 3 cameras id is
				// 0, 1 or 2.
				int id = Random.Range(0,camerasAmount);
				ActionCameraController.Instance.cam.gameObject.transform.position =camPositions[id];
			}
			ActionCameraController.Instance.ActivateActionCam();
		}
		
		if (gameObject.name == "Trials_ActionCamOutTrigger")
		{
			ActionCameraController.Instance.DisactivateActionCam(false);
		}
    }

    public void OnTriggerExit( Collider collider)
    {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Vehicle"))
        {
            // Any vehicle-layer collider leaving re-arms the trigger, even if other vehicle
            // colliders are still inside.
            triggered = false;
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        ClearSpawnedObjects();
    }

    #region Spawned Objects

    // Spawned Objects
    public void ClearSpawnedObjects()
    {
        for (int i = 0; i < spawnedCameraPositionObjects.Count; i++)
        {
            // DestroyImmediate removes each object in the same frame, so the list can be cleared
            // right after with no stale entries left.
            DestroyImmediate(spawnedCameraPositionObjects[i].gameObject);
        }

        spawnedCameraPositionObjects.Clear();
    }

    #endregion Spawned Objects

    #region Level Element Save Load

    protected override void ElementParametersSaving()
    {
        base.ElementParametersSaving();
        if (elementParameters == null)
        {
            elementParameters = new Dictionary<object, object>();
        }

        // Positions are read again from the current children at save time, so moving the gizmo
        // objects in the scene changes what gets stored.
        GetPositionsFromChildren();

        //also we have to disasseble all vectors into floats, for inner project use
        TurnVectorsIntoFloats();

        //then have floats saving
        elementParameters["vectorFloats"] = disassembledVectors;
        elementParameters["cameraAmount"] = camerasAmount;

    }
    protected override void ElementParametersLoaded()
    {
        base.ElementParametersLoaded();

        if (elementParameters != null)
        {
            //load floats...
            disassembledVectors = (float[][])elementParameters["vectorFloats"];
            // Both keys must be present, and the casts expect the saved types: a float[][] and an
            // int.
            camerasAmount = (int)elementParameters["cameraAmount"];

            //and assemble them back
            TurnFloatsIntoVectors();
            //and replace cached objects as primitives, depending on data
            ReplaceChildrenWithSavedCamPositions();
        }
    }
    #endregion


    #region Level Element additional functions
    private void GetPositionsFromChildren()
    {
        Transform[] _children = gameObject.GetComponentsInChildren<Transform>();
        // GetComponentsInChildren returns this object's own Transform first, which is why index 0
        // is skipped and the length is reduced by one; for example, 4 transforms give 3 positions.
        // Deeper descendants count as well.
        camPositions = new Vector3[_children.Length-1];
        camerasAmount = _children.Length - 1;
        for (int i = 1; i < _children.Length; i++)
        {
            camPositions[i-1] = _children[i].position;
            Debug.Log("Added to save: " + camPositions[i-1]);
        }
    }

    private void TurnVectorsIntoFloats()
    {
        // The array is rebuilt whenever the count has changed, so every row index written below is
        // in range.
        if (disassembledVectors == null || disassembledVectors.Length != camerasAmount)
        {
            disassembledVectors = new float[camerasAmount][];
        }

        if (camPositions == null || camPositions.Length == 0)
        {
            camPositions = new Vector3[camerasAmount];
        }

        for (int i = 0; i < camerasAmount; i++)
        {
            // Each position becomes a three-element row holding x, y and z.
            disassembledVectors[i] = new[] { camPositions[i].x, camPositions[i].y, camPositions[i].z };
        }
    }

    private void TurnFloatsIntoVectors()
    {
        if (disassembledVectors == null || disassembledVectors.Length == 0)
        {
            disassembledVectors = new float[camerasAmount][];
        }

        // The array is only grown, never shrunk, so a longer existing array keeps its extra
        // trailing entries.
        if (camPositions == null || camPositions.Length < camerasAmount)
        {
            camPositions = new Vector3[camerasAmount];
        }

        for (int i = 0; i < camerasAmount; i++)
        {
            // Each row must hold at least three floats, as written by TurnVectorsIntoFloats.
            camPositions[i] = new Vector3(disassembledVectors[i][0], disassembledVectors[i][1], disassembledVectors[i][2]);
        }
    }

    #region Preloaded Objects Removing/Adding
    //Preloaded Objects
    private void ReplaceChildrenWithSavedCamPositions()
    {
        ClearSpawnedObjects();
        // Index 0 is this object itself; starting at 1 destroys only its descendants.
        Transform[] _children = gameObject.GetComponentsInChildren<Transform>();

        for (int i = 1; i < _children.Length; i++)
        {
            DestroyImmediate(_children[i].gameObject);
        }

        for (int i = 0; i < camerasAmount; i++)
        {
            GameObject camPositionObject= new GameObject();
            camPositionObject.transform.position = camPositions[i];
            // Tracked so that ClearSpawnedObjects can remove these objects on the next rebuild or
            // on destroy.
            spawnedCameraPositionObjects.Add(camPositionObject);
            camPositionObject.AddComponent<DrawBounds>();
            camPositionObject.GetComponent<DrawBounds>().bounds.size = Vector3.one;
            camPositionObject.GetComponent<DrawBounds>().gizmoColorBase = Color.yellow;
            // The position is set in world space before parenting, so the object stays where it
            // was placed.
            camPositionObject.transform.parent = transform;
            camPositionObject.name = "Camera Position";
        }
    }
    #endregion //preloaded objects
    #endregion
}
