/*
 * Saves and restores the local position, rotation and scale of the assigned child transforms,
 * matched by index, under the "childrenTransforms" element parameter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Levels
{
	public class ObstacleWithChild : LevelElement
	{
        public Transform[] childTransforms;

        protected override void ElementParametersLoaded()
        {
            base.ElementParametersLoaded();
            // Loading throws if the key is missing or does not hold a TransformValue array. Saved
            // entries beyond childTransforms are skipped, and children beyond the saved count keep
            // their current transforms.
            TransformValue[] childTransformsValues = (TransformValue[])elementParameters["childrenTransforms"];

            for (int i = 0; i < childTransformsValues.Length; i++)
            {
                if (childTransforms.Length > i)
                {
                    childTransforms[i].localPosition = childTransformsValues[i].Position;
                    childTransforms[i].localRotation = Quaternion.Euler(childTransformsValues[i].Rotation);
                    childTransforms[i].localScale = childTransformsValues[i].Scale;
                }
            }
        }

        protected override void ElementParametersSaving()
        {
            base.ElementParametersSaving();
            if (elementParameters == null)
            {
                elementParameters = new Dictionary<object, object>();
            }
            // One entry per assigned child, so the saved array length follows childTransforms at
            // save time.
            TransformValue[] childTransformsValues = new TransformValue[childTransforms.Length];

            for (int i = 0; i < childTransformsValues.Length; i++)
            {
                childTransformsValues[i] = new TransformValue(childTransforms[i].localPosition, childTransforms[i].localRotation, childTransforms[i].localScale);
            }

            elementParameters["childrenTransforms"] = childTransformsValues;
        }
    }
}
