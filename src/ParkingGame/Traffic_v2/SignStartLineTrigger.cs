/*
 * Forwards the enter and exit events from SignTrigger to the start-line hooks of the base's _sign.
 */
using UnityEngine;


namespace ParkingGame.Traffic_v2 {
    public class SignStartLineTrigger : SignTrigger {
        
        protected override void OnEnter() {
            _sign.OnStartLineEnter();
        }

        protected override void OnExit() {
            _sign.OnStartLineExit();
        }
    }
}
