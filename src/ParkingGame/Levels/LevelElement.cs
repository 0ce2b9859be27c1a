/*
 * A placeable level object that converts its transform and a parameter dictionary into a
 * LevelElementSerializable and restores itself from one. Reading ElementSerializable builds a new
 * snapshot, stores the disabled performance class and calls the ElementParametersSaving hook so
 * subclasses can add entries. Assigning it keeps the value as the reset baseline, applies its
 * transform and parameters, and calls ElementParametersLoaded. Awake caches child colliders and
 * animation states and registers with LevelElementManager; OnDestroy unregisters.
 */
using System.Collections.Generic;
using UnityEngine;
using Performance;
using Settings;

namespace ParkingGame.Levels
{
    public class LevelElement : SerializableTransform
    {
        public DevicePerformanceClass disabledPerformanceClass = DevicePerformanceClass.None;
        /// <summary>
        /// The last assigned snapshot, used by ResetTransformToDefault. It stays null until the
        /// setter runs.
        /// </summary>
        LevelElementSerializable elementSerializable;
        //serialized fields
        [HideInInspector]
        public string elementPath;
        [HideInInspector]
        private Collider[] colliders;
        List<AnimationState> animStates = new List<AnimationState>();
        protected Dictionary<object, object> elementParameters;

        public LevelElementSerializable ElementSerializable
        {
            get
            {
                // The returned object holds this element's own dictionary instance, so later edits
                // to either one show up in both.
                LevelElementSerializable levelElementSerializable = new LevelElementSerializable();

                levelElementSerializable.TransformValue = TransformValue;
                if (elementParameters == null)
                {
                    elementParameters = new Dictionary<object, object>();
                }
                // Rewritten on every read, before the subclass hook runs.
                elementParameters[LevelElementParameters.MinimumPerformanceClass] = disabledPerformanceClass;
                ElementParametersSaving();
                levelElementSerializable.ElementParameters = elementParameters;

                return levelElementSerializable;
            }
            set
            {
                elementSerializable = value;
                // A null value throws here.
                TransformValue = value.TransformValue;

                // When the incoming parameters are null, the loaded hook is skipped and
                // disabledPerformanceClass keeps its current value.
                elementParameters = value.ElementParameters;
                if (elementParameters != null)
                {
                    if (elementParameters.ContainsKey(LevelElementParameters.MinimumPerformanceClass))
                    {
                        // The stored object must unbox to DevicePerformanceClass, or the cast
                        // throws.
                        disabledPerformanceClass = (DevicePerformanceClass)elementParameters[LevelElementParameters.MinimumPerformanceClass];
                    }
                    ElementParametersLoaded();
                }
            }
        }

        public Collider[] Colliders { get { return colliders; } }

        protected virtual void Awake()
        {
            GetColliders();
            GetAnimationStates();
            LevelElementManager.Instance.RegisterClient(this);
        }

        protected virtual void OnDestroy()
        {
            LevelElementManager.Instance.RemoveClient(this);
        }

        protected virtual void ElementParametersSaving()
        {

        }

        protected virtual void ElementParametersLoaded()
        {

        }

        void GetColliders()
        {
            colliders = GetComponentsInChildren<Collider>();
        }

        void GetAnimationStates()
        {
            if (GetComponent<Animation>() != null)
            {
                foreach (AnimationState state in GetComponent<Animation>())
                {
                    animStates.Add(state);
                }
            }
        }

        /// <summary>
        /// Throws if called before Awake has filled colliders.
        /// </summary>
        public void SetCollidersState(bool state)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = state;
            }
        }

        public void ResetTransformToDefault()
        {
            // Does nothing if no snapshot has ever been assigned.
            if (elementSerializable != null)
                TransformValue = elementSerializable.TransformValue;
        }

        public virtual void ResetObjectState()
        {
            if (GetComponent<Animation>() != null)
            {
                // Stops a playing animation and samples it so the stopped pose is applied.
                if (GetComponent<Animation>().isPlaying)
                {
                    GetComponent<Animation>().Stop();
                    GetComponent<Animation>().Sample();
                }

                // Runs each cached clip through play, sample, stop and sample.
                foreach (AnimationState state in animStates)
                {
                    GetComponent<Animation>().Play(state.name);
                    GetComponent<Animation>().Sample();
                    GetComponent<Animation>().Stop(state.name);
                    GetComponent<Animation>().Sample();
                }
            }
        }
    }

    public class LevelElementSerializable
    {
        public TransformValue TransformValue { get; set; }
        public Dictionary<object, object> ElementParameters { get; set; }

        public LevelElementSerializable()
        {
            TransformValue = new TransformValue();
            ElementParameters = new Dictionary<object, object>();
        }
    }
}
