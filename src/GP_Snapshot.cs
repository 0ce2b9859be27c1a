/*
 * Pairs snapshot metadata, created in the constructor, with raw bytes and string data.
 */
using UnityEngine;

public class GP_Snapshot  {

	public GP_SnapshotMeta meta;
	public byte[] bytes;
	public string stringData;
	
	public GP_Snapshot()
	{
		meta = new GP_SnapshotMeta();
	}
}
