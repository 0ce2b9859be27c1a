/*
 * Drives one garage car. It slides the car between a hidden and a shown local position while the
 * wheels roll, moves the shared garage camera to the car's anchor when shown, and applies the
 * stored body color. Awake places the car at the hidden spot, caches the wheel start rotations,
 * precomputes the shown ones and looks up the GarageCamera object. Show and Hide each stop both
 * slide coroutines before starting their own. The color id lives in serializableParameters; 0
 * means defaultColor, and other ids are read from GarageColorsList.
 */
using System.Collections;
using Debug = UnityEngine.Debug;
using UnityEngine;

namespace Garage
{
    public class GarageVehicle : MonoBehaviour
    {
        public VehicleType vehicleType;
        public Material bodyworkGarage;
        public Material bodyworkGameplay;
        public float cameraZPos;
        public Color defaultColor;
        public GameObject CameraPosition;
        public Transform cameraTrans;
        public Transform cameraAnchor;
        public Transform[] wheels;
        public Quaternion[] startRotations;
        public Quaternion[] shownRotations;
        public Quaternion[] tempRotations;

        public int wheelsAnimDir = 1;

        public float carHiddenZ;
        public float carShownZ;
        public float carHiddenX;
        public float carShowX;
        Vector3 hiddenPosition;
        Vector3 shownPosition;
        Vector3 startPosition;
        Vector3 targetPosition;

        /// <summary>
        /// Reads 0 and ignores writes while serializableParameters is null.
        /// </summary>
        public int CurrentColorID
        {
            get
            {
                if (serializableParameters != null)
                    return serializableParameters.currentColorID;

                return 0;
            }
            set
            {
                if (serializableParameters == null)
                    return;
                serializableParameters.currentColorID = value;

                // Id 0 is the vehicle's own default; GarageColorsList rewrites its slot 0 to the
                // same value when the vehicle changes.
                if (serializableParameters.currentColorID == 0)
                {
                    if (bodyworkGarage)
                    {
                        bodyworkGarage.color = defaultColor;
                    }
                    if (bodyworkGameplay)
                    {
                        bodyworkGameplay.color = defaultColor;
                    }
                }
                else
                {
                    if (bodyworkGarage)
                    {
                        bodyworkGarage.color = GarageColorsList.Instance.GetColor(serializableParameters.currentColorID);
                    }
                    if (bodyworkGameplay)
                    {
                        bodyworkGameplay.color = defaultColor;
                    }
                }
            }
        }

        public float MaxWidth { get; private set; }
        public GarageVehicleSerializableParameters serializableParameters;

        /// <summary>
        /// Each Awake overwrites this, so with several vehicles it holds the last one woken.
        /// </summary>
        public static GarageVehicle _instance;
        private void Awake()
        {

            shownPosition = new Vector3(carShowX, transform.localPosition.y, carShownZ);
            hiddenPosition = new Vector3(carHiddenX, transform.localPosition.y, carHiddenZ);
            // Every car starts hidden, so startPosition equals hiddenPosition.
            transform.localPosition = hiddenPosition;

            startPosition = transform.localPosition;

            CalculateMaxWidth();


            CameraPosition = GameObject.Find("GarageCamera");
            // A scene object named GarageCamera must exist, or this line throws.
            cameraTrans = CameraPosition.transform;

            startRotations = new Quaternion[wheels.Length];
            shownRotations = new Quaternion[wheels.Length];
            tempRotations = new Quaternion[wheels.Length];
            for (int i = 0; i < startRotations.Length; i++)
            {
                startRotations[i] = wheels[i].localRotation;
                // The shown wheel pose adds 170 degrees about local x, negated when wheelsAnimDir
                // is -1, so the wheels turn during the slide.
                shownRotations[i] = Quaternion.Euler(wheels[i].localRotation.eulerAngles + new Vector3(170 * wheelsAnimDir, 0, 0));
            }
            _instance = this;
        }

        void Start()
        {
        }

