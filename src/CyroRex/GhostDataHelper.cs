/*
 * Component, also active in edit mode, that holds a text asset and a ghost records table alongside
 * a level, vehicle type and game mode.
 */
using ParkingGame;
using UnityEngine;

namespace CyroRex
{
    [ExecuteInEditMode]
    public class GhostDataHelper : MonoBehaviour
    {
        public bool save;
        public UnityEngine.TextAsset asset;
        public GhostRecordsTable container;
		public int level;
		public VehicleType vehicle;
		public GameMode gameMode;
    }
}
