/*
 * Keeps a radar pointer above its target on the horizontal plane, copying the target's x and z in
 * LateUpdate while keeping its own height.
 */
using UnityEngine;

[System.Serializable]
public class MRRadarPointer : MonoBehaviour {
	
	private bool updatePosition;

	private MRObjectDetectedOnRadar _objectPointed;
	public MRObjectDetectedOnRadar ObjectPointed{
		get{
			return _objectPointed;
		}
		
		// Assigning a target copies that target's updateRadarPosition flag; assigning null leaves
		// the flag unchanged.
		set{
			_objectPointed = value;
			if(_objectPointed!=null){
				updatePosition = _objectPointed.updateRadarPosition;
			}
		}
	}
	
	private Transform thisTransform;
	public Radar3DObjectType pointerType;
	public Renderer[] pointerRenderers;

	void Start(){
		thisTransform = transform;
	}

	private Vector3 targetPosition = Vector3.zero;

	void LateUpdate(){
		if(updatePosition && _objectPointed!=null){
			targetPosition.Set(_objectPointed.transform.position.x, thisTransform.position.y, _objectPointed.transform.position.z);
			thisTransform.position = targetPosition;
		}
	}

	/// <summary>
	/// Overrides the flag that the last target assignment set.
	/// </summary>
	public void AllowUpdatePosition(bool allowUpdatePosition){
		updatePosition = allowUpdatePosition;
	}
}
