/*
 * Saves and restores a level's traffic route setup through the LevelElement parameter dictionary.
 * On save, the sibling TrafficRouteContainer's routes and disabled group GUIDs are written under
 * "route" and "disabled". On load they are read back, and the Disabled flag of every active
 * TrafficLineGroup in the scene is set from its GUID.
 */
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Levels;
using ParkingGame.Traffic_v2;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    [RequireComponent(typeof(TrafficRouteContainer))]
    public class TrafficRouteSerializer : LevelElement
    {
        private TrafficRouteContainer routeContainer;

        public TrafficRouteContainer RouteContainer
        {
            // Falls back to GetComponent each time the field is null; the result is not stored, so
            // only the setter fills the field.
            get { return routeContainer == null ? GetComponent<TrafficRouteContainer>() : routeContainer; }
            set { routeContainer = value; }
        }

        protected override void ElementParametersSaving()
        {
            if (RouteContainer != null)
            {
                // Checking for the key first keeps exactly one entry per key whether the level is
                // saved for the first time or again.
                if (!elementParameters.ContainsKey("route"))
                {
                    elementParameters.Add("route", RouteContainer.routes);
                }
                else
                {
                    elementParameters["route"] = RouteContainer.routes;
                }
                
                if (!elementParameters.ContainsKey("disabled"))
                {
                    elementParameters.Add("disabled", RouteContainer.disabledGroups);
                }
                else
                {
                    elementParameters["disabled"] = RouteContainer.disabledGroups;
                }
            }
        }

        protected override void ElementParametersLoaded()
        {
            if (RouteContainer == null)
                return;

            // A missing key leaves the container's current list unchanged. A stored value of
            // another type makes the explicit cast throw InvalidCastException.
            if (elementParameters.ContainsKey("route"))
            {
                RouteContainer.routes = (List<TrafficRoute>) elementParameters["route"];
            }
            
            if (elementParameters.ContainsKey("disabled"))
            {
                RouteContainer.disabledGroups = (List<string>) elementParameters["disabled"];
            }

            // With a null list no group is touched. Otherwise each group found is updated both
            // ways: those listed become disabled and all others are enabled again.
            if (RouteContainer.disabledGroups != null)
            {
                var groups = FindObjectsOfType<TrafficLineGroup>();
                foreach (var group in groups)
                {
                    group.Disabled = RouteContainer.disabledGroups.Contains(group.GUID);
                }
            }
        }
    }
}