        IEnumerator ShowAnim()
        {
            float animProgress = 0;
            Vector3 startPos = transform.localPosition;
            // Start values are captured, so a show started mid-hide continues from the current
            // pose.
            Quaternion startCamRot = cameraTrans.rotation;
            Vector3 startCamPos = cameraTrans.position;
            for (int i = 0; i < wheels.Length; i++)
            {
                tempRotations[i] = wheels[i].localRotation;
            }

            while (animProgress < 1)
            {
                // Steps follow a sine of progress, and the 0.001 floor moves it off 0; with
                // fixedDeltaTime 0.02 the step at progress 0.5 is 0.061, times 0.75, about 0.046,
                // added once per rendered frame.
                float delta = (Time.fixedDeltaTime*3) * Mathf.Sin(animProgress * Mathf.PI)+0.001f;
                delta *= (1-animProgress/2);
                animProgress += delta;

                // The last step can push progress past 1; Lerp clamps it, and the assignment after
                // the loop sets the exact target.
                transform.localPosition = Vector3.Lerp(startPos, targetPosition, animProgress);
                // The camera moves in world space to cameraAnchor, which must be set for this to
                // run.
                cameraTrans.position = Vector3.Lerp(startCamPos, cameraAnchor.position, animProgress);
                cameraTrans.rotation = Quaternion.Lerp(startCamRot, cameraAnchor.rotation, animProgress);
                for (int i = 0; i < wheels.Length; i++)
                {
                    wheels[i].localRotation = Quaternion.Lerp(tempRotations[i], shownRotations[i], animProgress);
                }

                yield return null;
            }
            transform.localPosition = targetPosition;
            yield return null;
        }

        IEnumerator HideAnim()
        {
            float animProgress = 0;
            Vector3 startPos = transform.localPosition;
            for (int i = 0; i < wheels.Length; i++)
            {
                tempRotations[i] = wheels[i].localRotation;
            }

            while (animProgress < 1)
            {
                // Same easing as ShowAnim without the halving factor, and the camera is left where
                // it is.
                float delta = Time.fixedDeltaTime*3 * Mathf.Sin(animProgress * Mathf.PI) + 0.001f;
                animProgress += delta;

                transform.localPosition = Vector3.Lerp(startPos, targetPosition, animProgress);
                for (int i = 0; i < wheels.Length; i++)
                {
                    wheels[i].localRotation = Quaternion.Lerp(tempRotations[i], startRotations[i], animProgress);
                }

                yield return null;
            }
            transform.localPosition = targetPosition;
            yield return null;
        }

        void StartShowAnim()
        {
            // Stopping by name works because both coroutines are started by name.
            StopCoroutine("ShowAnim");
            StopCoroutine("HideAnim");
            targetPosition = shownPosition;
            StartCoroutine("ShowAnim");
        }

        private void StartHideAnim()
        {
            StopCoroutine("HideAnim");
            StopCoroutine("ShowAnim");
            targetPosition = hiddenPosition;
            StartCoroutine("HideAnim");
        }

        public void Show()
        {
            StartShowAnim();
            // The self-assignment runs the setter again, repainting the materials from the stored
            // id.
            CurrentColorID = CurrentColorID;
        }

        void ChangePosition()
        {
            // Moves the object named Camera to cameraAnchor's x and y + 5, or startPosition's when
            // there is no anchor, keeping its z.
            CameraPosition = GameObject.Find("Camera");
            GameObjectAnimation cameraAnim = CameraPosition.GetComponent<GameObjectAnimation>();
            cameraAnim.Stop();
            cameraAnim.animationData[(int)AnimationData.AnimationType.Move].positionFrom = CameraPosition.transform.localPosition;
            cameraAnim.animationData[(int)AnimationData.AnimationType.Move].positionTo = CameraPosition.transform.localPosition;

            if (cameraAnchor == null)
            {
                cameraAnim.animationData[(int)AnimationData.AnimationType.Move].positionTo.x = startPosition.x;
                cameraAnim.animationData[(int)AnimationData.AnimationType.Move].positionTo.y = startPosition.y + 5;
            }
            else
            {
                cameraAnim.animationData[(int)AnimationData.AnimationType.Move].positionTo.x = cameraAnchor.localPosition.x;
                cameraAnim.animationData[(int)AnimationData.AnimationType.Move].positionTo.y = cameraAnchor.localPosition.y + 5;
            }
            cameraAnim.Play();
        }
        public void Hide()
        {
            StartHideAnim();
        }

        void CalculateMaxWidth()
        {
            float max = 0;
            foreach (MeshFilter mf in GetComponentsInChildren<MeshFilter>())
            {
                // Takes the largest half-extent of the child mesh on any axis, from the mesh's
                // local bounds, so no transform scale is applied.
                float curMax = Mathf.Max(new float[3] { mf.sharedMesh.bounds.extents.x, mf.sharedMesh.bounds.extents.y, mf.sharedMesh.bounds.extents.z });
                if (curMax > max)
                {
                    max = curMax;
                }
            }
            MaxWidth = max;
        }        
    }
}
