/*
 * Replays a recorded vehicle run by moving a body transform and wheel transforms through a table
 * of sampled poses. Play loads a table through GhostManager if none is present, snaps the ghost to
 * the first sample and sets the play flag. Each Update then calls GetRecord, which turns game
 * elapsed time, scaled by GhostManager's ghost speed, into a record index plus a fraction, and
 * lerps between that record and the next. When records carry frame times, the proportional index
 * estimate is refined by GetFrameIndex; on reaching the last record the state moves to finish,
 * PlaybackEnded fires and the ghost holds the final pose.
 */
using System;
using ParkingGame.Gameplay;
using UnityEngine;

namespace CyroRex
{
    public class GhostPlayer : MonoBehaviour
    {
        public Transform bodyTrans;
        public Transform[] wheelsTrans;

        /// <summary>
        /// Keeps the whole table, because its total Time and Data length drive the proportional
        /// index estimate, while ghostData holds the first Count records that are actually played.
        /// </summary>
        private GhostRecordsTable loadedGhostData;
        private GhostRecord[] ghostData;
        private int ghostDataIndex;

        /// <summary>
        /// Goes idle in Awake, play in Play and finish at the last record; the separate play flag
        /// is never cleared, so Update keeps running and holding the last pose after finish.
        /// </summary>
        public State state;
        private bool play;

        /// <summary>
        /// Only set when data is loaded, to place the ghost on the first sample; per-frame
        /// interpolation uses the prev and next targets instead.
        /// </summary>
        private Vector3 currentTargetBodyPosition;
        private Quaternion currentTargetBodyRotation = new Quaternion(0, 0, 0, 1f);

        private Vector3 nextTargetBodyPosition;
        private Quaternion nextTargetBodyRotation = new Quaternion(0, 0, 0, 1f);

        private Vector3 prevTargetBodyPosition;
        private Quaternion prevTargetBodyRotation = new Quaternion(0, 0, 0, 1f);

        /// <summary>
        /// Fixed at four entries, so wheelsCount, taken from wheelsTrans, must not exceed four.
        /// </summary>
        private Quaternion[] nextTargetWheelsRotation = { new Quaternion(0, 0, 0, 1f), new Quaternion(0, 0, 0, 1f), new Quaternion(0, 0, 0, 1f), new Quaternion(0, 0, 0, 1f) };
        private Quaternion[] prevTargetWheelsRotation = { new Quaternion(0, 0, 0, 1f), new Quaternion(0, 0, 0, 1f), new Quaternion(0, 0, 0, 1f), new Quaternion(0, 0, 0, 1f) };
        private int wheelsCount;

        private GhostRecord currentGhostRecord;
        private GhostRecord nextGhostRecord;
        /// <summary>
        /// Fraction from the current record toward the next, used directly as the Lerp factor in
        /// Update.
        /// </summary>
        private float nextFrameProgress;
        private float distance;
        /// <summary>
        /// True when no record has a positive FrameTime; the index then comes purely from the
        /// even-spacing estimate and its fractional part.
        /// </summary>
        private bool ghostDataWithoutFrameTime;

        /// <summary>
        /// Playback clock: game elapsed time plus extraSpeedOffset, which accumulates each frame's
        /// delta times (ghostSpeed − 1); at a steady speed of 1.5 and 10 s elapsed, time reads 15
        /// s.
        /// </summary>
        private float time;
        private float deltaElapsed;
        private float lastElapsed;
        private float extraSpeedOffset;

        public event Action PlaybackStarted;
        public event Action PlaybackEnded;


