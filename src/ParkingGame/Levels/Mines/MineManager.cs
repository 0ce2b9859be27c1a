using UnityEngine;

namespace ParkingGame.Levels.Mines
{
    /// <summary>
    /// Applies mine blasts to the vehicle.
    /// </summary>
    public class MineManager
    {
        private static MineManager instance;
        public static MineManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MineManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// The blast's strength is forceMultiplier times the body's mass, so every vehicle is thrown
        /// alike whatever it weighs.
        /// </summary>
        public void Explode(Vector3 position, Rigidbody body, float forceMultiplier, float radius, float upwardsModifier)
        {
            body.AddExplosionForce(forceMultiplier * body.mass, position, radius, upwardsModifier, ForceMode.Impulse);
        }
    }
}
