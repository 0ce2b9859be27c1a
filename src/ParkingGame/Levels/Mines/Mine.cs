/*
 * A mine that asks MineManager to explode at its position against the vehicle's rigidbody. It
 * fires when a vehicle collider enters while the game is not paused and the difficulty is not
 * Baby. _canApplyForce limits it to one explosion until ResetMe re-arms it four seconds later
 * through ResetObjectState, which also resets its animations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParkingGame.Gameplay;
using Settings;

namespace ParkingGame.Levels.Mines
{
    public class Mine : LevelElement
    {
        bool _canApplyForce = true;
        public bool CanApplyForce { get { return _canApplyForce; } }

        public float explosionForceMultiplier = 6.0f;
        public float explosionRadius = 5.0f;
        public float upwardsModifier = 3.0f;

        void OnTriggerEnter(Collider other)
        {
            if ((!GameManager.Instance.IsPaused && Settings.GameSettings.Instance.levelSettings.GameDifficulty != GameDifficulty.Baby) && other.gameObject.layer == LayerMask.NameToLayer("Vehicle"))
            {
                // Looks for the Rigidbody two transform levels up, then falls back to the
                // collider's own object. This throws if the collider has no parent.
                Rigidbody rBody = other.transform.parent.transform.parent.GetComponent<Rigidbody>();
                if (rBody == null)
                {
                    rBody = other.GetComponent<Rigidbody>();
                }

                if (rBody != null)
                {
                    // The latch is cleared before exploding, so further entries during the
                    // four-second wait are ignored.
                    if (_canApplyForce)
                    {
                        _canApplyForce = false;
                        MineManager.Instance.Explode(transform.position, rBody, explosionForceMultiplier, explosionRadius, upwardsModifier);
                        StartCoroutine("ResetMe");
                    }
                }
                else
                {
                    Debug.Log("Did not find rigidbody");
                }
            }
        }

        public IEnumerator ResetMe()
        {
            yield return new WaitForSeconds(4.0f);
            ResetObjectState();
        }

        public override void ResetObjectState()
        {
            base.ResetObjectState();
            _canApplyForce = true;
        }
    }
}
