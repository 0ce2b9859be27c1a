/*
 * Holds one serializable tracker of AnimState changes over time, created empty by the constructor.
 */
using System;
using UnityEngine;

namespace GameStateRecording
{
    [Serializable]
    public class AnimationState : IObjectState
    {
        public ValueChangeTracker<AnimState> list;

        public AnimationState()
        {
            list = new ValueChangeTracker<AnimState>();
        }
    }
}
