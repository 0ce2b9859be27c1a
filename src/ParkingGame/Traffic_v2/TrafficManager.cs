/*
 * Runs a pooled traffic system for a level. When the enable flag is set, Awake hooks
 * initialization and level-load events. The first vehicle load collects spawn points from the
 * scene's route container, builds the pool from remote or local per-device settings, and spawns
 * cars; later loads only respawn. Idle cars sit in a dictionary keyed by vehicle type as int and
 * live cars in a list: SpawnVehicle moves a car from pool to active, and DisableVehicle moves it
 * back. Two endless coroutines spawn cars on optional points inside a distance ring around the
 * player and despawn far, unseen optional cars. Restart, finish and level-data reload stop both
 * coroutines and return every active car to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameStateRecording;
using ParkingGame;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.Traffic_v2.Pool;
using ParkingGame.TrafficCommon;
using Performance;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// Reached through the lazily resolved Instance property; each car's route wrapper reports path
    /// ends back here through HandlePathFinished.
    /// </summary>
    public class TrafficManager : MonoBehaviour
    {
        /// <summary>
        /// Per-type pool configuration: InitParams turns its per-class sizes into local settings,
        /// GetParameters falls back to its defaultVehiclePool, and CreateVehiclesPool instantiates
        /// its prefab.
        /// </summary>
        [HideInInspector]
        public List<TrafficVehiclePoolData> vehicleData = new List<TrafficVehiclePoolData>();

        /// <summary>
        /// Inner radius of the optional spawn ring; the coroutine accepts points whose squared
        /// distance lies between this squared and (this + range) squared, so 100 and 50 give a ring
        /// from 100 to 150 units around the player.
        /// </summary>
        public float spawnOptionalCarsFromDinstance = 100;
        public float spawnOptionalCarsRange = 50;
        /// <summary>
        /// Compared squared against every active car's position, so 15 rejects any point closer
        /// than 15 units (225 squared) to an existing car.
        /// </summary>
        public float spawnDistanceToOtherCars = 15;
        /// <summary>
        /// Optional-spawned cars at or beyond this distance (compared squared) become despawn
        /// candidates.
        /// </summary>
        public float despawnDistance = 200;
        public bool allowsGoRightOnRed = true;
        /// <summary>
        /// Used with minZSpawnDistance by the immediate range spawn: a point in the player's local
        /// space must be more than 5 units to the side or more than 10 units ahead or behind to
        /// qualify.
        /// </summary>
        public float minXSpawnDistance = 5;
        public float minZSpawnDistance = 10;
        /// <summary>
        /// Both coroutines yield a frame whenever their index is a multiple of this, so with 5
        /// about five points or cars are checked per frame; it is used as a modulus divisor and
        /// must not be zero.
        /// </summary>
        public int checkPointsPerFrame = 5;
        /// <summary>
        /// Limit on the summed ObjectsOnGroup of a route's first group plus all of that group's
        /// next groups; a point is skipped when the sum reaches this.
        /// </summary>
        public int maxCarsPerGroup = 3;
        /// <summary>
        /// SpawnVehicle refuses any spawn once the active list holds this many cars.
        /// </summary>
        public int maxActiveCars = 20;

        [Space]
        public float greenLightTime = 10;
        public float yellowLightTime = 4;
        public float allRedLightTime = 2;

        /// <summary>
        /// Filled through trafficRoute.CacheRoutes; the optional-route builder and
        /// LevelDataReloaded both walk it.
        /// </summary>
        [NonSerialized]
        public List<TrafficLineGroup> trafficGroups = new List<TrafficLineGroup>();

        public System.Action<int> GroupTriggered;

        /// <summary>
        /// Replaced by CollectSpawnPoints on each level load; SpawnOnPoints removes the certain
        /// points from this same list before the coroutines read it.
        /// </summary>
        public List<SpawnPoint> spawnPoints;

        /// <summary>
        /// Idle pooled vehicles by type
        /// </summary>
        private Dictionary<int, List<TrafficCarBehaviour>> _pooledVehicles = new Dictionary<int, List<TrafficCarBehaviour>>();

        /// <summary>
        /// Active cars - vehicles currently on the scene
        /// </summary>
        [HideInInspector]
        public List<TrafficCarBehaviour> activeTrafficCars = new List<TrafficCarBehaviour>();

        /// <summary>
        /// Cached after the first successful lookup; Instance returns null when no manager exists
        /// in the scene.
        /// </summary>
        private static TrafficManager _instance;
        
        public static TrafficManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<TrafficManager>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Set only in Awake and only when enabledNewTraffic is true; otherwise it stays 0.
        /// </summary>
        public float TotalLightsTimeCycle { get; private set; }

        /// <summary>
        /// Gates all setup: when false, Awake subscribes to nothing and no pool or cars are ever
        /// created.
        /// </summary>
        public bool enabledNewTraffic;

        /// <summary>
        /// When false, the spawn coroutine skips points that project inside the active camera's
        /// viewport.
        /// </summary>
        public bool spawnCarsInView;

        /// <summary>
        /// When true, CollectSpawnPoints builds an extra route with optional spawn points for every
        /// Traffic group.
        /// </summary>
        public bool makeAllPointsOptional;

        public AudioClip[] carHorn;

        /// <summary>
        /// Set by CollectSpawnPoints; spawn points store an index into its routes list as RouteId.
        /// </summary>
        [HideInInspector]
        public TrafficRouteContainer trafficRoute;

        /// <summary>
        /// Subscribes first and then calls Initialize directly if initialization has already
        /// happened, so InitParams runs in both orders. GameManager.Instance must exist at this
        /// point.
        /// </summary>
        private void Awake()
        {
            if (enabledNewTraffic)
            {
                ApplicationInitialization.InitializedEvent += Initialize;
                
                if (ApplicationInitialization.IsInitialized)
                {
                    Initialize();
                }

                GameManager.Instance.VehicleLoaded += HandleLevelLoaded;
                TotalLightsTimeCycle = greenLightTime + yellowLightTime + allRedLightTime;
            }
        }

        /// <summary>
        /// Only builds the local pool parameters; pool creation waits for the first vehicle load.
        /// </summary>
        private void Initialize()
        {
            InitParams();
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself and subscribes RespawnOnLevelLoaded, so the
        /// pool is built once and later loads reuse it.
        /// </summary>
        private void HandleLevelLoaded()
        {
            GameManager.Instance.VehicleLoaded -= HandleLevelLoaded;

            spawnPoints = CollectSpawnPoints();

            // The pool must exist before SpawnVehicles, because SpawnVehicle draws idle cars from
            // _pooledVehicles and refuses unknown types.
            CreateVehiclesPool();

            if (spawnPoints.Count > 0)
            {
                SpawnVehicles(spawnPoints);
            }

            GameManager.Instance.VehicleLoaded += RespawnOnLevelLoaded;

            // Restart, data reload and finish all return cars to the pool; a data reload also
            // clears the optional-route flags, so the next collection rebuilds those routes.
            GameManager.Instance.GameRestart += HandleGameRestart;
            GameManager.Instance.LevelDataReloaded += HandleGameRestart;
            GameManager.Instance.LevelDataReloaded += LevelDataReloaded;
            GameManager.Instance.GameFinished += HandleGameRestart;
        }

        /// <summary>
        /// Coroutines are stopped first so neither spawns nor despawns while the active list is
        /// being emptied.
        /// </summary>
        private void HandleGameRestart()
        {
            StopAllCoroutines();

            if (activeTrafficCars.Count > 0)
            {
                DisableAllVehicles();
            }
        }

        /// <summary>
        /// Clearing the flag lets the next CollectSpawnPoints add optional routes for these groups
        /// again.
        /// </summary>
        private void LevelDataReloaded()
        {
            for (int i = 0; i < trafficGroups.Count; i++)
            {
                trafficGroups[i].CachedForOptional = false;
            }
        }

        /// <summary>
        /// The null check covers teardown where the game manager is already gone; both handlers are
        /// removed from VehicleLoaded because either one may be subscribed.
        /// </summary>
        private void OnDestroy()
        {
            ApplicationInitialization.InitializedEvent -= Initialize;
            if (GameManager.Instance != null)
            {
                GameManager.Instance.VehicleLoaded -= HandleLevelLoaded;
                GameManager.Instance.VehicleLoaded -= RespawnOnLevelLoaded;
                GameManager.Instance.GameRestart -= HandleGameRestart;
                GameManager.Instance.GameFinished -= HandleGameRestart;
                GameManager.Instance.LevelDataReloaded -= HandleGameRestart;
                GameManager.Instance.LevelDataReloaded -= LevelDataReloaded;
            }
            StopAllCoroutines();
        }

        /// <summary>
        /// Reuses the pool built on the first load and only gathers points and spawns again.
        /// </summary>
        private void RespawnOnLevelLoaded()
        {
            spawnPoints = CollectSpawnPoints();

            if (spawnPoints.Count > 0)
            {
                SpawnVehicles(spawnPoints);
            }
        }

        /// <summary>
        /// Returns a fresh list with every route's spawn points, plus generated optional points
        /// when makeAllPointsOptional is set; returns an empty list when the scene has no route
        /// container.
        /// </summary>
        private List<SpawnPoint> CollectSpawnPoints()
        {
            List<SpawnPoint> spawnPoints = new List<SpawnPoint>();

            trafficRoute = FindObjectOfType<TrafficRouteContainer>();

            if (trafficRoute != null)
            {
                // Passing trafficGroups here is what makes the group list available to the
                // optional-route loop below.
                trafficRoute.CacheRoutes(trafficGroups);

                for (int i = 0; i < trafficRoute.routes.Count; i++)
                {
                    spawnPoints.AddRange(trafficRoute.routes[i].SpawnPoints);
                }

                if (makeAllPointsOptional)
                {
                    for (int i = 0; i < trafficGroups.Count; i++)
                    {
                        // The CachedForOptional flag stops a group from getting a second generated
                        // route on later level loads, since new routes are appended to the
                        // container's routes list.
                        if (trafficGroups[i].pointType == PointType.Traffic && !trafficGroups[i].CachedForOptional)
                        {
                            var newRoute = new TrafficRoute();
                            newRoute.RouteType = RouteType.Inteligent;
                            newRoute.RoadEndAction = RoadEndAction.Despawn;
                            newRoute.Triggered = false;
                            newRoute.groups.Add(trafficGroups[i]);
                            newRoute.GroupsGUIDS.Add(trafficGroups[i].GUID);
                            trafficRoute.routes.Add(newRoute);

                            // Skips the first and last point of the group: a group with 5 points
                            // yields spawn points at indexes 1, 2 and 3, and a group with fewer
                            // than 3 points gets a route with no spawn points.
                            for (int j = 1; j < trafficGroups[i].points.Count - 1; j++)
                            {
                                var newSpawnPoint = new SpawnPoint();
                                newSpawnPoint.data = trafficGroups[i].points[j];
                                newSpawnPoint.PointId = j;
                                newSpawnPoint.SpawnType = SpawnType.Optional;
                                newSpawnPoint.PreferedVehicle = PreferedVehicle.Random;
                                // Count - 1 is the index of the route just appended, matching how
                                // SpawnVehicle looks up routes by RouteId.
                                newSpawnPoint.RouteId = trafficRoute.routes.Count - 1;
                                newRoute.SpawnPoints.Add(newSpawnPoint);
                            }

                            spawnPoints.AddRange(newRoute.SpawnPoints);
                            trafficGroups[i].CachedForOptional = true;
                        }
                    }
                }
            }

            return spawnPoints;
        }

        /// <summary>
        /// Local fallback settings, shaped like remote performance settings so both go through the
        /// same lookup.
        /// </summary>
        private DisabledFunctionalityParams _localTrafficParams;

        /// <summary>
        /// Builds one dictionary per device performance class that maps a vehicle type name to its
        /// pool size as a string. If two entries share both type and class, the later one
        /// overwrites the earlier. Each distinct class becomes one DisabledClassParam.
        /// </summary>
        private void InitParams()
        {
            _localTrafficParams = new DisabledFunctionalityParams();
            Dictionary<DevicePerformanceClass, Dictionary<string, string>> parametersPerClass = new Dictionary<DevicePerformanceClass, Dictionary<string, string>>();

            for (int i = 0; i < vehicleData.Count; i++)
            {
                for (int j = 0; j < vehicleData[i].vehiclePool.Count; j++)
                {
                    Dictionary<string, string> paramForClass;
                    if (!parametersPerClass.TryGetValue(vehicleData[i].vehiclePool[j].devicePerformance, out paramForClass))
                    {
                        paramForClass = new Dictionary<string, string>();
                        parametersPerClass[vehicleData[i].vehiclePool[j].devicePerformance] = paramForClass;
                    }
                    paramForClass[vehicleData[i].vehicleType.ToString()] = vehicleData[i].vehiclePool[j].vehiclePoolSize.ToString();
                }
            }

            // The array holds one entry per distinct performance class collected above.
            _localTrafficParams.classParams = new DisabledClassParam[parametersPerClass.Count];
            int classIndex = 0;
            foreach (KeyValuePair<DevicePerformanceClass, Dictionary<string, string>> kvp in parametersPerClass)
            {
                _localTrafficParams.classParams[classIndex] = new DisabledClassParam(kvp.Key, kvp.Value);
                classIndex++;
            }
        }

        /// <summary>
        /// Rebuilds the local params and prefers the remote TRAFFIC settings when they exist and
        /// define classes. When no class parameters result, GetParameters gets null and every
        /// configured type falls back to its default pool size.
        /// </summary>
        private Dictionary<TrafficVehicleType, int> GetVehiclePoolSizes()
        {
            InitParams();

            // get remote settings
            DisabledFunctionalityParams remoteConfig = DevicePerformance.Instance.GetRemoteSettings(PerformanceFunctionality.TRAFFIC);

            DisabledClassParam paramsForClass = remoteConfig != null && remoteConfig.ClassDefined ?
                DevicePerformance.Instance.GetValueForCurrentClass(remoteConfig)
                : DevicePerformance.Instance.GetValueForCurrentClass(_localTrafficParams);

            return GetParameters(paramsForClass?.parameters);
        }

        /// <summary>
        /// Matches parameter keys to vehicle type enum names ignoring case. For example, a key
        /// "car0" with value "4" gives Car0 a size of 4, while "CAR0" with value "abc" gives Car0
        /// its defaultVehiclePool. Any type listed in vehicleData but missing from the keys also
        /// gets its default, and enum types absent from both stay out of the result.
        /// </summary>
        private Dictionary<TrafficVehicleType, int> GetParameters(Dictionary<string, string> parameters)
        {
            Dictionary<TrafficVehicleType, int> result = new Dictionary<TrafficVehicleType, int>();

            if (parameters != null && parameters.Count > 0)
            {
                foreach (TrafficVehicleType enumVehicleType in Enum.GetValues(typeof(TrafficVehicleType)))
                {
                    foreach (KeyValuePair<string, string> kvp in parameters)
                    {
                        if (String.Equals(kvp.Key, enumVehicleType.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            int poolSize;
                            if (int.TryParse(kvp.Value, out poolSize))
                            {
                                result[enumVehicleType] = poolSize;
                            }
                            else
                            {
                                // The fallback uses only the first vehicleData entry of this type;
                                // a type not listed there stays out of the result.
                                for (int i = 0; i < vehicleData.Count; i++)
                                {
                                    if (vehicleData[i].vehicleType == enumVehicleType)
                                    {
                                        result[enumVehicleType] = vehicleData[i].defaultVehiclePool;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < vehicleData.Count; i++)
            {
                if (!result.ContainsKey(vehicleData[i].vehicleType))
                {
                    result.Add(vehicleData[i].vehicleType, vehicleData[i].defaultVehiclePool);
                }
            }

            return result;
        }

        /// <summary>
        /// Among pool entries whose class passes ClassSlowerEqual for the current device, picks the
        /// one with the smallest devicePerformance value and returns its size. Returns 0 when there
        /// are no entries or none qualify.
        /// </summary>
        private int GetPoolSizeForPerformance(TrafficVehiclePoolData vehicleData)
        {
            if (vehicleData.vehiclePool.Count > 0)
            {
                int chosenPoolIndex = -1;
                for (int i = 0; i < vehicleData.vehiclePool.Count; i++)
                {
                    if (DevicePerformance.Instance.ClassSlowerEqual(vehicleData.vehiclePool[i].devicePerformance))
                    {
                        if (chosenPoolIndex == -1)
                        {
                            chosenPoolIndex = i;
                        }
                        else
                        {
                            if (vehicleData.vehiclePool[chosenPoolIndex].devicePerformance > vehicleData.vehiclePool[i].devicePerformance)
                            {
                                chosenPoolIndex = i;
                            }
                        }
                    }
                }

                if (chosenPoolIndex != -1)
                {
                    return vehicleData.vehiclePool[chosenPoolIndex].vehiclePoolSize;
                }
            }

            return 0;
        }

        /// <summary>
        /// Instantiates poolSize cars for every vehicleData entry. The name suffix joins the entry
        /// and instance indexes, so entry 1, instance 3 gets " 13".
        /// </summary>
        private void CreateVehiclesPool()
        {
            Dictionary<TrafficVehicleType, int> poolSizes = GetVehiclePoolSizes();

            if (poolSizes == null) return;

            for (int i = 0; i < vehicleData.Count; i++)
            {
                int poolSize = 0;
                if (poolSizes.TryGetValue(vehicleData[i].vehicleType, out poolSize))
                {
                    for (int j = 0; j < poolSize; j++)
                    {
                        CreateVehicleInstnace(vehicleData[i], " " + i + j);
                    }
                }
            }
        }

        /// <summary>
        /// Creates new instance of vehicle
        /// </summary>
        private void CreateVehicleInstnace(TrafficVehiclePoolData trafficVehicleData, string nameSuffix)
        {
            // Parenting under the manager lets GetComponentsInChildren find the cars' state
            // recorders later.
            GameObject vehicle = Instantiate(trafficVehicleData.vehiclePrefab);
            vehicle.transform.parent = transform;

            // if dictionary does not contain reference to vehicle type, new is created
            List<TrafficCarBehaviour> instances;
            if (!_pooledVehicles.TryGetValue((int)trafficVehicleData.vehicleType, out instances))
            {
                instances = new List<TrafficCarBehaviour>();
                _pooledVehicles[(int)trafficVehicleData.vehicleType] = instances;
            }

            // setup components, hide object
            var trafficCarBehaviour = vehicle.GetComponentInChildren<TrafficCarBehaviour>();
            instances.Add(trafficCarBehaviour);
            trafficCarBehaviour.gameObject.SetActive(false);
            trafficCarBehaviour.gameObject.name += nameSuffix;

            RouteWrapperTraffic_v2 routeWrapperTraffic = trafficCarBehaviour.GetComponent<RouteWrapperTraffic_v2>();
            // Subscribed once for the life of the instance, so every path end of this car reaches
            // HandlePathFinished.
            routeWrapperTraffic.onPathEnd += HandlePathFinished;
        }

        /// <summary>
        /// Spawns new vehicle from available pool
        /// </summary>
        private TrafficCarBehaviour SpawnVehicle(
            TrafficVehicleType type, 
            SpawnPoint point,
            TrafficCarBehaviour vehicle = null)
        {
            // Refuses when the active cap is reached, the type has no pool list, no car is given
            // and the pool is empty, the point is null, or the point's route has no usable first
            // group.
            if (activeTrafficCars.Count >= maxActiveCars || 
                !_pooledVehicles.ContainsKey((int)type) ||
                (vehicle == null && _pooledVehicles[(int)type].Count == 0) ||
                point == null ||
				trafficRoute.routes[point.RouteId] == null ||
                trafficRoute.routes[point.RouteId].groups.Count == 0 ||
                trafficRoute.routes[point.RouteId].groups[0].points.Count < point.PointId)
            {
                return null;
            }
                
            // Routes whose first group is disabled never receive cars.
            if (trafficRoute.routes[point.RouteId].groups[0].Disabled)
            {
                return null;
            }

            var pointData = trafficRoute.routes[point.RouteId].groups[0].points[point.PointId];

            TrafficCarBehaviour trafficVehicle = vehicle;

            if (trafficVehicle == null)
            {
                trafficVehicle = _pooledVehicles[(int)type][0];
            }
            
            // When a looping car is passed in it is not in the pool, so this removal does nothing.
            _pooledVehicles[(int)type].Remove(trafficVehicle);

            // The check prevents a duplicate entry when a looping car that is already active is
            // respawned.
            if (!activeTrafficCars.Contains(trafficVehicle))
            {
                activeTrafficCars.Add(trafficVehicle);
            }

            RouteWrapperTraffic_v2 routeWrapperTraffic = trafficVehicle.GetComponent<RouteWrapperTraffic_v2>();
            
            // The route is assigned before Init and activation, and Init receives the route's
            // Triggered flag.
            routeWrapperTraffic.InitRoute(point, trafficRoute.routes[point.RouteId]);

            trafficVehicle.Init(trafficRoute.routes[point.RouteId].Triggered);

            trafficVehicle.gameObject.SetActive(true);

            return trafficVehicle;
        }

        /// <summary>
        /// Hide instance of vehicle, assign back to pool
        /// </summary>
        public void DisableVehicle(TrafficCarBehaviour car, bool withRemoveFromActive)
        {
            List<TrafficCarBehaviour> instances;
            if (!_pooledVehicles.TryGetValue((int)car.vehicleType, out instances))
            {
                instances = new List<TrafficCarBehaviour>();
                _pooledVehicles[(int)car.vehicleType] = instances;
            }

            car.DisableCar();

            // An exact type check, so only this route wrapper class lowers its group's car count;
            // the count never drops below 0.
            if (car.RouteWrapper.GetType() == typeof(RouteWrapperTraffic_v2))
            {
                var group = ((RouteWrapperTraffic_v2) car.RouteWrapper).GetCurrentGroup();
                group.ObjectsOnGroup = Mathf.Max(0, group.ObjectsOnGroup - 1);
            }

            instances.Add(car);

            if (withRemoveFromActive)
            {
                activeTrafficCars.Remove(car);
            }

            car.gameObject.SetActive(false);
        }

        /// <summary>
        /// Passes false so the list is not changed during the forward loop, then clears it in one
        /// step and resets every recorder under the manager.
        /// </summary>
        private void DisableAllVehicles()
        {
            for (int i = 0; i < activeTrafficCars.Count; i++)
            {
                DisableVehicle(activeTrafficCars[i], false);
            }

            activeTrafficCars.Clear();

            var recorders = GetComponentsInChildren<NewTrafficCarStateRecorder>();

            for (int i = 0; i < recorders.Length; i++)
            {
                recorders[i].RestartClear();
            }
        }

        /// <summary>
        /// Certain points spawn first and are removed from the list. Optional points near the
        /// player are filled at once, recorders are reset and initialized, and then the two
        /// coroutines take over the remaining points.
        /// </summary>
        public void SpawnVehicles(List<SpawnPoint> points)
        {
            SpawnOnPoints(points, SpawnType.Certain);

            SpawnOptionalCarsInRange(points);

            var recorders = GetComponentsInChildren<NewTrafficCarStateRecorder>();
            for (int i = 0; i < recorders.Length; i++)
            {
                recorders[i].RestartClear();
                recorders[i].InitVariables();
            }

            StartCoroutine(SpawnOnOptionalPoints(points));
            StartCoroutine(HandleDespawnOnOptionalPoints());
        }

        /// <summary>
        /// Points with a defined vehicle type go first, then random ones. Each processed point is
        /// removed from the caller's list whether or not its car spawned.
        /// </summary>
        private void SpawnOnPoints(List<SpawnPoint> points, SpawnType spawnType)
        {
            var pointsListWithSpecifiedCars = points.Where(x => x.SpawnType == spawnType
                && x.PreferedVehicle == PreferedVehicle.Defined
                && x.data != null).ToList();

            for (int i = 0; i < pointsListWithSpecifiedCars.Count; i++)
            {
                SpawnVehicle(pointsListWithSpecifiedCars[i].VehicleType, pointsListWithSpecifiedCars[i], null);
                points.Remove(pointsListWithSpecifiedCars[i]);
            }

            var pointsListWithoutSpecifiedCars = points.Where(x => x.SpawnType == spawnType
                && x.PreferedVehicle == PreferedVehicle.Random
                && x.data != null).ToList();

            for (int i = 0; i < pointsListWithoutSpecifiedCars.Count; i++)
            {
                SpawnVehicle(GetRandomAvailableVehicleType(), pointsListWithoutSpecifiedCars[i]);
                points.Remove(pointsListWithoutSpecifiedCars[i]);
            }
        }

        /// <summary>
        /// An immediate fill around the player. It keeps optional points within the outer ring
        /// radius whose local offset from the player exceeds the minimum X or Z distance, shuffles
        /// them, applies the group cap, trailer and car-distance checks, and stops at the first
        /// refused spawn.
        /// </summary>
        private void SpawnOptionalCarsInRange(List<SpawnPoint> points)
        {
            List<SpawnPoint> pointsFilter = points.Where(x => x.SpawnType == SpawnType.Optional && x.data != null 
                && (x.data.cachedGlobalPosition - GameManager.Instance.Vehicle.transform.position).sqrMagnitude 
                    < Mathf.Pow(spawnOptionalCarsFromDinstance + spawnOptionalCarsRange, 2) && 
                    (Mathf.Abs(GameManager.Instance.Vehicle.transform.InverseTransformPoint(x.data.cachedGlobalPosition).x) > minXSpawnDistance || 
                        Mathf.Abs(GameManager.Instance.Vehicle.transform.InverseTransformPoint(x.data.cachedGlobalPosition).z) > minZSpawnDistance)
                   ).ToList();

            pointsFilter = TrafficUtils.ShuffleList(pointsFilter);
            TrafficCarBehaviour car = null;

            for (int i = 0; i < pointsFilter.Count; i++)
            {
                // The car count covers the route's first group plus all of its next groups.
                int carsPerLine = trafficRoute.routes[pointsFilter[i].RouteId].groups[0].ObjectsOnGroup;

                for (int x = 0; x < trafficRoute.routes[pointsFilter[i].RouteId].groups[0].NextGroups.Count; x++)
                {
                    carsPerLine += trafficRoute.routes[pointsFilter[i].RouteId].groups[0].NextGroups[x].group.ObjectsOnGroup;
                }

                bool spawn = carsPerLine < maxCarsPerGroup;

                // A trailer whose own radius and local offset test accepts this point blocks the
                // spawn here.
                for (int x = 0; GameManager.Instance.Trailers != null && x < GameManager.Instance.Trailers.Length && spawn; x++)
                {
                    if ((pointsFilter[i].data.cachedGlobalPosition - GameManager.Instance.Trailers[x].transform.position).sqrMagnitude
                        < Mathf.Pow(spawnOptionalCarsFromDinstance + spawnOptionalCarsRange, 2) &&
                        (Mathf.Abs(GameManager.Instance.Trailers[x].transform.InverseTransformPoint(pointsFilter[i].data.cachedGlobalPosition).x) > minXSpawnDistance ||
                        Mathf.Abs(GameManager.Instance.Trailers[x].transform.InverseTransformPoint(pointsFilter[i].data.cachedGlobalPosition).z) > minZSpawnDistance))
                    {
                        spawn = false;
                        break;
                    }
                }

                for (int x = 0; x < activeTrafficCars.Count; x++)
                {
                    if (!spawn)
                        break;

                    if ((pointsFilter[i].data.cachedGlobalPosition - activeTrafficCars[x].CarPosition)
                            .sqrMagnitude < (spawnDistanceToOtherCars * spawnDistanceToOtherCars))
                    {
                        spawn = false;
                        break;
                    }
                }

                if (spawn)
                {
                    if (pointsFilter[i].PreferedVehicle != PreferedVehicle.Defined)
                    {
                        car = SpawnVehicle(GetRandomAvailableVehicleType(), pointsFilter[i]);
                    }
                    else
                    {
                        car = SpawnVehicle(pointsFilter[i].VehicleType, pointsFilter[i]);
                    }

                    // A refusal usually means the cap is reached or the chosen pool is empty, so
                    // the whole pass ends instead of trying further points.
                    if (car == null)
                        return;
                }
            }
        }

        /// <summary>
        /// Returns the type with the most idle cars; on a tie each later type replaces the current
        /// pick on a coin flip. If every pool is empty a type may still be chosen, which
        /// SpawnVehicle then refuses, and an empty dictionary yields Car0.
        /// </summary>
        private TrafficVehicleType GetRandomAvailableVehicleType()
        {
            TrafficVehicleType maxCarType = TrafficVehicleType.Car0;
            int maxCars = 0;

            foreach (var carList in _pooledVehicles)
            {
                if (carList.Value.Count > maxCars || 
                    (carList.Value.Count == maxCars && UnityEngine.Random.Range(0, 2) == 0)
                    )
                {
                    maxCars = carList.Value.Count;
                    maxCarType = (TrafficVehicleType)carList.Key;
                }
            }
            return maxCarType;
        }

        /// <summary>
        /// Predefined routes follow their end action: Despawn returns the car to the pool and Loop
        /// restarts the same car at its spawn point. Any other route type, including the generated
        /// optional routes, is always despawned.
        /// </summary>
        private void HandlePathFinished(TrafficCarBehaviour vehicle, TrafficRoute trafficRoute, SpawnPoint spawnPoint)
        {
            if (trafficRoute != null && trafficRoute.RouteType == RouteType.Predefined)
            {

                switch (trafficRoute.RoadEndAction)
                {
                    case RoadEndAction.Despawn:
                        {
                            DisableVehicle(vehicle, true);
                            break;
                        }
                    case RoadEndAction.Loop:
                        {
                            SpawnVehicle(vehicle.vehicleType, spawnPoint, vehicle);
                            break;
                        }
                }
            }
            else
            {
                DisableVehicle(vehicle, true);
            }

        }

        /// <summary>
        /// Checks optional points in turn and spawns cars on those within range of the player vehicle
        /// </summary>
        private IEnumerator SpawnOnOptionalPoints(List<SpawnPoint> points)
        {
            yield return null;

            var spawns = points.Where(x => x.SpawnType == SpawnType.Optional && x.data != null).ToList();

            if (spawns.Count == 0)
                yield break;

            spawns = TrafficUtils.ShuffleList(spawns);

            yield return null;

            int i = 0;

            while (true)
            {
                if (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding || GameManager.Instance.Vehicle == null)
                {
                    yield return null;
                    continue;
                }

                float sqrDistance = (spawns[i].data.cachedGlobalPosition - GameManager.Instance.Vehicle.transform.position).sqrMagnitude;
                
                if (sqrDistance >= spawnOptionalCarsFromDinstance * spawnOptionalCarsFromDinstance &&
                    sqrDistance <= Mathf.Pow(spawnOptionalCarsFromDinstance + spawnOptionalCarsRange, 2))
                {
                    // When the point's route index is out of range, the point is retried next
                    // frame, because continue skips the index increment.
                    if (!(trafficRoute.routes.Count > spawns[i].RouteId))
                    {
                        yield return null;
                        continue;
                    }

                    int cars = trafficRoute.routes[spawns[i].RouteId].groups[0].ObjectsOnGroup;

                    for (int x = 0; x < trafficRoute.routes[spawns[i].RouteId].groups[0].NextGroups.Count; x++)
                    {
                        cars += trafficRoute.routes[spawns[i].RouteId].groups[0].NextGroups[x].group.ObjectsOnGroup;
                    }

                    // Points seen by the current camera are skipped unless spawnCarsInView is set.
                    bool spawn = cars < maxCarsPerGroup && (spawnCarsInView || !CheckIfCarIsInCamera(spawns[i].data.cachedGlobalPosition));

                    // check distance to trailers also
                    for (int x = 0; GameManager.Instance.Trailers != null && x < GameManager.Instance.Trailers.Length && spawn; x++)
                    {
                        sqrDistance = (spawns[i].data.cachedGlobalPosition - GameManager.Instance.Trailers[x].transform.position).sqrMagnitude;
                        if (sqrDistance >= spawnOptionalCarsFromDinstance * spawnOptionalCarsFromDinstance && sqrDistance <=
                            Mathf.Pow(spawnOptionalCarsFromDinstance + spawnOptionalCarsRange, 2))
                        {
                            spawn = false;
                            break;
                        }
                    }

                    for (int j = 0; j < activeTrafficCars.Count; j++)
                    {
                        if (!spawn)
                            break;

                        if ((spawns[i].data.cachedGlobalPosition - activeTrafficCars[j].CarPosition)
                            .sqrMagnitude < (spawnDistanceToOtherCars * spawnDistanceToOtherCars))
                        {
                            spawn = false;
                            break;
                        }
                    }

                    if (spawn)
                    {
                        yield return null;

                        TrafficCarBehaviour car = null;

                        if (spawns[i].PreferedVehicle != PreferedVehicle.Defined)
                        {
                            car = SpawnVehicle(GetRandomAvailableVehicleType(), spawns[i]);
                        }
                        else
                        {
                            car = SpawnVehicle(spawns[i].VehicleType, spawns[i]);
                        }

                        // A refused spawn waits half a second before the next point is checked.
                        if (car == null)
                            yield return new WaitForSeconds(0.5f);
                        else
                            yield return null;

                    }
                }

                i++;

                // When the index reaches Count - 1 it resets and the list is reshuffled, with a
                // frame yielded on each side of the reshuffle.
                if (i >= spawns.Count - 1)
                {
                    i = 0;

                    yield return null;

                    spawns = TrafficUtils.ShuffleList(spawns);

                    yield return null;
                }
                else if (i % checkPointsPerFrame == 0)
                {
                    yield return null;
                }
            }
        }
        
        /// <summary>
        /// Walks active cars from the end. It returns to the pool at most one car per pass: one
        /// that started on an optional point, is at or past despawnDistance from the player, and
        /// whose body is missing or not visible. It then yields and starts a new pass.
        /// </summary>
        private IEnumerator HandleDespawnOnOptionalPoints()
        {
            yield return null;

            while (true)
            {
                if (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding || GameManager.Instance.Vehicle == null)
                {
                    yield return null;
                    continue;
                }

                // Walking backwards keeps removals from shifting cars not yet visited. The bound
                // and rewinding checks are re-evaluated after each yield, and the pass ends early
                // at any car without a route wrapper or starting spawn point.
                for (int i = activeTrafficCars.Count - 1; i >= 0 && i < activeTrafficCars.Count &&
                                                          GameStateRecorder.Instance.State != GameStateRecorder.RecorderState.Rewinding &&
                                                          activeTrafficCars[i] != null && activeTrafficCars[i].RouteWrapper != null &&
                                                          ((RouteWrapperTraffic_v2)activeTrafficCars[i].RouteWrapper).StartingSpawnPoint != null; i--)
                {
                    if (GameManager.Instance.Vehicle != null &&
                        ((RouteWrapperTraffic_v2)activeTrafficCars[i].RouteWrapper).StartingSpawnPoint.SpawnType == SpawnType.Optional &&
                        (activeTrafficCars[i].CarPosition - GameManager.Instance.Vehicle.transform.position).sqrMagnitude >= despawnDistance * despawnDistance &&
                        (activeTrafficCars[i].CarBody == null || !activeTrafficCars[i].CarBody.visible) )
                    {
                        DisableVehicle(activeTrafficCars[i], true);

                        yield return null;
                        break;
                    }
                    else if (i % checkPointsPerFrame == 0)
                    {
                        yield return null;
                    }
                }

                yield return null;
            }
        }
        
        /// <summary>
        /// Uses the cab camera in Cabin view and the car camera otherwise. A point counts as
        /// visible when its viewport x and y are strictly inside 0 to 1; depth is not checked.
        /// </summary>
        private bool CheckIfCarIsInCamera(Vector3 pos)
        {
            Camera cam = null;

            cam = CameraSettingsManager.Instance.CurrentCamType != ParkingGame.Cameras.CameraType.Cabin ? 
                CameraSettingsManager.Instance.CarCamera.camera : 
                CameraSettingsManager.Instance.CabCamera;

            Vector3 screenPoint = cam.WorldToViewportPoint(pos);
            return (screenPoint.x > 0f && screenPoint.x < 1f && screenPoint.y > 0f && screenPoint.y < 1f);
        }

        /// <summary>
        /// Moves a car between the pool and the active list from outside the manager. The type must
        /// already have a pool list, because the dictionary indexer is used directly.
        /// </summary>
        public void UpdateVehicleStatus(TrafficCarBehaviour car, bool active)
        {
            if (active)
            {
                if (!activeTrafficCars.Contains(car))
                {
                    activeTrafficCars.Add(car);
                }

                _pooledVehicles[(int) car.vehicleType].Remove(car);
            }
            else
            {
                if (!_pooledVehicles[(int) car.vehicleType].Contains(car))
                {
                    _pooledVehicles[(int) car.vehicleType].Add(car);
                }

                activeTrafficCars.Remove(car);
            }
        }

        /// <summary>
        /// Returns null when no clips are set; the integer Range excludes its upper bound, so every
        /// index is valid.
        /// </summary>
        public AudioClip GetRandomCarHornAudio()
        {
            if (carHorn == null || carHorn.Length == 0)
                return null;

            return carHorn[UnityEngine.Random.Range(0, carHorn.Length)];
        }
    }
}
