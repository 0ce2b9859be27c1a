/*
 * Pairs an object identifier string with an untyped saved state value.
 */
using UnityEngine;

using System;

namespace ParkingGame.Levels
{
    [Serializable]
    public class PersistentObjectState
    {
        public string ObjectGUID { get; set; }
        public object ObjectState { get; set; }
    }
}
