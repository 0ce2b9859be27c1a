/*
 * Tracks whether the player's vehicle is inside a sign's zone. Crossing the start line sets
 * PlayerInZone, leaving the start-line trigger or reaching the end line sets PlayerOutsideZone
 * again, and subclasses override these hooks to score the player.
 */
using ParkingGame.Gameplay;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ParkingGame.Traffic_v2 {
    public class Sign : MonoBehaviour{

       public enum SignState {
            PlayerOutsideZone,
            PlayerInZone,
            PlayerStoppedInZone,
        }

       public SignState state = SignState.PlayerOutsideZone;

        public virtual void OnEndLineEnter() {
            state = SignState.PlayerOutsideZone;
        }

        public virtual void OnStartLineEnter() {
            // Both forward vectors are unit length, so a dot above 0.7 means the car faces within
            // about 45.6 degrees of the sign's forward; cars entering from other directions stay
            // outside the zone.
            if (Vector3.Dot(GameManager.Instance.Vehicle.transform.forward, transform.forward) > 0.7f) {
                state = SignState.PlayerInZone;
            }
        }

        public virtual void OnStartLineExit() {
            state = SignState.PlayerOutsideZone;
        }
    }
}