        /// <summary>
        /// Assumes records are evenly spaced over the table's total Time: with Time 20, 200 records
        /// and currentTime 5.03, the fraction 0.2515 gives 50.3, so index 50 and progress 0.3. At
        /// or past the end it returns the last index and leaves nextFrameProgress unchanged, and a
        /// total Time of zero returns index 0 instead of dividing by it.
        /// </summary>
        int GetGhostDataIndex(float currentTime)
        {
            if (loadedGhostData.Time == 0f)
            {
                nextFrameProgress = 0f;
                return 0;
            }
            else
            {
                int approximateIndex = loadedGhostData.Data.Length - 1;

                float runFraction = currentTime / loadedGhostData.Time;
                if (runFraction < 1f)
                {
                    float approximateIndexWithDecimal = runFraction * loadedGhostData.Data.Length;

                    approximateIndex = (int)approximateIndexWithDecimal;
                    nextFrameProgress = approximateIndexWithDecimal - approximateIndex;
                }

                return approximateIndex;
            }
        }

        /// <summary>
        /// Advances the playback clock, picks the current and next records for it and fills the
        /// prev/next body and wheel targets that Update interpolates between; with no next record
        /// it ends playback.
        /// </summary>
        void GetRecord()
        {
            // lastElapsed starts at zero, so the first call's delta is the whole elapsed time so
            // far, and that delta is scaled by the ghost speed as well.
            deltaElapsed = GameManager.Instance.ElapsedTime - lastElapsed;
            lastElapsed = GameManager.Instance.ElapsedTime;
            extraSpeedOffset += deltaElapsed * GhostManager.Instance.ghostSpeed - deltaElapsed;

            time = GameManager.Instance.ElapsedTime + extraSpeedOffset;

            // With frame times, the proportional estimate only seeds the search, and the fraction
            // is recomputed from the frame times below.
            if (!ghostDataWithoutFrameTime)
                ghostDataIndex = GetFrameIndex(time, GetGhostDataIndex(time));
            else
                ghostDataIndex = GetGhostDataIndex(time);

            // An index outside the array keeps the records chosen on the previous call.
            if ((ghostDataIndex < ghostData.Length) && (ghostDataIndex >= 0))
            {
                currentGhostRecord = ghostData[ghostDataIndex];
                if (ghostDataIndex + 1 < ghostData.Length)
                {
                    nextGhostRecord = ghostData[ghostDataIndex + 1];
                    if (!ghostDataWithoutFrameTime)
                        nextFrameProgress = (time - currentGhostRecord.FrameTime) / (nextGhostRecord.FrameTime - currentGhostRecord.FrameTime);
                }
                else
                {
                    // A null next record marks the end of the data and sends control into the
                    // finish branch below.
                    nextGhostRecord = null;
                    nextFrameProgress = 0f;
                }
            }

            // The current record becomes the start of the interpolation segment.
            prevTargetBodyPosition.x = currentGhostRecord.BodyPosition_x;
            prevTargetBodyPosition.y = currentGhostRecord.BodyPosition_y;
            prevTargetBodyPosition.z = currentGhostRecord.BodyPosition_z;

            prevTargetBodyRotation.x = currentGhostRecord.BodyRotation_x;
            prevTargetBodyRotation.y = currentGhostRecord.BodyRotation_y;
            prevTargetBodyRotation.z = currentGhostRecord.BodyRotation_z;
            prevTargetBodyRotation.w = currentGhostRecord.BodyRotation_w;

            // The record stores two wheel rotations: with four wheels, wheels 0 and 1 take the
            // first entry and wheels 2 and 3 the second, matching the recorder, which samples
            // wheels 0 and 2.
            for (int i = 0; i < wheelsCount - 2; i++)
            {
                prevTargetWheelsRotation[i].x = currentGhostRecord.WheelsRotations_x[0];
                prevTargetWheelsRotation[i].y = currentGhostRecord.WheelsRotations_y[0];
                prevTargetWheelsRotation[i].z = currentGhostRecord.WheelsRotations_z[0];
                prevTargetWheelsRotation[i].w = currentGhostRecord.WheelsRotations_w[0];
            }
            for (int i = 2; i < wheelsCount; i++)
            {
                prevTargetWheelsRotation[i].x = currentGhostRecord.WheelsRotations_x[1];
                prevTargetWheelsRotation[i].y = currentGhostRecord.WheelsRotations_y[1];
                prevTargetWheelsRotation[i].z = currentGhostRecord.WheelsRotations_z[1];
                prevTargetWheelsRotation[i].w = currentGhostRecord.WheelsRotations_w[1];
            }


            // The following record becomes the end of the segment, with the same two-entry wheel
            // spread.
            if (nextGhostRecord != null)
            {
                nextTargetBodyPosition.x = nextGhostRecord.BodyPosition_x;
                nextTargetBodyPosition.y = nextGhostRecord.BodyPosition_y;
                nextTargetBodyPosition.z = nextGhostRecord.BodyPosition_z;

                nextTargetBodyRotation.x = nextGhostRecord.BodyRotation_x;
                nextTargetBodyRotation.y = nextGhostRecord.BodyRotation_y;
                nextTargetBodyRotation.z = nextGhostRecord.BodyRotation_z;
                nextTargetBodyRotation.w = nextGhostRecord.BodyRotation_w;

                for (int i = 0; i < wheelsCount - 2; i++)
                {
                    nextTargetWheelsRotation[i].x = nextGhostRecord.WheelsRotations_x[0];
                    nextTargetWheelsRotation[i].y = nextGhostRecord.WheelsRotations_y[0];
                    nextTargetWheelsRotation[i].z = nextGhostRecord.WheelsRotations_z[0];
                    nextTargetWheelsRotation[i].w = nextGhostRecord.WheelsRotations_w[0];
                }
                for (int i = 2; i < wheelsCount; i++)
                {
                    nextTargetWheelsRotation[i].x = nextGhostRecord.WheelsRotations_x[1];
                    nextTargetWheelsRotation[i].y = nextGhostRecord.WheelsRotations_y[1];
                    nextTargetWheelsRotation[i].z = nextGhostRecord.WheelsRotations_z[1];
                    nextTargetWheelsRotation[i].w = nextGhostRecord.WheelsRotations_w[1];
                }
            }
            else
            {
                // Record finished
                if (state == State.play)
                {
                    // Only the move out of play raises the event, so PlaybackEnded fires once even
                    // though every later frame lands here again.
                    state = State.finish;
                    OnPlaybackEnded();
                }
                // Making the end equal to the start holds the ghost still, whatever
                // nextFrameProgress is.
                nextTargetBodyPosition = prevTargetBodyPosition;
                nextTargetBodyRotation = prevTargetBodyRotation;

                for (int i = 0; i < wheelsCount; i++)
                {
                    nextTargetWheelsRotation[i] = prevTargetWheelsRotation[i];
                }

            }
        }

