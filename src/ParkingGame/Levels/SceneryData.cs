/*
 * Holds one scenery's settings and its serialized elements grouped under string keys.
 */
using System.Collections.Generic;

namespace ParkingGame.Levels
{
    public class SceneryData
    {
        public ScenerySettings Settings { get; set; }
        public Dictionary<string, List<LevelElementSerializable>> Elements { get; set; }
    }
}
