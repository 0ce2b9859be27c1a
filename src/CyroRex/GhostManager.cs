/*
 * Spawns, records, saves and replays a "ghost" copy of the player's car for the current level,
 * driven by events from GameManager. Awake subscribes to vehicle-loaded, game-started and a finish
 * signal. HandleVehicleLoaded spawns a ghost prefab from Resources and may attach a GhostRecorder
 * to the player vehicle. HandleGameStarted starts recording and playback when the start flags
 * allow. HandleGameFinished keeps or cancels the recording depending on the run's time. Save and
 * LoadFromFile read and write bytes under a file name built from the current level settings, so
 * those settings must be filled in before either is called.
 */
using UnityEngine;
using System.IO;
using ParkingGame;
using ParkingGame.Scoring;
using ParkingGame.Gameplay;

namespace CyroRex
{
    public class GhostManager : MonoBehaviour
    {
        /// <summary>
        /// Cached scene instance, found lazily by Instance.
        /// </summary>
        static GhostManager _instance;

        /// <summary>
        /// On first access, or after the cached object is destroyed (Unity's == null is also true
        /// for destroyed objects), this searches the scene for a GhostManager; it returns null when
        /// the scene has none.
        /// </summary>
        public static GhostManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType(typeof(GhostManager)) as GhostManager;
                return _instance;
            }
        }

        /// <summary>
        /// Recorder attached to the player vehicle in HandleVehicleLoaded; it stays null when no
        /// recording was requested for the level.
        /// </summary>
        GhostRecorder currentGhostRecorder;
        GhostPlayer _ghostCar;

        public GhostPlayer ghostCar
        {
            get { return _ghostCar; }
        }

        /// <summary>
        /// Set to true by OnGhostLoaded; nothing in this class sets it back to false.
        /// </summary>
        public bool IsLoaded
        {
            get; private set;
        }

        /// <summary>
        /// Only causes a recorder to be attached; recording itself starts in HandleGameStarted only
        /// when recordOnStart is also set.
        /// </summary>
        public bool recordGhost;
        public bool recordOnStart;
        /// <summary>
        /// When true, the ghost starts with the game and PlayGhost does nothing.
        /// </summary>
        public bool playOnStart;
        public bool saveOnGameFinish;
        /// <summary>
        /// Spawns a ghost even without a GhostLevelElement, and makes LoadFromFile read the bundled
        /// Resources asset instead of local saves.
        /// </summary>
        public bool loadGhostAssetOnStart;

        /// <summary>
        /// The vehicle type's enum name is appended to form the prefab's Resources path.
        /// </summary>
        string ghostPrefabPrefix = "Ghosts/Ghost_";

        private static string docsPath
        {
            get { return Application.persistentDataPath + "/Ghosts/"; }
        }

        /// <summary>
        /// Has no extension; callers append it. With includeLvlSpecificData and level "level01",
        /// the result is "ghost_Normal_&lt;mode&gt;_&lt;vehicle&gt;_level01". The difficulty part
        /// is always Normal, whatever difficulty is chosen. The vehicle part comes from the
        /// config-resolved VehicleType getter.
        /// </summary>
        private string filename
        {
            get
            {
                if (includeLvlSpecificData)
                {
                    return "ghost_" +
                            GameDifficulty.Normal + "_" +
                            Settings.GameSettings.Instance.levelSettings.GameMode + "_" +
                            Settings.GameSettings.Instance.levelSettings.VehicleType + "_" +
                            Settings.GameSettings.Instance.levelSettings.LevelName;
                }
                else
                    return "ghost_" +
                            Settings.GameSettings.Instance.levelSettings.GameMode + "_" +
                            Settings.GameSettings.Instance.levelSettings.LevelName;
            }
        }

        public bool includeLvlSpecificData = true;
        public float ghostSpeed = 1f;

        public event System.Action GhostSaved;
        public event System.Action GhostLoaded;

        /// <summary>
        /// GameManager.Instance must already exist here. When an end-game animation exists, its
        /// finished or canceled event takes the place of GameFinished, so saving waits until the
        /// animation ends.
        /// </summary>
        void Awake()
        {
            GameManager.Instance.GameStarted += HandleGameStarted;
            GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;

            if (GameManager.Instance.EndGameAnimation != null)
            {
                GameManager.Instance.EndGameAnimation.AnimationFinished += HandleGameFinished;
                GameManager.Instance.EndGameAnimation.AnimationCanceled += HandleGameFinished;
            }
            else
                GameManager.Instance.GameFinished += HandleGameFinished;

        }

        /// <summary>
        /// The bool test skips unsubscribing when GameManager is already destroyed during teardown;
        /// removing GameFinished when it was never added does nothing.
        /// </summary>
        void OnDestroy()
        {
            if (GameManager.Instance)
            {
                GameManager.Instance.GameStarted -= HandleGameStarted;
                GameManager.Instance.GameFinished -= HandleGameFinished;
                GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;

                if (GameManager.Instance.EndGameAnimation != null)
                {
                    GameManager.Instance.EndGameAnimation.AnimationFinished -= HandleGameFinished;
                    GameManager.Instance.EndGameAnimation.AnimationCanceled -= HandleGameFinished;
                }
            }



        }

        void HandleVehicleLoaded()
        {
            GhostLevelElement ghostLevel = FindObjectOfType(typeof(GhostLevelElement)) as GhostLevelElement;
            GameObject ghostObject = null;
            // A ghost is only spawned when the level has a GhostLevelElement or
            // loadGhostAssetOnStart is set.
            if (ghostLevel || loadGhostAssetOnStart)
            {
                try
                {
                    Transform vehicleTransform = GameManager.Instance.Vehicle.transform;

                    // With a level element, the prefab keeps its own stored pose. Otherwise, or if
                    // that first attempt gives null, it is placed at the player vehicle's pose.
                    if (ghostLevel != null)
                    {
                        ghostObject = Instantiate(Resources.Load(ghostPrefabPrefix + Settings.GameSettings.Instance.levelSettings.VehicleType.ToString())) as GameObject;
                    }
                    if (ghostObject == null)
                    {
                        ghostObject = Instantiate(Resources.Load(ghostPrefabPrefix + Settings.GameSettings.Instance.levelSettings.VehicleType.ToString()), vehicleTransform.position, vehicleTransform.rotation) as GameObject;
                    }

                }
                catch (System.Exception e)
                {
                    // A missing prefab makes Instantiate receive null and throw, and a missing
                    // vehicle throws too; both land here and leave ghostObject null.
                    Debug.LogWarning("GHOST ASSET NOT FOUND!!! " + e);
                }
            }

            // Any of the level element's recordGhostData, recordOnStart or recordGhost adds a
            // recorder to the vehicle.
            if (((ghostLevel != null && ghostLevel.recordGhostData) || recordOnStart)
                || recordGhost)
            {
                currentGhostRecorder = GameManager.Instance.Vehicle.gameObject.AddComponent<GhostRecorder>();
            }

            if (ghostObject != null)
            {
                if (_ghostCar)
                {
                    // Only the GhostPlayer's own GameObject is destroyed here, whereas
                    // DestroyCurrentGhost removes its parent.
                    Destroy(_ghostCar.gameObject);
                }
                _ghostCar = ghostObject.GetComponentInChildren<GhostPlayer>();
                // GhostLoaded fires before LoadGhostDataFile runs, so listeners run before the
                // ghost's data is read.
                OnGhostLoaded();
                _ghostCar.LoadGhostDataFile();

                if (ghostLevel != null && ghostLevel.delayStart > 0)
                {
                    // A positive delayStart schedules playback; PlayGhost still does nothing when
                    // playOnStart is set.
                    PlayGhost(ghostLevel.delayStart);
                }
            }
        }

        void HandleGameFinished()
        {
            // Example: a best of 42.0 s, elapsed 40.0 s and penalty 1.5 s give 41.5 ≤ 42.0, so the
            // recording is saved; at 43.0 s it is cancelled. A TimeBest ≤ 0 means no best exists
            // yet, so the recording is always saved, and ties save as well. A run that did not
            // finish saves only when no best exists; otherwise the recorder is left untouched.
            if (!saveOnGameFinish) return;

            LevelScoreData score = GameManager.Instance.CurrentScoreData;
            if (GameManager.Instance.GameResult == GameResult.Finished)
            {
                if (score.TimeBest >= (GameManager.Instance.ElapsedTime + GameManager.Instance.PenaltyTime) ||
                    score.TimeBest <= 0)
                {
                    currentGhostRecorder.Save();
                }
                else
                {
                    currentGhostRecorder.Cancel();
                }
            }
            else if (score.TimeBest <= 0)
            {
                currentGhostRecorder.Save();
            }
        }

        void HandleGameStarted()
        {
            // A recorder added only through recordGhost or the level element stays idle here.
            if (currentGhostRecorder && recordOnStart)
            {
                currentGhostRecorder.Record();
            }
            if (_ghostCar && playOnStart)
            {
                _ghostCar.Play();
            }
        }

        public void PlayGhost()
        {
            PlayGhost(0);
        }

        /// <summary>
        /// Play is scheduled by its method name after delay seconds, so it must stay named Play on
        /// GhostPlayer. Calls made while the ghost is not idle are ignored.
        /// </summary>
        public void PlayGhost(float delay)
        {
            if (!playOnStart)
                if (_ghostCar && _ghostCar.state == GhostPlayer.State.idle)
                {
                    _ghostCar.Invoke("Play", delay);
                }
        }

        /// <summary>
        /// Overwrites any existing file for the same level key and creates the folder when it is
        /// missing; write errors propagate to the caller. The upload reads back the same path, so
        /// the local write must come first. GhostSaved is raised after the write and the upload
        /// call, while upload failures are only logged.
        /// </summary>
        public void Save(byte[] dataToSave, string fileExtension, bool saveOnServer)
        {
            Debug.Log(docsPath + filename + fileExtension);
            if (!Directory.Exists(docsPath))
            {
                Directory.CreateDirectory(docsPath);
            }

            File.WriteAllBytes(docsPath + filename + fileExtension, dataToSave);

            if(saveOnServer)
            {
                ServerConnect.FailedWhenConnectingWithServer += HandleFailedWhenConnectingWithServer;
                ServerConnect.UploadFile(docsPath, filename, fileExtension, "application/bin");
            }

            OnGhostSaved();

            Debug.Log("=-->FILE SAVED<--=");
        }

        void HandleFailedWhenConnectingWithServer(string error)
        {
            Debug.LogWarning("Error while uploading data " + error);
        }

        /// <summary>
        /// With a ghost level element set to load from resources, or loadGhostAssetOnStart, this
        /// reads only the bundled Resources asset: fileExtension and local saves are ignored.
        /// Returns null when the source is missing.
        /// </summary>
        public byte[] LoadFromFile(string fileExtension)
        {
            GhostLevelElement ghostLevel = FindObjectOfType(typeof(GhostLevelElement)) as GhostLevelElement;
            if ((ghostLevel != null && ghostLevel.loadGhostFileFromResources) || loadGhostAssetOnStart)
            {
                // Resources paths take no extension, which is why fileExtension is not used here;
                // the TextAsset supplies the raw bytes.
                TextAsset file = Resources.Load("Ghosts/GhostsFiles/" + filename) as TextAsset;
                if (file != null)
                {
                    return file.bytes;
                }
                else
                {
                    Debug.Log("File: " + "Ghosts/GhostsFiles/" + filename + " not exist!");
                    return null;
                }
            }
            else if (!File.Exists(docsPath + filename + fileExtension))
            {
                Debug.Log("File: " + docsPath + filename + fileExtension + " not exist!");
                return null;
            }
            else
                return File.ReadAllBytes(docsPath + filename + fileExtension);
        }

        /// <summary>
        /// Builds the ghost from an in-memory records table instead of a file. Unlike
        /// HandleVehicleLoaded, it neither raises GhostLoaded nor sets IsLoaded.
        /// </summary>
        public void LoadGhost(VehicleType vehicleType, GhostRecordsTable recordsTable)
        {
            DestroyCurrentGhost();

            string prefabResourceName = ghostPrefabPrefix + vehicleType.ToString();
            Object ghostPrefab = Resources.Load(prefabResourceName);
            if (ghostPrefab != null)
            {
                GameObject ghostObject = Instantiate(ghostPrefab) as GameObject;
                GhostPlayer ghost = ghostObject.GetComponentInChildren<GhostPlayer>();
                // The prefab must hold a GhostPlayer on itself or a child; otherwise ghost is null
                // and this line throws.
                ghost.LoadGhostData(recordsTable);

                _ghostCar = ghost;
            }
            else
            {
                Debug.LogWarning("Unable to load ghost for " + vehicleType);
            }
        }

        public void DestroyCurrentGhost()
        {
            if (_ghostCar != null)
            {
                // Removes the parent when GhostPlayer sits on a child, so the whole prefab goes.
                // Destroy is deferred to the end of the frame, so _ghostCar still tests non-null
                // until then.
                GameObject ghostObject = _ghostCar.transform.parent == null ? _ghostCar.gameObject : _ghostCar.transform.parent.gameObject;
                Destroy(ghostObject);
            }
        }

        /// <summary>
        /// Returns null when no recorder was attached for this level.
        /// </summary>
        public GhostRecordsTable GetRecordedGhost()
        {
            if (currentGhostRecorder != null)
            {
                return currentGhostRecorder.GetGhostSavedData();
            }
            else
                return null;
        }

        void OnGhostSaved()
        {
            // The null check avoids invoking an event that has no subscribers.
            if (GhostSaved != null)
            {
                GhostSaved();
            }
        }

        void OnGhostLoaded()
        {
            IsLoaded = true;
            if (GhostLoaded != null)
            {
                GhostLoaded();
            }
        }
    }
}
