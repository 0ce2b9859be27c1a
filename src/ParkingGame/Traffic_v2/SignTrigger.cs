/*
 * Filters trigger enter and exit events by layer and passes matches to overridable hooks, caching
 * the nearest parent Sign for subclasses.
 */
using UnityEngine;

namespace ParkingGame.Traffic_v2 {
    public class SignTrigger : MonoBehaviour {

        public LayerMask triggerLayer;
        protected Sign _sign;

        protected virtual void Awake() {
            this._sign = GetComponentInParent<Sign>();
        }

        private void OnTriggerEnter(Collider other) {
            // A collider on layer 8 tests bit 256, and a nonzero overlap with the mask counts as a
            // match.
            if ((this.triggerLayer.value & (1 << other.gameObject.layer)) != 0) OnEnter();
        }

        private void OnTriggerExit(Collider other) {
            if ((this.triggerLayer.value & (1 << other.gameObject.layer)) != 0) OnExit();
        }

        protected virtual void OnEnter() { }
        protected virtual void OnExit() { }

    }
}
