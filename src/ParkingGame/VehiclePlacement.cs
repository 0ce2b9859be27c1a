/*
 * Builds a parking target for the loaded vehicle: outline tiles around the cab and trailers,
 * tagged trigger boxes matching their bounds, an optional stretchable area, and a pointer arrow
 * that slides along the spot. Construction runs once, directly in Awake if a vehicle is already
 * loaded or else on the first VehicleLoaded event. It works at the world origin so the vehicle's
 * measured bounds can be used directly as positions, and the finished group is then moved to this
 * object's pose and parented to it. The area starts disabled, is disabled again on each level
 * load, and is enabled once every waypoint has been visited.
 */
using System;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.UI;
using ParkingGame.Waypoints;
using PluginAgents;
using Settings;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ParkingGame
{
    public class VehiclePlacement : MonoBehaviour
    {
        [HideInInspector]
        public GameObject pointerArrow;  
        public GameObject outlineTile;
        public GameObject pointer;
        public WaypointVisual stretchableArea;

        /// <summary>
        /// This is null before SetupPlacement runs and when no stretchableArea prefab is assigned,
        /// hence the null checks in the event handlers.
        /// </summary>
        private WaypointVisual stretchableAreaInstance;

        /// <summary>
        /// Tile thickness in world units, also used as the margin between the vehicle bounds and
        /// its outline.
        /// </summary>
        private float defaultOutlineWidth = 0.5f;
        private float trailerCabSpacing = 0.5f;
        /// <summary>
        /// Component indices into Vector3 bounds values: 2 is z, taken as forward, and 0 is x,
        /// taken as sideways.
        /// </summary>
        private int axisForward = 2;
        private int axisSideways = 0;

        private void Awake()
        {
            if(GameManager.Instance.Vehicle != null)
            {
                SetupPlacement();
            }else
            {
                GameManager.Instance.VehicleLoaded += SetupPlacement;
            }

            WaypointManager.Instance.WaypointVisited += HandleWaypointVisited;
            GameManager.Instance.LevelLoaded += HandleLevelLoaded;
        }

        private void OnDestroy()
        {
            if(GameManager.Instance != null)
            {
                GameManager.Instance.VehicleLoaded -= SetupPlacement;
            }

            if(WaypointManager.Instance != null)
            {
                WaypointManager.Instance.WaypointVisited -= HandleWaypointVisited;
            }

            if(GameManager.Instance != null)
            {
                GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
            }
        }

        private void HandleLevelLoaded()
        {
            if(stretchableAreaInstance != null)
            {
                stretchableAreaInstance.Enabled = false;
            }
        }

        private void HandleWaypointVisited(Waypoint waypoint, bool result)
        {
            // The visit result is not read; only the VisitedAll state decides.
            if(stretchableAreaInstance != null && WaypointManager.Instance.VisitedAll)
            {
                stretchableAreaInstance.Enabled = true;
            }
        }

        private void SetupPlacement()
        {
            // Detaching here makes later VehicleLoaded events leave the existing outline alone,
            // whether this ran from Awake or from the event.
            GameManager.Instance.VehicleLoaded -= SetupPlacement;
            // The group is created at the origin with no rotation, so world positions from the
            // vehicle bounds are also local positions until the group is moved at the end.
            GameObject placementMain = new GameObject("VehiclePlacement");
            placementMain.transform.position = Vector3.zero;
            placementMain.transform.rotation = Quaternion.identity;
            GameObject placementCabin = new GameObject("CabOutline");
            placementCabin.transform.parent = placementMain.transform;
            GameObject[] placementTrailerArray = null;
            if (GameManager.Instance.Trailers != null)
            {
                placementTrailerArray = new GameObject[GameManager.Instance.Trailers.Length];
                for(int i = 0; i < placementTrailerArray.Length; i++)
                {
                    // Outlines are named TrailerOutline00, TrailerOutline01 and so on, and each
                    // starts at its trailer's local position.
                    placementTrailerArray[i] = new GameObject("TrailerOutline" + i.ToString("D2"));
                    placementTrailerArray[i].transform.parent = placementMain.transform;
                    placementTrailerArray[i].transform.localPosition = GameManager.Instance.Trailers[i].transform.localPosition;
                }                 
            }

            VehicleSize vehicleSize = GameManager.Instance.VehicleSize;

            // Next the arrow goes under the group at the total bounds center, and the cab gets
            // front, left and right tiles. Example: with cab center z 2, cab half length 1.5, cab
            // width 2 and total half width 1.2, the front tile sits at z 3.75 and is 3 wide and
            // 0.5 deep. The side tiles sit 1.45 left and right of the cab center, 0.5 wide and 3
            // long.
            placementCabin.transform.localPosition = GameManager.Instance.Vehicle.transform.localPosition;
            
            // move arrow to match position of main singular trigger

            pointerArrow = CreatePointer(vehicleSize.totalBounds.center, placementMain.transform);


            //<--------------------   Cabin
            //front

            CreateOutlineTile(vehicleSize.cabBounds.center + Vector3.forward * (vehicleSize.cabBounds.extents[axisForward] + defaultOutlineWidth / 2), vehicleSize.cabBounds.size[axisSideways] + defaultOutlineWidth * 2, defaultOutlineWidth, placementCabin.transform, "CabinFront");

            // left
            CreateOutlineTile(vehicleSize.cabBounds.center + Vector3.left * (vehicleSize.totalBounds.extents[axisSideways] + defaultOutlineWidth / 2), defaultOutlineWidth, vehicleSize.cabBounds.size[axisForward], placementCabin.transform, "CabinLeft");
            // right
            CreateOutlineTile(vehicleSize.cabBounds.center + Vector3.right * (vehicleSize.totalBounds.extents[axisSideways] + defaultOutlineWidth / 2), defaultOutlineWidth, vehicleSize.cabBounds.size[axisForward], placementCabin.transform, "CabinRight");

            //<-------------------  Area

            if (stretchableArea != null)
            {
                stretchableAreaInstance = Instantiate(stretchableArea);
                stretchableAreaInstance.transform.parent = placementMain.transform;
                
                // The size is padded by the outline width on each side of every axis: a total size
                // of (2.4, 2, 10) becomes (3.4, 3, 11).
                stretchableAreaInstance.Size = vehicleSize.totalBounds.size + Vector3.one * defaultOutlineWidth * 2;
                // The group still has an identity transform here, so this round trip only zeroes
                // the area's height.
                Vector3 areaPosition = placementMain.transform.InverseTransformPoint(vehicleSize.totalBounds.center);
                areaPosition.y = 0;
                areaPosition = placementMain.transform.TransformPoint(areaPosition);
                stretchableAreaInstance.Position = areaPosition;
                stretchableAreaInstance.transform.localRotation = placementMain.transform.localRotation;

                stretchableAreaInstance.Enabled = false;
            }

            if (GameManager.Instance.Trailers != null)
            {
                //<-------------------- Mutiple Trailers
                
                float trailerSpacingLength = vehicleSize.totalBounds.size[axisForward] - vehicleSize.cabBounds.size[axisForward] - trailerCabSpacing / 2;
                // The side tiles span the section behind the cab. With total size z 10, total
                // center z 0 and cab length 3, the length is 10 - 3 - 0.25 = 6.75 and the center z
                // is -(5 - 3.375 + 0.5) = -2.125, while the back tile sits at z -5.25 and spans
                // the total width plus 1. All three go under the first trailer outline, so this
                // branch needs at least one trailer. Without trailers, a single CabinBack tile
                // just behind the cab bounds closes the cab instead.
                Vector3 trailerSpacingPos = vehicleSize.totalBounds.center + Vector3.back * (vehicleSize.totalBounds.extents[axisForward] - trailerSpacingLength / 2 + trailerCabSpacing);

                // left
                CreateOutlineTile(trailerSpacingPos + Vector3.left * (vehicleSize.totalBounds.extents[axisSideways] + defaultOutlineWidth / 2), defaultOutlineWidth, trailerSpacingLength, placementTrailerArray[0].transform, "TrailerLeft");
                // right
                CreateOutlineTile(trailerSpacingPos + Vector3.right * (vehicleSize.totalBounds.extents[axisSideways] + defaultOutlineWidth / 2), defaultOutlineWidth, trailerSpacingLength, placementTrailerArray[0].transform, "TrailerRight");
                //back
                CreateOutlineTile(vehicleSize.totalBounds.center + Vector3.back * (vehicleSize.totalBounds.extents[axisForward] + defaultOutlineWidth / 2), vehicleSize.totalBounds.size[axisSideways] + defaultOutlineWidth * 2, defaultOutlineWidth, placementTrailerArray[0].transform, "TrailerBack");
            }
            else
            {
                //<--------------------- Singular Vehicle

                // bottom cab tile
                CreateOutlineTile(vehicleSize.cabBounds.center + Vector3.back * (vehicleSize.cabBounds.extents[axisForward] + defaultOutlineWidth / 2), vehicleSize.totalBounds.size[axisSideways] + defaultOutlineWidth * 2, defaultOutlineWidth, placementCabin.transform, "CabinBack");
            }


            //<---------------------Trigger Placement

            //Trigger for singular trigger mode
            //Trigger for placement

            Vector3 pos = placementCabin.transform.localPosition;
            // The cab outline is flattened to y 0 before its "TruckPlacement" trigger is added,
            // because the trigger center is computed from the object's position.
            pos.y = 0;
            placementCabin.transform.localPosition = pos;
            CreatePlacementTrigger(placementCabin, vehicleSize.cabBounds, "TruckPlacement");

            if (placementTrailerArray != null)
            {
                for (int i = 0; i < placementTrailerArray.Length; i++)
                {
                    // Trailer outlines are flattened the same way before their triggers are built
                    // below.
                    pos = placementTrailerArray[i].transform.localPosition;
                    pos.y = 0;
                    placementTrailerArray[i].transform.localPosition = pos;
                }
            }


            //Trigger for moving vehicles

            if (placementTrailerArray != null)
            {
                // Runs on Trailers.Length. placementTrailerArray has that length, and
                // vehicleSize.trailersBounds must have at least as many entries.
                for (int i = 0; i < GameManager.Instance.Trailers.Length; i++)
                {
                    // Each trailer gets its own trigger tagged "TrailerPlacement", sized to that
                    // trailer's bounds.
                    CreatePlacementTrigger(placementTrailerArray[i], vehicleSize.trailersBounds[i], "TrailerPlacement");
                }
            }
            
            // Moving and parenting only at this point carries every tile, trigger and the area
            // along as one rigid group.
            placementMain.transform.position = this.transform.position;
            placementMain.transform.rotation = this.transform.rotation;
            placementMain.transform.parent = transform;

            //iterate through arrow to move it forward and back

            float startingPosX =  pointerArrow.transform.localPosition.x;
            float startingPosZ = pointerArrow.transform.localPosition.z;
            // The arrow starts behind its spot by 80% of the total half length, and MoveArrow
            // carries it forward by 80% of the full length: with half length 5 at z 0, it moves
            // from z -4 to z 4.
            Vector3 startingPos = new Vector3(startingPosX, 0, startingPosZ - vehicleSize.totalBounds.extents.z * 0.8f);
            MoveArrow(startingPos, vehicleSize.totalBounds.size.z);
        }

        /// <summary>
        /// Walks up the parents recursively and returns the closest ancestor, not the child itself,
        /// that has a LevelElement, or null once it passes the root.
        /// </summary>
        private Transform GetLevelElementRoot(Transform child)
        {
            if (child.parent == null)
            {
                return null;
            }

            LevelElement levelElement = child.parent.gameObject.GetComponent<LevelElement>();
            if(levelElement != null)
            {
                return child.parent;
            }

            return GetLevelElementRoot(child.parent);
        }

        /// <summary>
        /// The tag is set on the object carrying the collider. The center subtracts only the world
        /// position from world-space bounds, which matches local space here because the group still
        /// has no offset, rotation or scale when this is called.
        /// </summary>
        private void CreatePlacementTrigger(GameObject outlineObject, Bounds outlineBounds, string outlineTag)
        {
            BoxCollider placementBox = outlineObject.AddComponent<BoxCollider>();
            placementBox.isTrigger = true;
            placementBox.tag = outlineTag;
            placementBox.size = outlineBounds.size;
            placementBox.center = outlineBounds.center - outlineObject.transform.position;

        }

        //Places one outline tile, flat on its parent's plane.
        private void CreateOutlineTile(Vector3 position, float width, float length, Transform outlineParent, string name)
        {
            GameObject instance = Instantiate(outlineTile);
            instance.name = name;
            instance.transform.parent = outlineParent;
            Vector3 newScale = Vector3.one;
            // The prefab's x and z footprint is rescaled to width by length. Its measured bounds
            // size must be non-zero on both axes.
            Bounds currentBounds = Util.CalculateObjectBounds(instance);
            // The scale maps the prefab's measured footprint to the requested size: a 1 by 1
            // prefab asked for 3 by 0.5 gets scale (3, 1, 0.5), and the height keeps scale 1.
            newScale = new Vector3(width / currentBounds.size.x,
                1,
                length / currentBounds.size.z);
            instance.transform.position = position;
            instance.transform.localScale = newScale;

            // The height is cleared in local coordinates after the world position is set, which
            // also drops any y taken from a bounds center.
            Vector3 pos = instance.transform.localPosition;
            pos.y = 0;
            instance.transform.localPosition = pos;
        }
        //method to create position Arrow that playerm uses to place car
        private GameObject CreatePointer(Vector3 position, Transform outlineParent)
        {
            GameObject instance = Instantiate(pointer);
            instance.transform.parent = outlineParent;
            position.y = 0;
            instance.transform.position = position;
            return instance;
        }

        //creates a looping start-end animation for position arrow
        private void MoveArrow(Vector3 startingPos, float boxSize)
        {
            pointerArrow.transform.localPosition = startingPos;
            // iTween moves the arrow's local position to the end point over 2 seconds; loop type
            // loop jumps back to the start and repeats.
            Vector3 endingPos = new Vector3(startingPos.x, startingPos.y, startingPos.z + boxSize * 0.8f);

            iTween.MoveTo(
                pointerArrow,
                iTween.Hash("position", endingPos,
                "islocal", true,
                "time", 2f,
                "looptype", iTween.LoopType.loop));
        }

    }
}
