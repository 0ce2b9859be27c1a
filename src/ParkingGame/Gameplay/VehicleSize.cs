/*
 * Holds bounding boxes for a whole vehicle, its cab and each trailer.
 */
using UnityEngine;

namespace ParkingGame.Gameplay
{
    public class VehicleSize
    {
        public Bounds totalBounds;
        public Bounds cabBounds;
        public Bounds[] trailersBounds;
    }
}
