/*
 * When the player reaches the end line while the sign still records PlayerInZone, one Sign point
 * is deducted; base.OnEndLineEnter is called after the check, because it resets the state the
 * check reads.
 */
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ParkingGame.Traffic_v2 {
    public class NoEntrySign : Sign {

        public override void OnEndLineEnter()
        {
            if (state == SignState.PlayerInZone)
                ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.Sign, 1f);
            
            base.OnEndLineEnter();
        }
    }
}
