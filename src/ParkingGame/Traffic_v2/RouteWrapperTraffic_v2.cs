/*
 * Tracks a traffic car's progress along a route made of line groups, stepping point by point and
 * switching groups at crossroads. InitRoute sets the starting group and point. Each group keeps an
 * ObjectsOnGroup count, which moves with the car: down on the group it leaves, up on the group it
 * enters. GetNextCrossroadDirection stores nextCrossroadDirection, and GetNextPoint and
 * GetNextGroup read it when the car changes group, after which it is reset to -1. HasGreenLight
 * holds the car at stop signs and asks the current crossing whether it may enter.
 * SetTriggeredStartEvent subscribes to GroupTriggered, and OnDisableVehicle unsubscribes and
 * clears the car from its last crossing.
 */
using ParkingGame.Gameplay;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ParkingGame.Traffic_v2
{
	public class RouteWrapperTraffic_v2 : RouteWrapperBase
	{

		private TrafficRoute _startingTrafficRoute;
		private SpawnPoint _startingSpawnPoint;

        public TrafficLineGroup currentGroup;
		
		private int _currentPointID;


		public TrafficRoute StartingTrafficRoute { get { return _startingTrafficRoute; } set { _startingTrafficRoute = value; } }
		public SpawnPoint StartingSpawnPoint { get { return _startingSpawnPoint; } set { _startingSpawnPoint = value; } }


		public event Action<TrafficCarBehaviour, TrafficRoute, SpawnPoint> onPathEnd;

		public void InitRoute(SpawnPoint spawnPoint,TrafficRoute trafficRoute)
		{
			_startingTrafficRoute = trafficRoute;
			_startingSpawnPoint = spawnPoint;
			// The spawn point's PointId indexes the route's first group. No group is passed on, so
			// the overload looks the group up by the point's groupId.
			InitRoute(trafficRoute.groups[0].points[spawnPoint.PointId]);
		}
		
		public override void InitRoute(TrafficPointData pointData, TrafficLineGroup currentGroup = null)
		{
			_currentPointID = pointData.pointId;
			
			// Releases the previously held group before taking the new one, so re-initialising
			// does not count the car twice.
			if (this.currentGroup != null && this.currentGroup.ObjectsOnGroup > 0)
			{
				this.currentGroup.ObjectsOnGroup--;
			}
			
			if (currentGroup == null)
			{
				this.currentGroup = TrafficManager.Instance.trafficGroups[pointData.groupId];
			}
			else
			{
				this.currentGroup = currentGroup;
			}

			this.currentGroup.ObjectsOnGroup ++;
		    currentGroupObject = this.currentGroup.gameObject;
		}

		
		public override TrafficPointData GetCurrentPoint()
		{
			return currentGroup?.points[_currentPointID];
		}

		public override TrafficPointData GetNextPoint()
		{
			if (HasNextPoint())
			{
				_currentPointID++;
				    return currentGroup.points[_currentPointID];
			}
			else if (HasNextGroup())
			{
				// A next group exists but no direction has been chosen yet, so null is returned
				// and no state has changed.
				if (nextCrossroadDirection < 0)
				return null;
				
				var connection = currentGroup.NextGroups[nextCrossroadDirection];
				// The old group's position and crossing are captured before currentGroup is
				// replaced: the curve point is relative to the old group, and the crossing carries
				// over to the new point.
				Vector3 previousGroupPosition = currentGroup.transform.position;
				var crossingReference = currentGroup.crossing;
				currentGroup.ObjectsOnGroup = Mathf.Max(0, currentGroup.ObjectsOnGroup - 1);

				currentGroup = GetNextGroup();

				currentGroupObject = currentGroup.gameObject;

				currentGroup.ObjectsOnGroup ++;
				
				// Clearing the direction forces a fresh choice at the next crossroad.
				// currentGroupOnPath indexes the route's group list that HasNextGroup and
				// fixed-route direction lookup read.
				nextCrossroadDirection = -1;
				currentGroupOnPath++;
				_currentPointID = 0;
				// Re-arms the stop-sign check so each newly entered group can stop the car once.
				car.CheckForSign = true;
				
				TrafficPointData nextPoint = currentGroup.points[_currentPointID];
				nextPoint.newGroup = true;
				nextPoint.crossing = crossingReference;

				if (connection.transitionType == TransitionType.Line)
				{
					return nextPoint;
				}
				else
				{
					// For curved transitions a copy of the point is returned. Its control point is
					// the curve offset plus the old group position, e.g. offset (0,0,5) and group
					// at (10,0,0) give (10,0,5).
					TrafficPointData newPoint = new TrafficPointData(nextPoint.position, nextPoint.rotation, connection.curvePoint + previousGroupPosition);
					newPoint.cachedGlobalPosition = nextPoint.cachedGlobalPosition;
					newPoint.cachedGlobalRotation = nextPoint.cachedGlobalRotation;
					newPoint.pointId = nextPoint.pointId;
					newPoint.groupId = nextPoint.groupId;
					newPoint.transitionLength = connection.transitionLength;
					newPoint.newGroup = true;
					newPoint.crossing = crossingReference;
					return  newPoint;
				}
			}

			return null;
		}

		public TrafficLineGroup GetNextGroup()
		{
			if (currentGroup != null && nextCrossroadDirection != -1 && currentGroup.NextGroups.Count > nextCrossroadDirection)
				return currentGroup.NextGroups[nextCrossroadDirection].group;

			return null;
		}

		public TrafficLineGroup GetCurrentGroup()
		{
			return currentGroup;
		}
        
		public override List<GroupConnection> GetNextGroups()
		{
			return currentGroup?.NextGroups;
		}

		public override bool HasNextPoint()
		{
			// E.g. with 5 points, ID 3 has a next point (5 > 4) but ID 4 does not.
			return currentGroup != null && currentGroup.points.Count > _currentPointID + 1;
		}

		public override bool HasNextGroup()
		{
			if (_startingTrafficRoute == null)
			{
				Debug.LogError("WTF _startingTrafficRoute is null", this);
				return false;
			}

			// Inteligent routes continue whenever the group has any outgoing connection. Fixed
			// routes also need a further group in the route list that is not Disabled.
			return (_startingTrafficRoute.RouteType == RouteType.Inteligent ||
			        _startingTrafficRoute.groups.Count > (currentGroupOnPath + 1) && !_startingTrafficRoute.groups[currentGroupOnPath + 1].Disabled) && currentGroup != null && currentGroup.NextGroups.Count > 0;
		}

		public override bool HasGreenLight()
		{
			if (nextCrossroadDirection == -1)
			{
				car.GetCrossRoadDirection(GetNextGroups());
			}
	
			// At a stop-sign group, the first call records the sign and returns false. Later calls
			// keep returning false while SignTime is below 0.5.
			if (currentGroup.stopSign && car.CheckForSign)
            {
				    car.CheckForSign = false;
				    car.Sign = true;
				    car.SignTime = 0.0f;
                    return false;
            }
            else if(currentGroup.stopSign && car.Sign && car.SignTime < 0.5f)
            {
                    return false;
            }

			if (currentGroup != null && currentGroup.crossing == null)
			{
				return true;
			}

			// Moving to a different crossing removes the car from the one it left before the new
			// crossing is tracked.
			if (lastCrossing != null && lastCrossing != currentGroup.crossing)
			{
				lastCrossing.RemoveCarFromCrossRoad(car);
			}

			lastCrossing = currentGroup.crossing;


			return currentGroup.crossing.IsCrossroadFree(currentGroup, car);
		}

		public override int GetNextCrossroadDirection(List<GroupConnection> list)
		{
			if (_startingTrafficRoute.RouteType == RouteType.Inteligent)
			{
				// Picks the connection whose group holds the fewest cars, with a coin flip on
				// ties. E.g. counts [2,1,1] choose index 1, and index 2 replaces it half the time.
				// Counts above 10 are never chosen, so the previous direction stays if all exceed
				// it.
				int minimalValue = 10;
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i].group.ObjectsOnGroup < minimalValue || (list[i].group.ObjectsOnGroup == minimalValue && UnityEngine.Random.Range(0, 2)==0))
					{
						nextCrossroadDirection = i;
						minimalValue = list[i].group.ObjectsOnGroup;
					}
				}
			}
			else
			{
				for (int i = 0; i < list.Count; i++)
				{
					// Fixed routes take the connection that leads to the route's next listed
					// group. If none matches, the direction is left unchanged.
					if (list[i].group == _startingTrafficRoute.groups[currentGroupOnPath + 1])
					{
						nextCrossroadDirection = i;
						break;
					}
				}
			}

			return nextCrossroadDirection;
		}

		public void OnGroupTriggered(int id)
		{
			// Flags only cars whose starting route is the route at the triggered index.
			if (currentGroup != null && _startingTrafficRoute == TrafficManager.Instance.trafficRoute.routes[id])
			{
                car.Triggered = true;
            }
		}
		
		public override void NoticeRoadEnd()
		{
			if (onPathEnd != null)
			{
				onPathEnd(car, _startingTrafficRoute, _startingSpawnPoint);
			}
		}

		public override void OnDisableVehicle()
		{
			nextCrossroadDirection = -1;
			TrafficManager.Instance.GroupTriggered -= OnGroupTriggered;


			if (lastCrossing != null && car.OnCrossroad)
			{
				lastCrossing.RemoveCarFromCrossRoad(car);
			}

			if (lastCrossing != null && car.WaitingOnCrossroad)
			{
				lastCrossing.RemoveCarFromWaiting(car);
			}
		}

		public override void SetTriggeredStartEvent()
		{
			TrafficManager.Instance.GroupTriggered += OnGroupTriggered;

		}

		public override Direction GetCrossroadDirection(CrossroadSide nextSide)
		{
			// Sides are numbered modulo 4: the opposite side (+2) is straight, +1 is right, +3 is
			// left. E.g. incoming 0 with next side 1 gives Right. The same side falls through to
			// None.
			int side = (int) currentGroup.incomingSide;
			if ((side + 2) % 4 == (int) nextSide)
				return Direction.Straight;
			if ((side + 1) % 4 == (int) nextSide)
				return Direction.Right;
			if ((side + 3) % 4 == (int) nextSide)
				return Direction.Left;

			Debug.LogError("Undefined direction", this);
			return Direction.None;

		}
	}
}
