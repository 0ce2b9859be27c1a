/*
 * Plays a level's intro camera move on the chase camera and then returns the camera to the
 * vehicle's rear view, driven by game events. On vehicle load the chosen animation is read,
 * optionally overridden by level values, and the camera is posed at its start. On level load a
 * coroutine blends each enabled channel toward the rear camera setting. On game start a second
 * coroutine carries the camera back to that setting while dampening is eased to its default.
 * Restarts, game-ending crashes, free camera moves and camera switches stop both animations and
 * restore the defaults.
 */
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.VehicleSettings;
using System;
using System.Collections;
using System.Linq;
using Settings;
using UnityEngine;

namespace ParkingGame.IntroCameraAnimation
{
    public class IntroCameraAnimations : MonoBehaviour
    {
        /// <summary>
        /// These are the speeds of the return move, one per channel. Each speed, times the frame
        /// time, is added to a 0..1 blend value, so at 60 fps a speed of 4 adds about 0.067 per
        /// frame and finishes in about 15 frames, a quarter second.
        /// </summary>
        public float goBackPitch = 4;
        public float goBackDistance = 4;
        public float goBackYaw = 4;
        public float goBackOffset = 4;
        /// <summary>
        /// Scales the SmoothStep fraction used by RestorePositionDampeningCor each frame.
        /// </summary>
        public float restorePositionDampeningSpeed = 2;
        /// <summary>
        /// Set while LoadAnimation waits for a camera target, so VehicleLoaded does not start a
        /// second copy.
        /// </summary>
        private bool _loadingAnimation = false;
        /// <summary>
        /// Both animation loops run while their flag is true. The Finish methods clear the flag to
        /// end them and guard on it, so finishing twice has no effect.
        /// </summary>
        private bool _introCameraAnimationRunning = false;
        private bool _backToDefaultAnimationRunning = false;
        /// <summary>
        /// True while RestorePositionDampeningCor runs, so only one copy is started.
        /// </summary>
        private bool _restorePositionDampeningCor = false;
        private float dt;
        /// <summary>
        /// Overwritten in Start with the camera's own dampening. Every path that ends an animation
        /// puts this value back.
        /// </summary>
        private float defaultPositionDampening = 15;
        private static IntroCameraAnimations instance = null;
        /// <summary>
        /// Name of the level that last passed LevelLoaded. ShouldShowIntro compares against it.
        /// </summary>
        private string lastLoadedLevel;
        private CarCameras cam;
        private IntroCameraAnimData introAnim;
        /// <summary>
        /// The vehicle's rear outside camera position, which is the end pose of both animations.
        /// </summary>
        private OutsideCameraSetting setting;
        /// <summary>
        /// Fetched only when the intro coroutine starts. Before that, EnableObstaclesCheck does
        /// nothing.
        /// </summary>
        private ObstaclesCheck _obstaclesCheck;
        /// <summary>
        /// Found with FindObjectOfType on first access and then cached.
        /// </summary>
        public static IntroCameraAnimations Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(IntroCameraAnimations)) as IntroCameraAnimations;
                }
                return instance;
            }
        }

        private bool EnableObstaclesCheck
        {
            set
            {
                if (_obstaclesCheck != null)
                    _obstaclesCheck.enabled = value;
            }
        }

        /// <summary>
        /// With disableIntroAfterRestart set, the intro shows only when the loaded level differs
        /// from the recorded one. For example, once level A is recorded, reloading A returns false,
        /// while loading B returns true.
        /// </summary>
        public bool ShouldShowIntro
        {
            get
            {
                if(disableIntroAfterRestart)
                {
                    return (lastLoadedLevel != GameSettings.Instance.loadedLevelSettings.LevelName);
                }

                return true;
            }
        }

        public bool disableIntroAfterRestart = false;

        public event Action IntroCameraAnimationFinished;
        public event Action IntroCameraAnimationStarted;

        private void OnIntroCameraAnimationFinished()
        {
            if (IntroCameraAnimationFinished != null)
            {
                IntroCameraAnimationFinished();
            }
        }

        private void OnIntroCameraAnimationStarted()
        {
            if (IntroCameraAnimationStarted != null)
            {
                IntroCameraAnimationStarted();
            }
        }

        /// <summary>
        /// Removes the handlers added in Start, skipping any manager whose Instance is null.
        /// </summary>
        private void OnDestroy()
        {
            StopAllCoroutines();
            if (GameManager.Instance != null)
            {
                GameManager.Instance.GameRestart -= GameManager_Instance_GameRestart;
                GameManager.Instance.LevelLoaded -= GameManager_Instance_LevelLoaded;
                GameManager.Instance.VehicleLoaded -= GameManager_Instance_VehicleLoaded;
                GameManager.Instance.GameStarted -= GameManager_Instance_GameStarted;
            }
            if (CrashHandling.Instance != null)
            {
                CrashHandling.Instance.ShouldGameEnd -= CrashHandling_Instance_ShouldGameEnd;
            }
            if (CameraSettingsManager.Instance != null)
            {
                CameraSettingsManager.Instance.CameraPositionChanged -= CameraSettingsManager_Instance_CameraPositionChanged;
            }
            if (CameraFreeMove.Instance != null)
            {
                CameraFreeMove.Instance.CameraMoved -= CameraFreeMove_Instance_CameraMoved;
            }
        }

        /// <summary>
        /// The preload handler stops any running animation before the next level arrives.
        /// </summary>
        private void Awake()
        {
            GameManager.Instance.LevelPreload += GameManager_Instance_LevelPreload;
        }

        private void GameManager_Instance_LevelPreload()
        {
            StopAllAnimations();
        }

        // Use this for initialization
        private void Start()
        {
            introAnim = new IntroCameraAnimData();
            cam = CameraSettingsManager.Instance.CarCamera;
            // Stores the camera's starting dampening as the default restored after each animation.
            defaultPositionDampening = cam.targetPositionDampening;

            CrashHandling.Instance.ShouldGameEnd += CrashHandling_Instance_ShouldGameEnd;
            GameManager.Instance.VehicleLoaded += GameManager_Instance_VehicleLoaded;
            GameManager.Instance.LevelLoaded += GameManager_Instance_LevelLoaded;
            GameManager.Instance.GameRestart += GameManager_Instance_GameRestart;
            GameManager.Instance.GameStarted += GameManager_Instance_GameStarted;
            CameraSettingsManager.Instance.CameraPositionChanged += CameraSettingsManager_Instance_CameraPositionChanged;
            CameraFreeMove.Instance.CameraMoved += CameraFreeMove_Instance_CameraMoved;
        }

        private void CrashHandling_Instance_ShouldGameEnd(CrashHandling.CrashHandlingResult result)
        {
            if(result == CrashHandling.CrashHandlingResult.EndGame)
            {
                StopAllAnimations();
            }
        }

        /// <summary>
        /// Loads and poses the intro when the vehicle arrives. Distance limits are widened to
        /// 0..200 here and in the intro coroutine. FinishIntroCameraAnimation later restores only
        /// distanceMax from the vehicle settings.
        /// </summary>
        private void GameManager_Instance_VehicleLoaded()
        {
            if (!cam)
            {
                cam = CameraSettingsManager.Instance.CarCamera;
            }
            if (cam)
            {
                cam.distanceMax = 200f;
                cam.distanceMin = 0f;
            }

            // FirstOrDefault gives the type's default value when the vehicle has no rear position.
            setting = VehicleSettingsManager.Instance.CurrentVehicleSettings.CameraSettings.OutsideCameraPositions.FirstOrDefault(x => x.RelativePosition == RelativeCameraPosition.Back);

            // When the intro is skipped or disabled, the camera is put in the rear position at
            // once. The finished event then fires without any started event.
            if(ShouldShowIntro)
            {
                if (GameManager.Instance.CurrentLevelSettings != null && GameManager.Instance.CurrentLevelSettings.EnableIntroCameraAnim == true)
                {
                    // This leaves introAnim null when the name is not found, and then no start
                    // pose is applied.
                    LoadAnimData(GameManager.Instance.CurrentLevelSettings.LastSelectedIntroCameraAnimation);
                    if (!_loadingAnimation)
                    {
                        if(introAnim != null)
                            StartCoroutine("LoadAnimation");
                    }
                }
                else
                {
                    ResetCamera();
                    cam.SetInPlaceImmediately();
                    OnIntroCameraAnimationFinished();
                }
            }
            else
            {
                ResetCamera();
                cam.SetInPlaceImmediately();
                OnIntroCameraAnimationFinished();
            }
        }

        /// <summary>
        /// Records the level name so a later reload of the same level can be recognised, and starts
        /// the intro coroutine when the intro applies.
        /// </summary>
        private void GameManager_Instance_LevelLoaded()
        {
            if (ShouldShowIntro && GameManager.Instance.CurrentLevelSettings != null && GameManager.Instance.CurrentLevelSettings.EnableIntroCameraAnim == true)
            {
                lastLoadedLevel = GameSettings.Instance.loadedLevelSettings.LevelName;

                StartIntroCameraAnimation();
            }
            else if (!GameManager.Instance.CurrentLevelSettings.EnableIntroCameraAnim)
            {
                lastLoadedLevel = GameSettings.Instance.loadedLevelSettings.LevelName;
            }
        }

        /// <summary>
        /// Ends the intro if it is still running and starts easing the dampening back. Unless the
        /// camera is in the front position, the camera then glides back to the rear setting. In the
        /// front position the defaults are applied at once.
        /// </summary>
        private void GameManager_Instance_GameStarted()
        {
            RestorePositionDampening();
            FinishIntroCameraAnimation();
            FinishBackToDefaultAnimation();
            if (CameraSettingsManager.Instance.CurrentCameraPosition != RelativeCameraPosition.Front)
            {
                StartCoroutine("BackToDefaultAnimation");
            }
            else
            {
                EnableObstaclesCheck = true;
                if (cam != null)
                {
                    cam.targetPositionDampening = defaultPositionDampening;
                }
            }
        }

        private void CameraFreeMove_Instance_CameraMoved()
        {
            StopAllAnimations();
        }

        /// <summary>
        /// Position changes made before IsLevelLoaded is true do not stop the animations.
        /// </summary>
        private void CameraSettingsManager_Instance_CameraPositionChanged(RelativeCameraPosition position, ParkingGame.Cameras.CameraType cameraType)
        {
            if (GameManager.Instance.IsLevelLoaded)
            {
                StopAllAnimations();
            }
        }

        /// <summary>
        /// Cuts both animations short. The extra target offset is zeroed and the default dampening
        /// and obstacle check are restored. The Finish methods raise the finished event only if the
        /// intro was running.
        /// </summary>
        public void StopAllAnimations()
        {
            if (cam != null)
            {
                cam.targetPositionDampening = defaultPositionDampening;
                cam.targetOffset_2 = Vector3.zero;
            }
            FinishIntroCameraAnimation();
            FinishBackToDefaultAnimation();
            EnableObstaclesCheck = true;
        }

        private void RestorePositionDampening()
        {
            if(!_restorePositionDampeningCor)
                StartCoroutine("RestorePositionDampeningCor");
        }
        /// <summary>
        /// Each frame moves the dampening a small SmoothStep fraction toward one above the default,
        /// so it can reach the default rather than only approach it. The loop ends once the
        /// dampening exceeds 10 or reaches the default, and then snaps it to the default.
        /// </summary>
        private IEnumerator RestorePositionDampeningCor()
        {
            _restorePositionDampeningCor = true;
            while (_restorePositionDampeningCor)
            {
                cam.targetPositionDampening = Mathf.SmoothStep(cam.targetPositionDampening, defaultPositionDampening + 1, Time.deltaTime * restorePositionDampeningSpeed);
                yield return new WaitForEndOfFrame();
                if (cam.targetPositionDampening > 10 || cam.targetPositionDampening >= defaultPositionDampening)
                {
                    _restorePositionDampeningCor = false;
                    cam.targetPositionDampening = defaultPositionDampening;
                }
            }
            _restorePositionDampeningCor = false;
        }

        /// <summary>
        /// Blends yaw, pitch and distance from their values at start to the rear setting, each with
        /// its own 0..1 time. SmoothStep clamps the time, so a finished channel holds its target
        /// while the others continue.
        /// </summary>
        private IEnumerator BackToDefaultAnimation()
        {
            _backToDefaultAnimationRunning = true;
            var animTime_Yaw = (float)0;
            var animTime_Pitch = (float)0;
            var animTime_Distance = (float)0;
            var animTime_Offset2 = (float)0;

            var startYaw = cam.yawAngle;
            var startPitch = cam.pitchAngle;
            var startDistance = cam.distance;


            var offset = cam.targetOffset_2;
            var startOffset = cam.targetOffset_2;

            while (_backToDefaultAnimationRunning)
            {
                dt = Time.deltaTime;
                if (animTime_Yaw <= 1)
                {
                    animTime_Yaw += dt * goBackYaw;
                    cam.yawAngle = Mathf.SmoothStep(startYaw, setting.YawAngle, animTime_Yaw);
                }

                if (animTime_Pitch <= 1)
                {
                    animTime_Pitch += dt * goBackPitch;
                    cam.pitchAngle = Mathf.SmoothStep(startPitch, setting.PitchAngle, animTime_Pitch);
                }

                if (animTime_Distance <= 1)
                {
                    animTime_Distance += dt * goBackDistance;
                    cam.distance = Mathf.SmoothStep(startDistance, setting.Distance, animTime_Distance);
                }

                // The offset is blended only while it is non-zero, at the sum of goBackOffset and
                // the intro's offset speed. For example, 4 + 1 at 60 fps adds about 0.083 per
                // frame and is done in 12 frames.
                if (cam.targetOffset_2 != Vector3.zero)
                {
                    animTime_Offset2 += dt * goBackOffset;
                    animTime_Offset2 += dt * introAnim.targetOffsetSpeed;
                    offset.x = Mathf.SmoothStep(startOffset.x, 0, animTime_Offset2);
                    offset.y = Mathf.SmoothStep(startOffset.y, 0, animTime_Offset2);
                    offset.z = Mathf.SmoothStep(startOffset.z, 0, animTime_Offset2);

                    cam.targetOffset_2 = offset;
                }

                // Once every channel reaches 1, the Finish method clears the running flag, resets
                // the camera to the rear position and stops this coroutine.
                if ((animTime_Offset2 >= 1 || cam.targetOffset_2 == Vector3.zero) && animTime_Distance >= 1 && animTime_Yaw >= 1 && animTime_Pitch >= 1)
                {
                    FinishBackToDefaultAnimation();
                }

                // While the game is paused, each pass waits one extra frame.
                if (GameManager.Instance.IsPaused)
                {
                    yield return new WaitForEndOfFrame();
                }
                yield return new WaitForEndOfFrame();
                // After every frame the obstacle check and the default dampening are reapplied, so
                // they hold while the blend continues.
                EnableObstaclesCheck = true;
                if (cam != null)
                {
                    cam.targetPositionDampening = defaultPositionDampening;
                }
            }
        }

        /// <summary>
        /// Blends each enabled channel from the animation's start value to the rear setting at its
        /// own speed. A channel that is off has its time set to 2, which passes the over-1 end test
        /// at once.
        /// </summary>
        private IEnumerator IntroCameraAnimationCor()
        {
            // Obstacle checking stays off for the length of the intro. FinishIntroCameraAnimation
            // turns it back on.
            _obstaclesCheck = CameraSettingsManager.Instance.CarCamera.gameObject.GetComponent<ObstaclesCheck>();
            EnableObstaclesCheck = false;

            _introCameraAnimationRunning = true;
            OnIntroCameraAnimationStarted();

            var animTime_Yaw = (float)0;
            var animTime_Pitch = (float)0;
            var animTime_Distance = (float)0;
            var animTime_Offset = (float)0;

            // A low dampening keeps the camera close to the animated pose. While the offset
            // animates, the dampening is eased back toward the default.
            cam.targetPositionDampening = 0.5f;
            cam.distanceMax = 200;
            cam.distanceMin = 0;
            var offset = introAnim.targetOffsetStart.Position;
            var startOffset = introAnim.targetOffsetStart.Position;
            while (_introCameraAnimationRunning)
            {
                // While paused or with a time scale of zero, the loop polls every 0.2 s of real
                // time without advancing any channel.
                if (GameManager.Instance.IsPaused || Time.timeScale == 0)
                {
                    yield return new WaitForSecondsRealtime(0.2f);
                }
                else
                {
                    yield return new WaitForEndOfFrame();

                    dt = Time.deltaTime;
                    if (introAnim.yawAnimEnable)
                    {
                        // Worked example: a speed of 0.5 at 60 fps adds about 0.0083 per frame, so
                        // the yaw reaches the rear setting after about two seconds.
                        animTime_Yaw += dt * introAnim.yawSpeed;
                        cam.yawAngle = Mathf.SmoothStep(introAnim.yawAngleStart, setting.YawAngle, animTime_Yaw);
                    }
                    else
                    {
                        animTime_Yaw = 2;
                    }

                    if (introAnim.pitchAnimEnable)
                    {
                        animTime_Pitch += dt * introAnim.pitchSpeed;
                       cam.pitchAngle = Mathf.SmoothStep(introAnim.pitchAngleStart, setting.PitchAngle, animTime_Pitch);
                    }
                    else
                    {
                        animTime_Pitch = 2;
                    }

                    if (introAnim.distanceAnimEnable)
                    {
                        animTime_Distance += dt * introAnim.distanceSpeed;
                        cam.distance = Mathf.SmoothStep(introAnim.distanceStart, setting.Distance, animTime_Distance);
                    }
                    else
                    {
                        animTime_Distance = 2;
                    }

                    if (introAnim.targetOffsetAnimEnable)
                    {
                        animTime_Offset += dt * introAnim.targetOffsetSpeed;
                        offset.x = Mathf.SmoothStep(startOffset.x, 0, animTime_Offset);
                        offset.y = Mathf.SmoothStep(startOffset.y, 0, animTime_Offset);
                        offset.z = Mathf.SmoothStep(startOffset.z, 0, animTime_Offset);

                        cam.targetOffset_2 = offset;
                        cam.targetPositionDampening = Mathf.SmoothStep(cam.targetPositionDampening, defaultPositionDampening, (dt * 0.2f));
                    }
                    else
                    {
                        animTime_Offset = 2;
                    }

                    // When all four times pass 1, a 0.1 s real-time pause holds the final pose
                    // before the animation is ended.
                    if (animTime_Offset > 1 && animTime_Distance > 1 && animTime_Yaw > 1 && animTime_Pitch > 1)
                    {
                        yield return new WaitForSecondsRealtime(0.1f);
                        FinishIntroCameraAnimation();
                    }
                }
            }
        }


        bool isInRange(float val, float min = 0.2f, float max = 1f)
        {
            return val > min && val < max;
        }

        private void FinishBackToDefaultAnimation()
        {
            if (_backToDefaultAnimationRunning)
            {
                _backToDefaultAnimationRunning = false;
                ResetCamera();
                StopCoroutine("BackToDefaultAnimation");
                EnableObstaclesCheck = true;
            }
        }

        private void ResetCamera()
        {
            CameraSettingsManager.Instance.SetOutsideCameraPosition(RelativeCameraPosition.Back);
        }

        /// <summary>
        /// Runs once per intro. It raises the finished event, snaps to the rear position only when
        /// the yaw rounds to 0, restores the obstacle check and dampening, and returns distanceMax
        /// to the vehicle's outside limit.
        /// </summary>
        private void FinishIntroCameraAnimation()
        {
            if (_introCameraAnimationRunning == true)
            {
                _introCameraAnimationRunning = false;
                StopCoroutine("IntroCameraAnimationCor");
                OnIntroCameraAnimationFinished();
                if (Mathf.RoundToInt(cam.yawAngle) == 0)
                {
                    ResetCamera();
                }
                EnableObstaclesCheck = true;
                if (cam != null)
                {
                    cam.targetPositionDampening = defaultPositionDampening;
                }
                cam.distanceMax = VehicleSettingsManager.Instance.CurrentVehicleSettings.CameraSettings.OutsideMaxDistance;
            }
        }

        /// <summary>
        /// When the intro is already running or no animation was loaded, the camera is set straight
        /// to the rear position instead.
        /// </summary>
        private void StartIntroCameraAnimation()
        {
            if (_introCameraAnimationRunning == false && introAnim != null)
            {
                StartCoroutine("IntroCameraAnimationCor");
            }
            else
            {
                CameraSettingsManager.Instance.SetCameraPosition(RelativeCameraPosition.Back);
            }
        }
        
        private void GameManager_Instance_GameRestart()
        {
            StopAllAnimations();
        }

        /// <summary>
        /// Points the camera at the sensor centre, then loads the named animation only if it
        /// appears in the resource list. Otherwise a warning is logged and introAnim stays null.
        /// </summary>
        private void LoadAnimData(string anim)
        {
            if (IntroCameraAnimDataManager.Instance == null) return;
            CameraSettingsManager.Instance.CarCamera.target = CameraSettingsManager.Instance.SelectCameraTarget(VehicleSettings.CameraTarget.SensorCenter);
            introAnim = null;
            var data = IntroCameraAnimDataManager.Instance;
            var animNames = data.GetAnimList();
            var found = false;
            foreach (var animName in animNames)
            {
                if (animName == anim)
                {
                    found = true;
                }
            }

            if (found == false)
            {
                Debug.LogWarning(anim + "  is Missing   <<<<<<<<<<<<<<<<<   Intro camera animation saved in level: " + GameSettings.Instance.loadedLevelSettings.LevelName + "    doesn't exist !! >>>>>>>>>>>>>>>>> ");
            }
            else
            {
                introAnim = IntroCameraAnimDataManager.Instance.LoadAnim(anim);
                // With overwriting enabled, each non-zero level value replaces the start value
                // from the file. A zero in the level settings keeps the file's value.
                if (GameManager.Instance.CurrentLevelSettings.EnableOverwriteCameraAnimData)
                {
                    if (GameManager.Instance.CurrentLevelSettings.YawAngleStart != 0)
                        introAnim.yawAngleStart = GameManager.Instance.CurrentLevelSettings.YawAngleStart;
                    if (GameManager.Instance.CurrentLevelSettings.PitchAngleStart != 0)
                        introAnim.pitchAngleStart = GameManager.Instance.CurrentLevelSettings.PitchAngleStart;
                    if (GameManager.Instance.CurrentLevelSettings.DistanceStart != 0)
                        introAnim.distanceStart = GameManager.Instance.CurrentLevelSettings.DistanceStart;
                    if (GameManager.Instance.CurrentLevelSettings.TargetOffsetStart.Position != Vector3.zero)
                        introAnim.targetOffsetStart.Position = GameManager.Instance.CurrentLevelSettings.TargetOffsetStart.Position;
                }
            }
        }

        /// <summary>
        /// Waits until the camera has a target, then poses it at the animation's start for each
        /// enabled channel. Disabled channels take yaw 0, the rear pitch and distance, and no
        /// offset. SetInPlaceImmediately then applies the pose without a blend.
        /// </summary>
        private IEnumerator LoadAnimation()
        {
            _loadingAnimation = true;
            while (cam.target == null)
            {
                yield return new WaitForEndOfFrame();
            }
            cam.distanceMax = 200;
            cam.distanceMin = 0;
            if (introAnim.yawAnimEnable)
            {
                cam.yawAngle = introAnim.yawAngleStart;
            }
            else
            {
                cam.yawAngle = 0;
            }
            if (introAnim.pitchAnimEnable)
            {
                cam.pitchAngle = introAnim.pitchAngleStart;
            }
            else
            {
                cam.pitchAngle = setting.PitchAngle;
            }
            if (introAnim.distanceAnimEnable)
            {
                cam.SetDistance(introAnim.distanceStart);
            }
            else
            {
                cam.SetDistance(setting.Distance);
            }
            if (introAnim.targetOffsetAnimEnable)
            {
                cam.targetOffset_2 = introAnim.targetOffsetStart.Position;
            }
            else
            {
                cam.targetOffset_2 = Vector3.zero;
            }
            cam.SetInPlaceImmediately();
            _loadingAnimation = false;
        }
    }
}
