/*
 * Keeps a scene map that shows a pointer object for each registered radar-detectable object.
 * RegisterObject adds an object once, instantiates the pointer prefab configured for its type and
 * places the pointer above the map. UnregisterObject drops both list entries and destroys the
 * pointer. The component subscribes to GameManager's level and restart events, and waits for
 * InstanceInit if GameManager does not exist yet.
 */
using System;
using System.Collections.Generic;
using ParkingGame.Gameplay;
using UnityEngine;

public class MRMap : MonoBehaviour
{
	[Serializable]
	public class MapHelperClass
	{
		public Radar3DObjectType objectType;

		public MRRadarPointer pointerPrefab;
	}

	private static MRMap _instance;

	/// <summary>
	/// Pointers created by RegisterObject, each linked to its object through ObjectPointed.
	/// </summary>
	private List<MRRadarPointer> onMapPointers = new List<MRRadarPointer>();

	public List<MapHelperClass> pointersPrefabs = new List<MapHelperClass>();

	public Transform cameraTransform;

	public Transform mapTransform;

	public List<MRObjectDetectedOnRadar> objectsToDetect = new List<MRObjectDetectedOnRadar>();

	public static MRMap Instance
	{
		get
		{
			// The found instance is cached. If the scene has no MRMap, a warning is logged and
			// null is returned each time.
			if (_instance == null)
			{
				_instance = UnityEngine.Object.FindObjectOfType(typeof(MRMap)) as MRMap;
				if (_instance == null)
				{
					Debug.LogWarning("[MRMap] : Can't find Map instance!");
					return null;
				}
			}
			return _instance;
		}
	}

	private void Awake()
	{
		if (GameManager.Instance == null)
		{
			GameManager.InstanceInit += HandleInstanceInit;
		}
		else
		{
			HandleInstanceInit();
		}
	}

	private void OnDestroy()
	{
		// Removing a handler that was never added has no effect, so both paths are unsubscribed
		// unconditionally.
		GameManager.InstanceInit -= HandleInstanceInit;
		if (GameManager.Instance != null)
		{
			GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
			GameManager.Instance.GameRestart -= HandleGameRestart;
		}
	}

	private void HandleInstanceInit()
	{
		GameManager.InstanceInit -= HandleInstanceInit;
		GameManager.Instance.LevelLoaded += HandleLevelLoaded;
		GameManager.Instance.GameRestart += HandleGameRestart;
	}

	private void HandleGameRestart()
	{
		Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>> LEVEL RESTART");
	}

	private void HandleLevelLoaded()
	{
	}

	public void RegisterObject(MRObjectDetectedOnRadar obj)
	{
		// Duplicate registrations are ignored, so an object never gets a second pointer.
		if (objectsToDetect.Contains(obj))
		{
			return;
		}
		objectsToDetect.Add(obj);
		if (objectsToDetect[objectsToDetect.Count - 1].objectType == Radar3DObjectType.ENEMY)
		{
			// Uses the prefab from the first pointersPrefabs entry configured for ENEMY.
			MRRadarPointer pointerPrefab = pointersPrefabs.Find((MapHelperClass o) => o.objectType == Radar3DObjectType.ENEMY).pointerPrefab;
			onMapPointers.Add(UnityEngine.Object.Instantiate(pointerPrefab));
		}
		if (objectsToDetect[objectsToDetect.Count - 1].objectType == Radar3DObjectType.TARGET)
		{
			MRRadarPointer pointerPrefab2 = pointersPrefabs.Find((MapHelperClass o) => o.objectType == Radar3DObjectType.TARGET).pointerPrefab;
			onMapPointers.Add(UnityEngine.Object.Instantiate(pointerPrefab2));
		}
		onMapPointers[onMapPointers.Count - 1].ObjectPointed = objectsToDetect[objectsToDetect.Count - 1];
		// The pointer floats one unit above the map at the object's x and z: an object at (5, 0,
		// -3) over a map at height 10 gives (5, 11, -3).
		onMapPointers[onMapPointers.Count - 1].transform.position = new Vector3(onMapPointers[onMapPointers.Count - 1].ObjectPointed.transform.position.x, mapTransform.position.y + 1f, onMapPointers[onMapPointers.Count - 1].ObjectPointed.transform.position.z);
		// Setting the parent keeps the world position that was just assigned.
		onMapPointers[onMapPointers.Count - 1].transform.parent = mapTransform;
	}

	public void UnregisterObject(MRObjectDetectedOnRadar obj)
	{
		// Finds the pointer by the object it points at and unlinks it before destroying its game
		// object.
		MRRadarPointer mRRadarPointer = onMapPointers.Find((MRRadarPointer x) => x.ObjectPointed == obj);
		if (mRRadarPointer != null)
		{
			onMapPointers.Remove(mRRadarPointer);
		}
		if (objectsToDetect.Contains(obj))
		{
			objectsToDetect.Remove(obj);
		}
		if (mRRadarPointer != null && mRRadarPointer.gameObject != null)
		{
			UnityEngine.Object.Destroy(mRRadarPointer.gameObject);
		}
	}
}
