/*
 * Recorded state for a car: change trackers for the gear, the target controller gear and the
 * automatic-gear flag, plus a fixed-size array of records. The constructor preallocates each
 * record for the given wheel count.
 */
using System;
using ParkingGame.Gameplay;
using UnityEngine;

[Serializable]
public class UnityCarState : IObjectState {
	public ValueChangeTracker<int> gearChanges;
	public ValueChangeTracker<int> targetControllerGearChanges;
	public ValueChangeTracker<bool> targetGearAutomaticChanges;
	public UnityCarStateRecord[] records;

	public UnityCarState (int recordsBufferSize, int vehicleWheelsCount) {
		records = new UnityCarStateRecord[recordsBufferSize];

		for (int i = 0; i < recordsBufferSize; i++) {
			records[i] = new UnityCarStateRecord(vehicleWheelsCount);
		}
	}
}
