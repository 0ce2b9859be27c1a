/*
 * Serializable frame record that carries only its time.
 */
using System;
using UnityEngine;

namespace GameStateRecording
{
    [Serializable]
    public class EmptyStateRecord : IFrameRecord
    {
        public float FrameTime { get; set; }

		public EmptyStateRecord()
        {
            // -1 marks a record that has not been filled yet.
            FrameTime = -1;
        }
    }
}
