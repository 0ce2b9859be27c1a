/*
 * Serializable object state that holds a fixed-size array of audio source records; the constructor
 * fills every slot, so none starts null.
 */
using UnityEngine;
using System;

[Serializable]
public class AudioSourceState : IObjectState {
	
	public AudioSourceStateRecord[] records;

	public AudioSourceState(int recordsBufferSize) {

		records = new AudioSourceStateRecord[recordsBufferSize];
		
		for (int i = 0; i < recordsBufferSize; i++) {
			records[i] = new AudioSourceStateRecord();
		}
	}
}
