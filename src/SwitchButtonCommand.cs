using UnityEngine;

/// <summary>
/// Base for commands run when a SwitchButton changes state.
/// </summary>
public class SwitchButtonCommand : MonoBehaviour
{
	public SwitchButton button;

	protected virtual void Awake()
	{
		if (button == null)
		{
			button = GetComponent<SwitchButton>();
		}

		if (button == null)
		{
			button = GetComponentInChildren<SwitchButton>();
		}

		button.StateChange += HandleButtonStateChange;
	}

	protected virtual void HandleButtonStateChange(bool isOn, SwitchButton button)
	{
	}
}
