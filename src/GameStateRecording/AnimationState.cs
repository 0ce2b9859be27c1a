using System;
using UnityEngine;

namespace GameStateRecording
{
    /// <summary>
    /// Placeholder record for recorders whose state is kept entirely in change trackers.
    /// </summary>
    [Serializable]
    public class EmptyStateRecord : IFrameRecord
    {
        public float FrameTime { get; set; }

		public EmptyStateRecord()
        {
            // -1 marks the record as unused.
            FrameTime = -1;
        }
    }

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
