/*
 * Keeps a pool of pedestrian objects and activates them on pavement points around the player's
 * vehicle, then returns them to the pool once they are far off and unseen. After the first
 * VehicleLoaded, CollectSpawnPoints gathers the inner points of pavement groups, CreatePool
 * instantiates inactive pedestrians sized by device performance class, and SpawnPedestrians fills
 * the area at once and starts two coroutines: one keeps spawning in a ring around the vehicle and
 * one despawns. Pedestrians move between the pool list and ActivePedestrians through
 * SpawnPedestrian, DisablePedestrian and UpdatePedestrianStatus. Restart, finish and level-data
 * reload stop the coroutines and disable every pedestrian, and the next VehicleLoaded collects
 * points and spawns again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameStateRecording;
using ParkingGame.Gameplay;
using ParkingGame.Traffic_v2;
using ParkingGame.Traffic_v2.Pool;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    public class PedestrianManager : MonoBehaviour
    {
        /// <summary>
        /// Per-prefab pool settings read by CreatePool; each entry gives a prefab, a default count
        /// and optional per-performance-class counts.
        /// </summary>
        [HideInInspector]public List<PedestrianPoolData> pedestrianData = new List<PedestrianPoolData>();

        /// <summary>
        /// Inner radius of the spawn ring around the vehicle; points nearer than this are only
        /// filled by the initial pass in SpawnPedestriansInRange.
        /// </summary>
        public float spawnFromDinstance = 100f;
        /// <summary>
        /// Width of the spawn ring; with the defaults the outer radius is 100 + 50 = 150, compared
        /// as a squared distance of 22500.
        /// </summary>
        public float spawnRange = 50f;
        /// <summary>
        /// Minimum gap from any active pedestrian for a new spawn; it is compared squared, so 5
        /// becomes 25.
        /// </summary>
        public float spawnDistanceToOthePedestrians = 5f;
        /// <summary>
        /// Distance from the vehicle past which a hidden pedestrian may be returned to the pool.
        /// </summary>
        public float despawnDistance = 200f;
        /// <summary>
        /// Number of points or pedestrians each coroutine checks before yielding a frame.
        /// </summary>
        public int checkPointsPerFrame = 5;
        /// <summary>
        /// Cap on ObjectsOnGroup for a traffic group; groups at or above it get no new pedestrians.
        /// </summary>
        public int maxPedestriansOnGroup = 3;
        
        /// <summary>
        /// Inactive pedestrians ready for reuse; SpawnPedestrian takes from the front and
        /// DisablePedestrian appends.
        /// </summary>
        private List<PedestrianBehaviour> _pedestrianInstances = new List<PedestrianBehaviour>();

        private static PedestrianManager _instance;

        /// <summary>
        /// Found lazily on first access and cached; it stays null if no PedestrianManager exists in
        /// the scene.
        /// </summary>
        public static PedestrianManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<PedestrianManager>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// CollectSpawnPoints reads these groups, and the groupId of each point indexes into this
        /// list.
        /// </summary>
        public List<TrafficLineGroup> TrafficGroups { get; private set; }
        public List<PedestrianBehaviour> ActivePedestrians { get; private set; }
        public List<TrafficPointData> SpawnPoints { get; private set; }

        /// <summary>
        /// The lists are created here so the handlers never see null; only the first VehicleLoaded
        /// reaches HandleLevelLoaded.
        /// </summary>
        void Awake()
        {
            ActivePedestrians = new List<PedestrianBehaviour>();
            SpawnPoints = new List<TrafficPointData>();
            TrafficGroups = new List<TrafficLineGroup>();
            GameManager.Instance.VehicleLoaded += HandleLevelLoaded;
        }

        /// <summary>
        /// One-time setup on the first vehicle load. It unsubscribes itself so later loads go to
        /// RespawnOnLevelLoaded, which adds points without building a second pool. The pool is only
        /// built when there is at least one spawn point.
        /// </summary>
        private void HandleLevelLoaded()
        {
            GameManager.Instance.VehicleLoaded -= HandleLevelLoaded;
            SpawnPoints = CollectSpawnPoints();
            if (SpawnPoints.Count > 0)
            {
                CreatePool();
                SpawnPedestrians(SpawnPoints);
            }

            GameManager.Instance.VehicleLoaded += RespawnOnLevelLoaded;
            GameManager.Instance.GameRestart += HandleGameRestart;
            GameManager.Instance.LevelDataReloaded += HandleGameRestart;
            GameManager.Instance.LevelDataReloaded += LevelDataReloaded;
            GameManager.Instance.GameFinished += HandleGameRestart;
        }
        
        /// <summary>
        /// Stopping the coroutines first keeps the spawn and despawn loops from touching the lists
        /// while they are emptied.
        /// </summary>
        private void HandleGameRestart()
        {
            StopAllCoroutines();
            if (ActivePedestrians.Count > 0)
            {
                DisableAllPedestrians();
            }
        }
        
        /// <summary>
        /// Clearing CachedForOptional lets the next CollectSpawnPoints take every pavement group
        /// again, and the fresh list drops points from the previous level data.
        /// </summary>
        private void LevelDataReloaded()
        {
            for (int i = 0; i < TrafficGroups.Count; i++)
            {
                TrafficGroups[i].CachedForOptional = false;
            }

            SpawnPoints = new List<TrafficPointData>();
        }

        void OnDestroy()
        {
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
        /// Appends only points from groups not yet cached, then restarts spawning over the whole
        /// accumulated list.
        /// </summary>
        private void RespawnOnLevelLoaded()
        {
            Debug.Log("RespawnOnLevelLoaded");
            SpawnPoints.AddRange(CollectSpawnPoints());
            if (SpawnPoints.Count > 0)
            {
                Debug.Log("RespawnOnLevelLoaded2");
                SpawnPedestrians(SpawnPoints);
            }
        }
        
        /// <summary>
        /// Takes each pavement group once and skips its first and last point; a group with two or
        /// fewer points adds nothing but is still marked cached. Example: points A, B, C, D give B
        /// and C.
        /// </summary>
        private List<TrafficPointData> CollectSpawnPoints()
        {
            List<TrafficPointData> spawnPoints = new List<TrafficPointData>();

            for (int i = 0; i < TrafficGroups.Count; i++)
            {
                if (TrafficGroups[i].pointType == PointType.Pavement && !TrafficGroups[i].CachedForOptional)
                {
                    for (int j = 1; j < TrafficGroups[i].points.Count - 1; j++)
                    {
                        spawnPoints.Add(TrafficGroups[i].points[j]);
                    }

                    TrafficGroups[i].CachedForOptional = true;
                }
            }

            return spawnPoints;
        }

        /// <summary>
        /// For each entry the size is the one for the device's exact performance class, otherwise
        /// the one for the highest class below it, otherwise defaultPedestrianPool. Example: device
        /// class 2 with entries for classes 0, 1 and 3 picks the size for class 1.
        /// </summary>
        private void CreatePool()
        {
            for (int i = 0; i < pedestrianData.Count; i++)
            {
                int poolSize = pedestrianData[i].defaultPedestrianPool;
            
                if(pedestrianData[i].pedestrianPool != null)
                {
                    int perfomance = (int)Performance.DevicePerformance.Instance.PerformanceClass;
                    int maxLowerOrEqual = -1;

                    for (int j = 0; j < pedestrianData[i].pedestrianPool.Count; j++)
                    {
                        int poolPerfomanceValue = (int)pedestrianData[i].pedestrianPool[j].devicePerformance;
                        if (poolPerfomanceValue == perfomance)
                        {
                            poolSize = pedestrianData[i].pedestrianPool[j].pedestrianPoolSize;
                            break;
                        }
                        else if (poolPerfomanceValue <= perfomance && poolPerfomanceValue >= maxLowerOrEqual)
                        {
                            maxLowerOrEqual = poolPerfomanceValue;
                            poolSize = pedestrianData[i].pedestrianPool[j].pedestrianPoolSize;
                        }
                    }
                }
            
                for (int j = 0; j < poolSize; j++)
                {
                    // The suffix is built by string concatenation, so entry 1, copy 2 gives " 12".
                    CreatePedestrianInstnace(pedestrianData[i], " " + i + j);
                }
            }
        }

        /// <summary>
        /// The prefab root is parented under this manager; the object that holds
        /// PedestrianBehaviour, which may be a child, is the one deactivated and renamed.
        /// </summary>
        private void CreatePedestrianInstnace(PedestrianPoolData poolData, string nameSuffix)
        {
            GameObject go = Instantiate(poolData.pedestrianPrefab);
            go.transform.parent = transform;
            PedestrianBehaviour pedestrian = go.GetComponentInChildren<PedestrianBehaviour>();
            _pedestrianInstances.Add(pedestrian);
            pedestrian.gameObject.SetActive(false);
            pedestrian.gameObject.name += nameSuffix;
        }

        /// <summary>
        /// Uses the given pedestrian or the first pooled one, and returns null only when none is
        /// given and the pool is empty. Init runs before SetActive(true), so the pedestrian is
        /// placed before its scripts are enabled.
        /// </summary>
        private PedestrianBehaviour SpawnPedestrian(TrafficPointData point, PedestrianBehaviour pedestrian = null)
        {
            if (_pedestrianInstances.Count == 0 && pedestrian == null)
            {
                return null;
            }

            PedestrianBehaviour spawned = pedestrian;
            
            if (spawned == null)
            {
                spawned = _pedestrianInstances[0];
            }
            
            _pedestrianInstances.Remove(spawned);
            ActivePedestrians.Add(spawned);
            spawned.Init(point);
            spawned.gameObject.SetActive(true);
            return spawned;
        }

        /// <summary>
        /// Returns a pedestrian to the pool. Pass false only when the caller clears
        /// ActivePedestrians itself, as DisableAllPedestrians does.
        /// </summary>
        public void DisablePedestrian(PedestrianBehaviour pedestrian, bool withRemoveFromActive)
        {
            pedestrian.DisablePedestrian();
            _pedestrianInstances.Add(pedestrian);
            if (withRemoveFromActive)
            {
                ActivePedestrians.Remove(pedestrian);
            }
            pedestrian.gameObject.SetActive(false);
        }

        private void DisableAllPedestrians()
        {
            // Removal waits for the Clear below, because removing inside this forward loop would
            // skip every other entry.
            for (int i = 0; i < ActivePedestrians.Count; i++)
            {
                DisablePedestrian(ActivePedestrians[i], false);
            }
            
            ActivePedestrians.Clear();
        }

        /// <summary>
        /// Resets each PedestrianStateRecorder under this manager, fills the area, then starts the
        /// ongoing spawn and despawn loops. Calling it twice without a restart in between runs two
        /// copies of each loop.
        /// </summary>
        public void SpawnPedestrians(List<TrafficPointData> points)
        {
            PedestrianStateRecorder[] recorders = GetComponentsInChildren<PedestrianStateRecorder>();
            for (int i = 0; i < recorders.Length; i++)
            {
                recorders[i].RestartClear();
                recorders[i].InitVariables();
            }
            
            SpawnPedestriansInRange(points);
            
            StartCoroutine(SpawnPedestriansProcess(points));
            StartCoroutine(DespawnPedestriansProcess());
        }

        private void SpawnPedestriansInRange(List<TrafficPointData> points)
        {
            // Takes every point within the outer radius, including those closer than
            // spawnFromDinstance, so the area fills at once; with the defaults the test is a
            // squared distance below 22500.
            List<TrafficPointData> rangedPoints =
                points.Where(x => Vector3.SqrMagnitude(x.cachedGlobalPosition - GameManager.Instance.Vehicle.transform.position)
                                  < Mathf.Pow(spawnFromDinstance + spawnRange, 2f)).ToList();

            rangedPoints = TrafficUtils.ShuffleList(rangedPoints);
            
            for (int i = 0; i < rangedPoints.Count; i++)
            {
                // Groups already holding maxPedestriansOnGroup objects are skipped.
                if (TrafficGroups[rangedPoints[i].groupId].ObjectsOnGroup >= maxPedestriansOnGroup) continue;
                
                bool spawn = true;
                
                // A point inside the spawn ring of any trailer is rejected; the loop condition
                // re-checks Trailers for null on each pass.
                for (int j = 0; GameManager.Instance.Trailers != null && j < GameManager.Instance.Trailers.Length; j++)
                {
                    float sqrDistance = Vector3.SqrMagnitude(rangedPoints[i].cachedGlobalPosition - GameManager.Instance.Trailers[j].transform.position);
                    if (sqrDistance >= spawnFromDinstance * spawnFromDinstance && sqrDistance <= Mathf.Pow(spawnFromDinstance + spawnRange, 2f))
                    {
                        spawn = false;
                        break;
                    }
                }
                
                if(spawn == true)
                {
                    for (int j = 0; j < ActivePedestrians.Count; j++)
                    {
                        if (!spawn)
                        {
                            break;
                        }

                        if (Vector3.SqrMagnitude(rangedPoints[i].cachedGlobalPosition - ActivePedestrians[j].PedestrianPosition) < spawnDistanceToOthePedestrians * spawnDistanceToOthePedestrians)
                        {
                            spawn = false;
                            break;
                        }
                    }
                }

                // An empty pool ends the pass, since no later point could be served.
                if (spawn && SpawnPedestrian(rangedPoints[i]) == null)
                {
                    break;
                }
            }
        }
        

        /// <summary>
        /// Endless loop over a shuffled order of the points that spawns only in the ring between
        /// spawnFromDinstance and spawnFromDinstance + spawnRange from the vehicle. Example with
        /// the defaults: a point 120 away (squared 14400) is in, and one 90 away is out. It pauses
        /// while the recorder rewinds or there is no vehicle, yields after every
        /// checkPointsPerFrame points, and waits half a second when the pool is empty.
        /// </summary>
        private IEnumerator SpawnPedestriansProcess(List<TrafficPointData> points)
        {
            yield return null;
            
            if (points.Count == 0)
            {
                yield break;
            }

            List<TrafficPointData> spawns = TrafficUtils.ShuffleList(points);

            yield return null;
            
            int i = 0;
            while (true)
            {
                // Waiting here one frame at a time leaves i unchanged, so the scan resumes at the
                // same point.
                if (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding || GameManager.Instance.Vehicle == null)
                {
                    yield return null;
                    continue;
                }

                float sqrDistance = Vector3.SqrMagnitude(spawns[i].cachedGlobalPosition - GameManager.Instance.Vehicle.transform.position);
                if (sqrDistance >= spawnFromDinstance * spawnFromDinstance && sqrDistance <= Mathf.Pow(spawnFromDinstance + spawnRange, 2f))
                {
                    // The group cap is checked first; once it is reached, the trailer and spacing
                    // tests are skipped.
                    bool spawn = TrafficGroups[spawns[i].groupId].ObjectsOnGroup < maxPedestriansOnGroup; 
                    for (int j = 0; GameManager.Instance.Trailers != null && j < GameManager.Instance.Trailers.Length && spawn; j++)
                    {
                        sqrDistance = Vector3.SqrMagnitude(spawns[i].cachedGlobalPosition - GameManager.Instance.Trailers[j].transform.position);
                        if (sqrDistance >= spawnFromDinstance * spawnFromDinstance && sqrDistance <= Mathf.Pow(spawnFromDinstance + spawnRange, 2f))
                        {
                            spawn = false;
                            break;
                        }
                    }

                    if (spawn == true)
                    {
                        for (int j = 0; j < ActivePedestrians.Count; j++)
                        {
                            if (!spawn)
                            {
                                break;
                            }
                            
                            if (Vector3.SqrMagnitude(spawns[i].cachedGlobalPosition - ActivePedestrians[j].PedestrianPosition) < spawnDistanceToOthePedestrians * spawnDistanceToOthePedestrians)
                            {
                                spawn = false;
                                break;
                            }
                        }
                    }
                    
                   
                    if (spawn)
                    {
                        // A frame passes before spawning, so the checks above may be one frame old
                        // when SpawnPedestrian runs.
                        yield return null;
                        if (SpawnPedestrian(spawns[i]) == null)
                        {
                            // The pool is empty, so it waits half a second before checking more
                            // points.
                            yield return new WaitForSeconds(0.5f);
                        }
                        else
                        {
                            yield return null;
                        }
                    }
                }

                i++;
                
                // Wraps to the start and reshuffles, with frame yields before and after the
                // reshuffle.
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
        /// Endless loop that scans ActivePedestrians from the end and returns at most one
        /// pedestrian to the pool per pass. A pedestrian qualifies when it is beyond
        /// despawnDistance or has crashed, is not visible, and has been invisible for more than 3
        /// seconds of ElapsedTime. Example with the defaults: a pedestrian 250 away (squared 62500,
        /// at least 40000) that has been hidden for 4 seconds is disabled.
        /// </summary>
        private IEnumerator DespawnPedestriansProcess()
        {
            yield return null;
            
            while (true)
            {
                if (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding || GameManager.Instance.Vehicle == null)
                {
                    yield return null;
                    continue;
                }

                for (int i = ActivePedestrians.Count - 1; i >= 0; i--)
                {
                    // Other code can shrink the list during the yields in this loop, so the index
                    // is re-checked, and the scan is abandoned on a shrink, a rewind or a
                    // destroyed entry.
                    if (i >= ActivePedestrians.Count
                        || GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding
                        || ActivePedestrians[i] == null)
                    {
                        break;
                    }

                    if (((GameManager.Instance.Vehicle != null &&
                        Vector3.SqrMagnitude(ActivePedestrians[i].PedestrianPosition - GameManager.Instance.Vehicle.transform.position) >= despawnDistance * despawnDistance) || ActivePedestrians[i].Crashed) && !ActivePedestrians[i].Visible
                        && GameManager.Instance.ElapsedTime - ActivePedestrians[i].InvisibleStartTime > 3f)
                    {
                        // After one removal the pass ends and the scan starts over from the end
                        // after a frame.
                        DisablePedestrian(ActivePedestrians[i], true);
                        
                        yield return null;
                        break;
                    }

                    // Yields every checkPointsPerFrame indices; index 0 always yields.
                    if (i % checkPointsPerFrame == 0)
                    {
                        yield return null;
                    }
                }

                yield return null;
            }
        }
        
        
        /// <summary>
        /// Moves a pedestrian between ActivePedestrians and the pool without duplicates; it does
        /// not change the GameObject's active state, so callers must keep the two in step.
        /// </summary>
        public void UpdatePedestrianStatus(PedestrianBehaviour pedestrian, bool active)
        {
            if (active)
            {
                if (!ActivePedestrians.Contains(pedestrian))
                {
                    ActivePedestrians.Add(pedestrian);
                }
                _pedestrianInstances.Remove(pedestrian);
            }
            else
            {
                if (!_pedestrianInstances.Contains(pedestrian))
                {
                    _pedestrianInstances.Add(pedestrian);
                }
                ActivePedestrians.Remove(pedestrian);
            }
        }
    }
}