        /// <param name="frameTime">time associated to the expected returning index ie the expected point in time corresponding to the returning frame</param>
        /// <param name="aproximateFrameIndex">frame should be really close to this index</param>
        protected int GetFrameIndex(float frameTime, int aproximateFrameIndex)
        {
            // Clamps the estimate, then walks backward while frames are later than the target, or
            // forward while they are earlier, and returns the last frame at or before the target.
            // With frame times 0, 0.1, 0.2, 0.3 and target 0.25, an estimate of 1 walks forward to
            // index 3, where 0.3 stops the walk, then steps back to 2; an estimate of 3 walks back
            // to 2 and stops there.
            if (aproximateFrameIndex >= loadedGhostData.Data.Length)
            {
                // An estimate past the end yields the last index, which has no successor, so
                // GetRecord ends playback.
                return loadedGhostData.Data.Length - 1;
            }
            if (aproximateFrameIndex < 0)
            {
                aproximateFrameIndex = 0;
            }
            GhostRecord frame = loadedGhostData.Data[aproximateFrameIndex];

            // the recorded frame matches exactly, nothing to search
            if (frameTime == frame.FrameTime)
                return aproximateFrameIndex;

            int requestedFrameIndex = aproximateFrameIndex;

            if (frame.FrameTime > frameTime)
            {
                int stepCount = 0;
                int bestIndex = aproximateFrameIndex;
                // The backward walk stops at index 0 even if the first frame is still later than
                // the target.
                while (requestedFrameIndex > 0 && frame.FrameTime > frameTime)
                {
                    requestedFrameIndex--;
                    frame = loadedGhostData.Data[requestedFrameIndex];

                    if (Mathf.Abs(frameTime - loadedGhostData.Data[bestIndex].FrameTime) > Mathf.Abs(frameTime - frame.FrameTime) || frameTime < loadedGhostData.Data[bestIndex].FrameTime)
                    {
                        bestIndex = requestedFrameIndex;
                    }

                    stepCount++;
                    // bestIndex tracks the closest frame seen, and this cap on steps, the table
                    // length, falls back to it.
                    if (stepCount > loadedGhostData.Data.Length)
                    {
                        requestedFrameIndex = bestIndex;
                        break;
                    }
                }
            }
            else
            {
                int stepCount = 0;
                int bestIndex = aproximateFrameIndex;

                while (requestedFrameIndex < loadedGhostData.Data.Length - 1 && frame.FrameTime < frameTime)
                {
                    requestedFrameIndex++;
                    frame = loadedGhostData.Data[requestedFrameIndex];

                    if (Mathf.Abs(frameTime - loadedGhostData.Data[bestIndex].FrameTime) > Mathf.Abs(frameTime - frame.FrameTime))
                    {
                        bestIndex = requestedFrameIndex;
                    }
                    stepCount++;
                    if (stepCount > loadedGhostData.Data.Length)
                    {
                        requestedFrameIndex = bestIndex;
                        break;
                    }
                }
                // The forward walk stops on the first frame past the target, so stepping back one
                // gives the frame the segment starts from.
                if (stepCount < loadedGhostData.Data.Length)
                {
                    requestedFrameIndex--;
                }
            }

            return requestedFrameIndex;
        }

