/*
 * Serializable rigidbody state made of a fixed-size array of records. Every slot is created up
 * front, so no entry is null.
 */
using UnityEngine;
using System;
using Polenter.Serialization;

[Serializable]
public class RigidbodyState : IObjectState
{
	public RigidbodyState(int recordsBufferSize)
	{
		this.records = new RigidbodyStateRecord[recordsBufferSize];

		// A buffer size of 0 gives an empty array.
		for (int i = 0; i < recordsBufferSize; i++)
		{
			this.records[i] = new RigidbodyStateRecord();
		}
	}
	public RigidbodyStateRecord[] records;
}
