/*
 * Level element that the vehicle visits by entering its box trigger, which reports the visit to a
 * points-of-interest manager together with a time bonus. Setting IsVisited to a new value fades
 * the visual's alpha, to zero when visited or back to the configured alpha otherwise. It also
 * reports plus the bonus on a visit and minus it on an unvisit. Awake sizes the visual from the
 * collider and registers with the manager; OnDestroy deregisters. The collider centre, the
 * collider size and the bonus round-trip through the element parameter dictionary as float arrays
 * and a float.
 */
using UnityEngine;
using System.Collections;

namespace ParkingGame.Levels
{
    public class PointOfInterest : LevelElement
    {
        public float timeBonus = 30f;

        private bool isVisited;
        public bool IsVisited
        {
            get
            {
                return isVisited;
            }
            set
            {
                // Only real changes act, so assigning the same value twice never reports the bonus
                // twice.
                if (isVisited != value)
                {
                    isVisited = value;
                    SetVisuals();
                    if (PointsOfInterestManager.Instance != null)
                        PointsOfInterestManager.Instance.PointVisited(this, timeBonus * (value ? 1 : -1));
                }
            }
        }
        BoxCollider collider;

        public GameObject visualGameObject;
        public Renderer visualRenderer;

        public Color visualsColor;
        public string materialColorPropertyName;
        public float colorChangeSpeed;

        public float visualToCollidrScaleFactor;

        protected override void Awake()
        {
            base.Awake();
            collider = GetComponent<BoxCollider>();
            // Example: a collider size of (2, 1, 4) with a factor of 0.5 gives a visual scale of
            // (1, 0.5, 2).
            visualGameObject.transform.localScale = collider.size * visualToCollidrScaleFactor;
            visualRenderer.material.SetColor(materialColorPropertyName, visualsColor);
            // Sets the field rather than the property, so the initial state starts the fade but
            // reports nothing to the manager.
            isVisited = false;
            SetVisuals();

            if (PointsOfInterestManager.Instance != null)
                PointsOfInterestManager.Instance.RegisterPoint(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (PointsOfInterestManager.Instance != null)
                PointsOfInterestManager.Instance.DeregisterPoint(this);
        }

        protected override void ElementParametersSaving()
        {
            base.ElementParametersSaving();

            if (elementParameters == null)
                elementParameters = new System.Collections.Generic.Dictionary<object, object>();

            if (collider == null)
                collider = GetComponent<BoxCollider>();

            elementParameters["boxCenter"] = new float[] { collider.center.x, collider.center.y, collider.center.z };
            elementParameters["boxSize"] = new float[] { collider.size.x, collider.size.y, collider.size.z };
            elementParameters["timeBonus"] = timeBonus;
        }

        protected override void ElementParametersLoaded()
        {
            base.ElementParametersLoaded();
            if (elementParameters != null)
            {
                if (collider == null)
                    collider = GetComponent<BoxCollider>();

                // Expects the dictionary filled as ElementParametersSaving writes it:
                // three-element float arrays under both box keys and a float under timeBonus.
                float[] vec = (float[])elementParameters["boxCenter"];
                Vector3 center = new Vector3(vec[0], vec[1], vec[2]);
                collider.center = center;

                vec = (float[])elementParameters["boxSize"];
                Vector3 size = new Vector3(vec[0], vec[1], vec[2]);
                collider.size = size;

                timeBonus = (float)elementParameters["timeBonus"];
            }
        }

        public override void ResetObjectState()
        {
            // Resets without going through IsVisited, so no negative bonus is reported.
            isVisited = false;
            SetVisuals();
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only the first entry by a Vehicle-layer collider counts; later entries are ignored
            // until a reset.
            if (other.gameObject.layer == LayerMask.NameToLayer("Vehicle") && !isVisited)
                IsVisited = true;
        }

        private void SetVisuals()
        {
            float alpha = IsVisited ? 0f : visualsColor.a;
            // Stopping the running fade first keeps two coroutines from writing alpha at once.
            if (activeCourtine != null)
                StopCoroutine(activeCourtine);
            activeCourtine = AnimateMaterialAplha(alpha);
            StartCoroutine(activeCourtine);
        }

        IEnumerator activeCourtine;

        IEnumerator AnimateMaterialAplha(float alpha)
        {
            Color currentColor = visualRenderer.material.GetColor(materialColorPropertyName);
            // The direction is fixed once and clamping at the target prevents overshoot, so
            // Approximately eventually holds. Unscaled time keeps the fade running while the time
            // scale is zero.
            float sign = Mathf.Sign(alpha - currentColor.a);
            while (!Mathf.Approximately(currentColor.a, alpha))
            {
                currentColor.a += Time.unscaledDeltaTime * colorChangeSpeed * sign;
                if (sign > 0)
                    currentColor.a = Mathf.Clamp(currentColor.a, 0, alpha);
                else
                    currentColor.a = Mathf.Clamp(currentColor.a, alpha, 1);

                visualRenderer.material.SetColor(materialColorPropertyName, currentColor);

                yield return new WaitForEndOfFrame();
            }
            activeCourtine = null;
        }
    }
}
