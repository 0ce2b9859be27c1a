/*
 * Samples the game vehicle's body pose and two wheel rotations into a fixed buffer every tenth of
 * a second while recording, and hands the used part to GhostManager as a serialized table. Record
 * resets the write position unless already recording; Save adds one final sample, moves to
 * end_record and writes; Cancel returns to idle without saving. Awake binds to GameManager's
 * vehicle, so that vehicle must exist when this component awakes.
 */
using System;
using ParkingGame.Gameplay;
using UnityEngine;
using Object = System.Object;

namespace CyroRex
{
    public class GhostRecorder : MonoBehaviour
    {
        public Transform bodyTrans;
        public Transform[] wheelsTrans;

        private GhostRecord[] ghostData;

        private int ghostDataIndex;

        public State state;

        public const float stepDeltaTime = 0.1f;
        private float nextUpdateTime;

        public GhostRecordsTable recordsToSave;

        void AddRecord()
        {
            if (ghostDataIndex >= ghostData.Length)
                return;
            // Only wheels 0 and 2 are stored, one per axle pair, which GhostPlayer spreads back
            // over all wheels; once the buffer is full, samples are dropped.
            ghostData[ghostDataIndex++] = new GhostRecord(bodyTrans.position, bodyTrans.rotation, wheelsTrans[0].localRotation, wheelsTrans[2].localRotation, GameManager.Instance.ElapsedTime);
        }

        /// <summary>
        /// Total time here includes penalty time, while SaveToFile stores elapsed time alone.
        /// </summary>
        public GhostRecordsTable GetGhostSavedData()
        {
            return new GhostRecordsTable(ghostDataIndex, ghostData, GameManager.Instance.ElapsedTime + GameManager.Instance.PenaltyTime);
        }

        public void SaveToFile(GhostRecord[] _data, int _count, bool saveOnServer)
        {
            recordsToSave = new GhostRecordsTable(_count, _data, GameManager.Instance.ElapsedTime);

            byte[] serialized = Serializer.Serialize(recordsToSave);
            GhostManager.Instance.Save(serialized, ".bin", saveOnServer);
        }

        /// <summary>
        /// Calling it again while already recording keeps the samples taken so far.
        /// </summary>
        public void Record()
        {
            if (state != State.record)
                ghostDataIndex = 0;
            state = State.record;
        }

        public void Save()
        {
            Save(false);
        }

        /// <summary>
        /// Does nothing unless recording, so a second call cannot write twice.
        /// </summary>
        public void Save(bool saveOnServer)
        {
            if (state == State.record)
            {
                state = State.end_record;
                AddRecord();
                SaveToFile(ghostData, ghostDataIndex, saveOnServer);
            }
        }

        public void Cancel()
        {
            if (state == State.record)
            {
                state = State.idle;
            }
        }

        void Awake()
        {
            recordsToSave = null;
            float ghostRecordDuration = 10f;
            // 10 minutes × 60 / 0.1 s per step gives 6000 slots.
            ghostData = new GhostRecord[(int)(ghostRecordDuration * 60f / stepDeltaTime)]; //10 mins
            Debug.Log("ghostData.Length = " + ghostData.Length + ", name = " + gameObject.name);
            state = State.idle;
            bodyTrans = GameManager.Instance.Vehicle.transform;
            Axles axles = GameManager.Instance.Vehicle.GetComponent<Axles>();
            wheelsTrans = new Transform[axles.NumberOfAllWheels()];
            for (int i = 0; i < axles.NumberOfAllWheels(); i++)
            {
                wheelsTrans[i] = axles.allWheels[i].transform.GetChild(0).transform;
            }
        }

        /// <summary>
        /// The nextUpdateTime check throttles sampling to one record per stepDeltaTime of game
        /// time, whatever the frame rate.
        /// </summary>
        void LateUpdate()
        {
            if (bodyTrans && (nextUpdateTime < Time.time))
            {
                nextUpdateTime = Time.time + stepDeltaTime;
                switch (state)
                {
                    case State.idle:
                        break;
                    case State.record:
                        AddRecord();
                        break;
                    case State.end_record:
                        break;
                }
            }
        }

        public enum State
        {
            idle,
            record,
            end_record
        }
    }
}
