/*
 * Builds the parking target for the loaded vehicle at this object's position: trigger colliders
 * shaped like the cab and each trailer, an outline frame, an optional stretchable floor area and a
 * looping pointer arrow. Setup runs once, either at Start if a vehicle already exists or on the
 * first vehicle load. The floor area and the down arrow stay hidden until the waypoint manager
 * reports every waypoint visited. Each level load hides them again, and LoadedVisual fires when
 * setup finishes.
 */
using System;
using ParkingGame.Gameplay;
using ParkingGame.Waypoints;
using UnityEngine;

public class VehicleVisualPlacementLift : MonoBehaviour
{
    /// <summary>
    /// Tags given to the cab and trailer triggers; an empty tag leaves the collider's tag
    /// unchanged.
    /// </summary>
    public string cabinTag = "TruckPlacement";
    public string trailerTag = "TrailerPlacement";
    /// <summary>
    /// Multiplies the cab and trailer bounds sizes axis by axis to size the triggers.
    /// </summary>
    public Vector3 placementColliderScale = Vector3.one;

    [HideInInspector] public GameObject pointerArrow;
    public GameObject pointer = null;
    public FrameVisual frame = null;
    public WaypointVisual stretchableArea = null;

    public GameObject arrowDown = null;

    [HideInInspector] public GameObject cabOutline;
    [HideInInspector] public GameObject[] trailerOutlines;
    [HideInInspector] public GameObject vehiclePlacement;
    private WaypointVisual stretchableAreaInstance;

    private float defaultOutlineWidth = 0.5f;

    public event Action LoadedVisual;

    private void Start()
    {
        GameManager.Instance.LevelLoaded += ResetVisuals;

        if (GameManager.Instance.Vehicle != null)
        {
            SetupPlacement();
        }
        else
        {
            GameManager.Instance.VehicleLoaded += SetupPlacement;
        }
        GameManager.Instance.LevelLoaded += HandleLevelLoaded;
        WaypointManager.Instance.WaypointVisited += HandleWaypointVisited;
    }

