using System;
using System.Collections.Generic;

namespace ParkingGame.Levels
{
    /// <summary>
    /// The saved states of one level's persistent objects.
    /// </summary>
    [Serializable]
    public class PersistentLevelState
    {
        public List<PersistentObjectState> ObjectsState { get; set; }
    }
}
