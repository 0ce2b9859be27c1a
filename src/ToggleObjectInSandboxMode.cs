/*
 * Sets the object's active state on Awake and on every enable: ActiveInSandbox in sandbox mode,
 * and its inverse otherwise.
 */
using UnityEngine;

public class ToggleObjectInSandboxMode : MonoBehaviour
{
	public bool ActiveInSandbox;

	void Awake()
	{
		SetObjectState();
	}

	void OnEnable()
	{
		SetObjectState();
	}

	private void SetObjectState ()
	{
		if(Settings.GameSettings.Instance.levelSettings.IsModeSandbox())
		{
			gameObject.SetActive(ActiveInSandbox);
		}
		else
		{
			gameObject.SetActive(!ActiveInSandbox);
		}
	}
}
