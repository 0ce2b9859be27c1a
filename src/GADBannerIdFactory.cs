/*
 * Each read of nextId increments a shared static counter first, so ids start at 1.
 */
using UnityEngine;

public class GADBannerIdFactory 
{
	private static int _nextId = 0;
	public static int nextId { get { _nextId++; return _nextId; } }
}
