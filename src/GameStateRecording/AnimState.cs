/*
 * Serializable value pairing a flag with a time, with value equality over both fields so recorded
 * states can be compared.
 */
using System;

namespace GameStateRecording
{
    /// <summary>
    /// Animation state for armature animation  (e.g. doors or steering wheel rotation)
    /// </summary>
    [Serializable]
    public struct AnimState
    {
        public bool animStat;
        public float time;

        public static bool operator ==(AnimState a, AnimState b)
        {
            // Floats are compared exactly, so a NaN time makes a state unequal even to itself.
            return a.animStat == b.animStat && a.time == b.time;
        }

        public static bool operator !=(AnimState a, AnimState b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            if(o is AnimState)
            {
                return this == (AnimState)o;
            }
            else return false;
        }

        /// <summary>
        /// Combines the same two fields that == compares, so equal states hash alike. For true,
        /// whose hash is 1, the first step gives 17 × 23 + 1 = 392; overflow wraps because
        /// arithmetic is unchecked by default.
        /// </summary>
        public override int GetHashCode()
        {
            //polynomial rolling hash, with base 23
            int hash = 17;
            hash = hash * 23 + animStat.GetHashCode();
            return hash * 23 + time.GetHashCode();
        }
    }

    
}
