using System;

namespace ParkingGame.Levels
{
    /// <summary>
    /// A level object whose state is kept between plays of the level by PersistentLevelStateManager.
    /// </summary>
    public interface IPersistentLevelObject
    {
        string ElementGUID { get; }

        event Action<IPersistentLevelObject, object> StateChanged;

        /// <summary>
        /// Called on registration with the saved state, or null when nothing was saved.
        /// </summary>
        void SetObjectState(object state);
    }
}
