using UnityEngine;

/// <summary>
/// Base for commands run when a StateControll changes state.
/// </summary>
public class StateControlCommand : MonoBehaviour
{
	public StateControll controll;

	protected virtual void Awake()
	{
		if (controll == null)
		{
			controll = GetComponent<StateControll>();
		}

		if (controll == null)
		{
			controll = GetComponentInChildren<StateControll>();
		}

		controll.StateChange += HandleControllStateChange;
	}

	protected virtual void HandleControllStateChange(int state, int lastState)
	{
	}
}