        /// <summary>
        /// Asks GhostManager for bytes stored under the ".bin" extension and deserializes them into
        /// a table; it returns null when nothing is read.
        /// </summary>
        public GhostRecordsTable Load()
        {
            byte[] ghostDataSerialized = GhostManager.Instance.LoadFromFile(".bin");

            if (ghostDataSerialized == null)
            {
                return null;
            }
            else
            {
                return Serializer.Deserialize<GhostRecordsTable>(ghostDataSerialized);
            }
        }

        /// <summary>
        /// Reports whether a table was read; on failure loadedGhostData is left null and nothing
        /// else changes.
        /// </summary>
        public bool LoadGhostDataFile()
        {
            loadedGhostData = Load();

            if (loadedGhostData == null)
            {
                return false;
            }
            else
            {
                LoadGhostData(loadedGhostData);
                return true;
            }
        }

        /// <summary>
        /// Installs a table as the data to play and puts the ghost at its first sample; a null
        /// table leaves the current state untouched.
        /// </summary>
        public void LoadGhostData(GhostRecordsTable ghostRecordTable)
        {
            if (ghostRecordTable == null)
                return;

            // A single positive frame time switches GetRecord to frame-time lookup; all-zero data
            // uses even spacing.
            ghostDataWithoutFrameTime = true;
            for (int i = 0; i < ghostRecordTable.Data.Length; i++)
            {
                if (ghostRecordTable.Data[i].FrameTime > 0)
                {
                    ghostDataWithoutFrameTime = false;
                    break;
                }
            }

            loadedGhostData = ghostRecordTable;

            // Copies the first Count records; the table constructor makes Data exactly Count long.
            ghostData = new GhostRecord[ghostRecordTable.Count];

            for (int i = 0; i < ghostData.Length; i++)
            {
                ghostData[i] = ghostRecordTable.Data[i];
            }

            if (ghostData.Length > 0)
            {
                // With one record, the next targets repeat the first.
                int nextIndex = ghostData.Length > 1 ? 1 : 0;
                currentTargetBodyPosition = new Vector3(ghostData[0].BodyPosition_x, ghostData[0].BodyPosition_y, ghostData[0].BodyPosition_z);
                nextTargetBodyPosition = new Vector3(ghostData[nextIndex].BodyPosition_x, ghostData[nextIndex].BodyPosition_y, ghostData[nextIndex].BodyPosition_z);
                bodyTrans.position = currentTargetBodyPosition;

                currentTargetBodyRotation = new Quaternion(ghostData[0].BodyRotation_x, ghostData[0].BodyRotation_y, ghostData[0].BodyRotation_z, ghostData[0].BodyRotation_w);
                nextTargetBodyRotation = new Quaternion(ghostData[nextIndex].BodyRotation_x, ghostData[nextIndex].BodyRotation_y, ghostData[nextIndex].BodyRotation_z, ghostData[nextIndex].BodyRotation_w);
                bodyTrans.rotation = currentTargetBodyRotation;

                for (int i = 0; i < wheelsCount; i++)
                {
                    // Wheel transforms copy the child rotations of the live vehicle's wheels, so
                    // GameManager's vehicle must have at least wheelsCount wheels.
                    wheelsTrans[i].localRotation = GameManager.Instance.Vehicle.GetComponent<Axles>().allWheels[i].transform.GetChild(0).localRotation;
                }

                // Seeds the interpolation start so the first frame lerps from the first sample.
                prevTargetBodyPosition = currentTargetBodyPosition;
                prevTargetBodyRotation = currentTargetBodyRotation;
            }
        }

