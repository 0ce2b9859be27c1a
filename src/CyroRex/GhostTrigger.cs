/*
 * Starts ghost playback when a collider on the Vehicle layer enters, but first skips colliders
 * whose grandparent object is named Trailer.
 */
using ParkingGame.Levels;
using UnityEngine;

namespace CyroRex
{
    public class GhostTrigger : LevelElement
    {


        private void OnTriggerEnter(Collider otherCollider)
        {
            if (otherCollider.transform.parent.transform.parent.name.Equals("Trailer"))
                return;

            if (otherCollider.gameObject.layer == LayerMask.NameToLayer("Vehicle"))
            {
                GhostManager.Instance.PlayGhost();
            }
        }
    }
}
