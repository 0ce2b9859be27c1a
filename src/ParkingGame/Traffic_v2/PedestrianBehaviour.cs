/*
 * PedestrianBehaviour walks a pedestrian through TrafficLineGroup point lists. Each frame it
 * steers toward the next point, stops for obstacles found by a periodic sphere cast, and reaches
 * each point by a squared-distance check. It moves into a following group when the current one
 * ends, and waits at restricted crossings. It keeps each group's ObjectsOnGroup count in step on
 * init, group changes, disabling and time rewind. A crash switches the body to ragdoll physics and
 * stops all further updates. Pedestrians stuck at a dead end are returned to PedestrianManager
 * after staying unseen for more than 3 seconds.
 */
using System;
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    [SelectionBase]
    public class PedestrianBehaviour : MonoBehaviour
    {
        public LayerMask detectionLayers;
        public LayerMask otherCrashLayer;
        public LayerMask playerCrashLayer;
        public float maxMoveSpeed = 2f;

        #region props

        public Vector3 PedestrianPosition { get; set; }

        public Transform PedestrianTransform { get; private set; }

        public bool Visible { get; private set; }

        public Vector3 Forward { get; private set; }

        public float Velocity { get; set; }

        public TrafficPointData CurrentPoint { get; set; }

        public TrafficPointData NextPoint { get; set; }

        public TrafficLineGroup CurrentGroup { get; set; }

        public GameObject DetectedObstacle { get; set; }

        public PedestrianBehaviour DetectedPedestrian { get; set; }

        public bool Initialized { get; set; }

        public int NextGroup { get; set; }

        public float InvisibleStartTime { get; set; }

        public Rigidbody PedestrianRigidbody { get; set; }

        public Animator Controller { get; private set; }

        public bool Crashed { get; set; }

        #endregion

        private Rigidbody[] _ragdollBodies;
        private Collider[] _ragdollColliders;
        private Collider _mainCollider;
        private Renderer _renderer;
        /// <summary>
        /// _framesCount and _framesPerRaycast limit the obstacle sphere cast to one frame in three.
        /// </summary>
        private int _framesCount;
        private int _framesPerRaycast = 3;
        private Vector3 _forwardSmoothVelocity;
        private float _smoothVelocity;
        private Vector3 _targetForward;

        /// <summary>
        /// This is compared against the full path hash of the animator's current state on layer 0.
        /// </summary>
        private static int IdleState = Animator.StringToHash("Base.Idle");

        private RaycastHit _hit = new RaycastHit();

        private void Awake()
        {
            PedestrianTransform = transform;
            Controller = GetComponent<Animator>();
            PedestrianRigidbody = GetComponent<Rigidbody>();
            _ragdollBodies = GetComponentsInChildren<Rigidbody>();
            _ragdollColliders = GetComponentsInChildren<Collider>();
            _mainCollider = GetComponent<Collider>();
            _renderer = GetComponentInChildren<Renderer>();
            // A random start offset spreads pedestrians' sphere casts across frames. For example,
            // a start of 1 casts on counts 3, 6 and so on.
            _framesCount = UnityEngine.Random.Range(0, _framesPerRaycast);
            if (CrashHandling.Instance != null)
            {
                CrashHandling.Instance.ShouldGameEnd += EnableRagdollOnFinish;
            }
        }

        /// <summary>
        /// Places the pedestrian on a spawn point and joins that point's group. data.groupId must
        /// index PedestrianManager.TrafficGroups.
        /// </summary>
        public void Init(TrafficPointData data)
        {
            PedestrianPosition = data.cachedGlobalPosition;
            PedestrianTransform.position = data.cachedGlobalPosition;
            PedestrianTransform.eulerAngles = data.cachedGlobalRotation;
            CurrentPoint = data;
            CurrentGroup = PedestrianManager.Instance.TrafficGroups[data.groupId];
            // -1 means no following group has been chosen yet.
            NextGroup = -1;
            GetNextPoint();
            CurrentGroup.ObjectsOnGroup++;

            // Forward is set directly so the first frames do not smooth in from a stale direction.
            if (NextPoint != null)
            {
                Forward = _targetForward = (NextPoint.cachedGlobalPosition - CurrentPoint.cachedGlobalPosition).normalized;
            }

            Velocity = 0;
            Crashed = false;
            SetRagdoll();
            Initialized = true;
        }

        /// <summary>
        /// Once crash handling ends the game, the body is reapplied from each pedestrian's Crashed
        /// flag.
        /// </summary>
        private void EnableRagdollOnFinish(CrashHandling.CrashHandlingResult crashResult)
        {
            if (crashResult == CrashHandling.CrashHandlingResult.EndGame)
            {
                SetRagdoll();
            }
        }

        /// <summary>
        /// Switches between animated and ragdoll states from Crashed. When crashed, the animator is
        /// turned off, bodies become non-kinematic and child colliders are enabled.
        /// GetComponentsInChildren also returns the root's own Rigidbody and Collider. The main
        /// collider is therefore set after the loop so it ends up opposite to the child colliders.
        /// </summary>
        private void SetRagdoll()
        {
            if (Controller != null)
            {
                Controller.enabled = !Crashed;
            }

            if (_ragdollBodies != null)
            {
                for (int i = 0; i < _ragdollBodies.Length; i++)
                {
                    _ragdollBodies[i].isKinematic = !Crashed;
                }
            }

            if (PedestrianRigidbody != null)
            {
                PedestrianRigidbody.isKinematic = !Crashed;
            }

            if (_ragdollColliders != null)
            {
                for (int i = 0; i < _ragdollColliders.Length; i++)
                {
                    _ragdollColliders[i].enabled = Crashed;
                }
            }

            if (_mainCollider != null)
            {
                _mainCollider.enabled = !Crashed;
            }
        }

        /// <summary>
        /// This pairs with OnStartTimeRewind. It restores the group count and rebuilds cached
        /// position and heading from the rewound transform.
        /// </summary>
        public void InitAfterTimeRewind()
        {
            PedestrianPosition = PedestrianTransform.position;
            Forward = PedestrianTransform.forward;
            if (CurrentGroup != null)
            {
                CurrentGroup.ObjectsOnGroup++;
            }

            SetRagdoll();
        }

        public void OnStartTimeRewind()
        {
            if (CurrentGroup != null)
            {
                CurrentGroup.ObjectsOnGroup--;
            }
        }

        /// <summary>
        /// CurrentGroup must be set, which Init ensures.
        /// </summary>
        public void DisablePedestrian()
        {
            Initialized = false;
            CurrentGroup.ObjectsOnGroup--;
        }

        private void Update()
        {
            // Visibility and InvisibleStartTime are updated even while paused. ElapsedTime minus
            // InvisibleStartTime therefore measures how long the pedestrian has been unseen.
            Visible = _renderer.isVisible;

            if (Visible)
            {
                InvisibleStartTime = GameManager.Instance.ElapsedTime;
            }

            // Updates are skipped while rewinding, before the game starts (except during the
            // end-game animation) and after a crash.
            if ((GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding && Initialized) ||
                (!GameManager.Instance.IsGameStarted && GameManager.Instance.GameState != GameState.EndGameAnimation) ||
                Crashed
            ) return;

            if (NextPoint != null)
            {
                _targetForward = (NextPoint.cachedGlobalPosition - CurrentPoint.cachedGlobalPosition).normalized;
            }

            Forward = Vector3.SmoothDamp(Forward, _targetForward, ref _forwardSmoothVelocity, 0.2f);

            // Assigning a zero vector to transform.forward would fail to give a direction, so that
            // case is skipped.
            if (Forward != Vector3.zero)
                PedestrianTransform.forward = Forward;

            GetNearObjects();

            UpdateVelocity();

            UpdatePosition();

            TriggerIddleInterrupter();
        }

        private void UpdateVelocity()
        {
            // Speed eases toward 1 over about a second, but drops to 0 at once when blocked or
            // when no next point exists.
            if (NextPoint != null && DetectedObstacle == null)
            {
                Velocity = Mathf.SmoothDamp(Velocity, 1, ref _smoothVelocity, 1);
            }
            else
            {
                Velocity = 0;
            }

            // The same 0.8 threshold gates actual movement, so the walk animation and motion start
            // together.
            Controller.SetBool("Move", Velocity > 0.8f);
        }

        private void UpdatePosition()
        {
            // The step per Update is Forward × fixedDeltaTime × maxMoveSpeed. For example, a 0.02
            // step with speed 2 moves 0.04 units per frame.
            PedestrianRigidbody.position += (Velocity <= 0.8f)
                ? Vector3.zero
                : Forward * Time.fixedDeltaTime * maxMoveSpeed;
            PedestrianPosition = PedestrianTransform.position;
            // A squared distance under 1 means the pedestrian is within one unit of the point.
            if (NextPoint != null && Vector3.SqrMagnitude(PedestrianPosition - NextPoint.cachedGlobalPosition) < 1)
            {
                CurrentPoint = NextPoint;
                NextPoint = null;

                GetNextPoint();
            }
            else if (NextPoint == null)
            {
                GetNextPoint();
            }
        }

        /// <summary>
        /// Advances within the group, or else tries to move into a following group, or else handles
        /// a dead end. While a crossing blocks the move, NextPoint stays null. UpdatePosition then
        /// calls this again every frame.
        /// </summary>
        private void GetNextPoint()
        {
            // This assumes pointId equals the point's index in its group's list.
            if (CurrentGroup.points.Count > CurrentPoint.pointId + 1)
            {
                NextPoint = CurrentGroup.points[CurrentPoint.pointId + 1];
            }
            else if (CurrentGroup.NextGroups.Count > 0)
            {
                // The choice is kept across blocked attempts so the pedestrian keeps waiting for
                // the same group.
                if (NextGroup == -1)
                    NextGroup = UnityEngine.Random.Range(0, CurrentGroup.NextGroups.Count);
                
                TrafficLineGroup nextGroup = CurrentGroup.NextGroups[NextGroup].group;
                // The move is blocked at a crossing that exists, is not always green and has a
                // restricted connection type. Moves between pavement and connector are exempt, and
                // so are connector-to-connector moves while the incoming side's light is green.
                // Any other move waits.
                if (CurrentGroup.crossing != null
                    && !CurrentGroup.crossing.AllwaysGreen
                    && CurrentGroup.crossing.pavementConnectionType != PavementConnectionType.NoRestrictions
                    && CurrentGroup.crossing.pavementConnectionType != PavementConnectionType.Simple
                    && !(CurrentGroup.pointType == PointType.Pavement && nextGroup.pointType == PointType.PavementConnector)
                    && !(CurrentGroup.pointType == PointType.PavementConnector && nextGroup.pointType == PointType.Pavement)
                    && !(CurrentGroup.pointType == PointType.PavementConnector && nextGroup.pointType == PointType.PavementConnector
                        && (CurrentGroup.crossing.AllwaysGreen || CurrentGroup.crossing.lightsStates[(int)CurrentGroup.incomingSide] == (int)TrafficCrossing.LightState.Green))
                    )
                {
                    return;
                }

                // The group counts move with the pedestrian, and the choice is reset for the next
                // junction.
                NextGroup = -1;
                CurrentGroup.ObjectsOnGroup--;
                CurrentGroup = nextGroup;
                CurrentGroup.ObjectsOnGroup++;
                NextPoint = CurrentGroup.points[0];
            }
            else
            {
                // At a dead end, the pedestrian is removed only after more than 3 seconds unseen,
                // so it never vanishes in view.
                if (!Visible && (GameManager.Instance.ElapsedTime - InvisibleStartTime) > 3)
                {
                    PedestrianManager.Instance.DisablePedestrian(this, true);
                }
            }
        }

        private void TriggerIddleInterrupter()
        {
            // Idle reactions play only from the idle state. Fear takes priority when the detected
            // pedestrian has crashed. Otherwise Phone and LookAway each have roughly a 1-in-1000
            // chance per frame.
            if (Controller.GetCurrentAnimatorStateInfo(0).fullPathHash == IdleState)
            {
                if (DetectedPedestrian != null && DetectedPedestrian.Crashed)
                {
                    Controller.SetTrigger("Fear");
                }
                else if (UnityEngine.Random.Range(0, 1000) < 1)
                {
                    Controller.SetTrigger("Phone");
                }
                else if (UnityEngine.Random.Range(0, 1000) < 1)
                {
                    Controller.SetTrigger("LookAway");
                }
            }
        }

        private void GetNearObjects()
        {
            _framesCount++;
            if (_framesCount % _framesPerRaycast == 0)
            {
                // Sweeps a sphere of radius 1 up to 5 units ahead, trigger colliders included. The
                // result persists until the next cast.
                if (Physics.SphereCast(PedestrianPosition, 1f, Forward, out _hit, 5, detectionLayers, QueryTriggerInteraction.Collide))
                {
                    DetectedObstacle = _hit.transform.gameObject;
                    // This is null when the obstacle is not part of a pedestrian.
                    DetectedPedestrian = _hit.transform.GetComponentInParent<PedestrianBehaviour>();
                }
                else
                {
                    DetectedObstacle = null;
                    DetectedPedestrian = null;
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Each branch checks whether the collider's layer bit is set in the mask. A hit from
            // another crash layer turns on the ragdoll at once.
            if ((otherCrashLayer.value & (1 << other.gameObject.layer)) != 0 && !Crashed)
            {
                Crashed = true;
                SetRagdoll();
            }
            else if ((playerCrashLayer.value & (1 << other.gameObject.layer)) != 0 && !Crashed)
            {
                // A player hit only flags the crash and reports it. The ragdoll follows through
                // EnableRagdollOnFinish if the result is EndGame.
                Crashed = true;
                GameManager.Instance.CallCrashHandling(CrashHandling.CrashContext.CruelCrash);
            }
        }
    }
}