        /// <summary>
        /// Starts playback only when data exists, bodyTrans is assigned and there is at least one
        /// record; otherwise nothing changes and PlaybackStarted is not raised.
        /// </summary>
        public void Play()
        {
            if (ghostData == null)
            {
                LoadGhostDataFile();
            }

            if ((ghostData != null) && (bodyTrans != null) && (ghostData.Length > 0))
            {
                // put the ghost at the initial location before it starts moving
                bodyTrans.position = new Vector3(ghostData[0].BodyPosition_x, ghostData[0].BodyPosition_y, ghostData[0].BodyPosition_z);
                bodyTrans.rotation = new Quaternion(ghostData[0].BodyRotation_x, ghostData[0].BodyRotation_y, ghostData[0].BodyRotation_z, ghostData[0].BodyRotation_w);

                for (int i = 0; i < wheelsCount; i++)
                {
                    wheelsTrans[i].localRotation = GameManager.Instance.Vehicle.GetComponent<Axles>().allWheels[i].transform.GetChild(0).localRotation;
                }

                play = true;
                state = State.play;

                OnPlaybackStarted();
            }
        }

        /// <summary>
        /// wheelsCount comes from the inspector-assigned array, so wheelsTrans must be set before
        /// the object awakes.
        /// </summary>
        void Awake()
        {
            state = State.idle;
            wheelsCount = wheelsTrans.Length;
        }



        /// <summary>
        /// Runs only after a successful Play; rotations use Quaternion.Lerp between the two sampled
        /// poses.
        /// </summary>
        void Update()
        {
            if (play)
            {
                GetRecord();
                bodyTrans.position = Vector3.Lerp(prevTargetBodyPosition, nextTargetBodyPosition, nextFrameProgress);
                bodyTrans.rotation = Quaternion.Lerp(prevTargetBodyRotation, nextTargetBodyRotation, nextFrameProgress);

                for (int j = 0; j < wheelsCount; j++)
                {
                    wheelsTrans[j].localRotation = Quaternion.Lerp(prevTargetWheelsRotation[j], nextTargetWheelsRotation[j], nextFrameProgress);
                }
            }
        }

        /// <summary>
        /// The event is null when nobody subscribes, hence the check before invoking it.
        /// </summary>
        private void OnPlaybackStarted()
        {
            if (PlaybackStarted != null)
            {
                PlaybackStarted();
            }
        }

        /// <summary>
        /// Raised when the last record is reached; subscribers are optional.
        /// </summary>
        private void OnPlaybackEnded()
        {
            Debug.LogWarning("-----> GHOST STOPPED <-----");
            if (PlaybackEnded != null)
            {
                PlaybackEnded();
            }
        }

        public enum State
        {
            idle = 0,
            play = 1,
            finish = 2
        }
    }
}
