using UnityEngine;

/// <summary>
/// The developers' on-screen tools. They run only in a debug build; Init switches them off in any other.
/// </summary>
public class DevGUITools : MonoBehaviour {

	public void Init(){
		enabled = Debug.isDebugBuild;
	}
}