    private void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.VehicleLoaded -= SetupPlacement;
            GameManager.Instance.LevelLoaded -= ResetVisuals;
        }
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
        }
        if (WaypointManager.Instance != null)
        {
            WaypointManager.Instance.WaypointVisited -= HandleWaypointVisited;
        }
    }

    private void HandleLevelLoaded()
    {
        if (stretchableAreaInstance != null)
        {
            stretchableAreaInstance.Enabled = false;
        }
    }

    private void HandleWaypointVisited(Waypoint waypoint, bool result)
    {
        // Needs both the floor area and arrowDown; it runs on every visit but shows them only once
        // VisitedAll is true.
        if (stretchableAreaInstance != null && WaypointManager.Instance.VisitedAll && arrowDown != null)
        {
            stretchableAreaInstance.Enabled = true;
            arrowDown.SetActive(true);
        }
    }

    private void ResetVisuals()
    {
        if (arrowDown != null)
        {
            arrowDown.SetActive(false);
        }
    }

    private void SetupPlacement()
    {
        // Unsubscribing here keeps setup one-shot when VehicleLoaded triggered it.
        GameManager.Instance.VehicleLoaded -= SetupPlacement;
        VehicleSize vehicleSize = GameManager.Instance.VehicleSize;

        // The root starts at the world origin with no rotation, so local positions copied from the
        // vehicle and trailers place the outlines where the vehicle sits. The root is moved under
        // this object only at the end.
        vehiclePlacement = new GameObject("VehiclePlacement");
        vehiclePlacement.transform.position = Vector3.zero;
        vehiclePlacement.transform.rotation = Quaternion.identity;

        cabOutline = new GameObject("CabOutline");
        cabOutline.transform.parent = vehiclePlacement.transform;

        trailerOutlines = null;
        
        Vector3 outlinePosition;
        Bounds triggerBounds;
        
        if(GameManager.Instance.Trailers != null)
        {
            trailerOutlines = new GameObject[GameManager.Instance.Trailers.Length];
            
            for(int i = 0; i < trailerOutlines.Length; i++)
            {
                trailerOutlines[i] = new GameObject("TrailerOutline" + i.ToString("D2"));
                trailerOutlines[i].transform.parent = vehiclePlacement.transform;
                trailerOutlines[i].transform.localPosition = GameManager.Instance.Trailers[i].transform.localPosition;
            }
        }

        if (arrowDown != null)
        {
            // The prefab reference is replaced by a scene instance parented here and hidden until
            // all waypoints are visited.
            arrowDown = UnityEngine.Object.Instantiate(arrowDown);
            arrowDown.transform.parent = transform;
            arrowDown.transform.localPosition = Vector3.zero;

            arrowDown.SetActive(false);
        }

        cabOutline.transform.localPosition = GameManager.Instance.Vehicle.transform.localPosition;

        pointerArrow = CreatePointer(vehicleSize.totalBounds.center, vehiclePlacement.transform);

        CreateOutline(vehicleSize.totalBounds);

        if (stretchableArea != null)
        {
            stretchableAreaInstance = UnityEngine.Object.Instantiate(stretchableArea);
            stretchableAreaInstance.transform.parent = vehiclePlacement.transform;
            // Adds defaultOutlineWidth on each side; with total bounds size (2, 1.5, 4) and width
            // 0.5, the area becomes (3, 2.5, 5).
            stretchableAreaInstance.Size = vehicleSize.totalBounds.size +
                                           Vector3.one * defaultOutlineWidth * 2;

            // Drops the bounds center to y 0 in the root's space; while the root is still at the
            // origin, this is the world center with y set to 0.
            Vector3 targetCenter = vehiclePlacement.transform.InverseTransformPoint(vehicleSize.totalBounds.center);
            targetCenter.y = 0;
            targetCenter = vehiclePlacement.transform.TransformPoint(targetCenter);
            stretchableAreaInstance.Position = targetCenter;
            stretchableAreaInstance.transform.localRotation = vehiclePlacement.transform.localRotation;
            stretchableAreaInstance.Enabled = false;
        }

        outlinePosition = cabOutline.transform.localPosition;
        outlinePosition.y = 0;
        cabOutline.transform.localPosition = outlinePosition;

        triggerBounds = vehicleSize.cabBounds;
        // Keeps the cab bounds center and scales only the size; for example, size (2, 1.5, 3) with
        // scale (1, 1, 0.5) gives (2, 1.5, 1.5).
        triggerBounds.size = Vector3.Scale(vehicleSize.cabBounds.size, placementColliderScale);
        CreatePlacementTrigger(cabOutline, triggerBounds, cabinTag);

        if (trailerOutlines != null)
        {
            for (int i = 0; i < trailerOutlines.Length; i++)
            {
                outlinePosition = trailerOutlines[i].transform.localPosition;
                outlinePosition.y = 0;
                trailerOutlines[i].transform.localPosition = outlinePosition;

                // Indexes trailersBounds by the same index as Trailers, so it needs one entry per
                // trailer.
                triggerBounds = vehicleSize.trailersBounds[i];
                triggerBounds.size = Vector3.Scale(vehicleSize.trailersBounds[i].size, placementColliderScale);
                CreatePlacementTrigger(trailerOutlines[i], triggerBounds, trailerTag);
            }
        }

        // Triggers, area and pointer were laid out around the origin; moving and parenting the
        // root carries them all to this object's pose together.
        vehiclePlacement.transform.position = transform.position;
        vehiclePlacement.transform.rotation = transform.rotation;
        vehiclePlacement.transform.parent = transform;

        if (pointerArrow != null)
        {
            Vector3 localPos = pointerArrow.transform.localPosition;
            float X = localPos.x;
            // Starts the arrow behind the center by 80% of the half depth. With depth 4, extents.z
            // is 2, so it starts 1.6 back; MoveArrow then sends it 3.2 forward, ending 1.6 ahead.
            float Z = localPos.z - vehicleSize.totalBounds.extents.z * 0.8f;
            var startBottomPosition = new Vector3(X, 0, Z);

            MoveArrow(startBottomPosition, vehicleSize.totalBounds.size.z);
        }

        if (LoadedVisual != null)
        {
            LoadedVisual();
        }
    }

    private GameObject CreateOutline(Bounds bounds)
    {
        if (frame != null)
        {
            FrameVisual outlineFrame = UnityEngine.Object.Instantiate(frame);
            outlineFrame.transform.localRotation = Quaternion.identity;
            // The frame is 10% larger than the bounds and is parented directly to this object, not
            // to the placement root.
            outlineFrame.Size = bounds.size * 1.1f;
            outlineFrame.name = "OutlineFrame";
            outlineFrame.transform.localPosition = Vector3.zero;
            outlineFrame.transform.position = transform.position;
            outlineFrame.transform.rotation = transform.rotation;
            outlineFrame.transform.parent = transform;

            return outlineFrame.gameObject;
        }

        return null;
    }

    private void CreatePlacementTrigger(GameObject outlineObject, Bounds outlineBounds, string outlineTag)
    {
        BoxCollider trigger = outlineObject.AddComponent<BoxCollider>();
        trigger.isTrigger = true;

        if (!string.IsNullOrEmpty(outlineTag))
        {
            trigger.tag = outlineTag;
        }

        trigger.size = outlineBounds.size;
        // Turns the bounds center into an offset from the outline; this runs before the root is
        // moved or rotated, so the offset needs no rotation.
        trigger.center = outlineBounds.center - outlineObject.transform.position;
    }

    /// <summary>
    /// Places a pointer instance under the given parent at the given position with y forced to 0;
    /// returns null when no pointer prefab is set.
    /// </summary>
    private GameObject CreatePointer(Vector3 position, Transform outlineParent)
    {
        if (pointer != null)
        {
            GameObject arrowInst = UnityEngine.Object.Instantiate(pointer);
            arrowInst.transform.parent = outlineParent;
            position.y = 0;
            arrowInst.transform.position = position;
            return arrowInst;
        }
        else return pointer;
    }

    void MoveArrow(Vector3 startingPos, float boxSize)
    {
        pointerArrow.transform.localPosition = startingPos;
        Vector3 toTarget = new Vector3(startingPos.x, startingPos.y, startingPos.z + boxSize * 0.8f);

        // iTween moves the arrow in local space over 2 seconds, and the loop type makes it jump
        // back to the start each cycle.
        iTween.MoveTo(pointerArrow,
            iTween.Hash("position", toTarget, "islocal", true, "time", 2f, "looptype", iTween.LoopType.loop));
    }
}
