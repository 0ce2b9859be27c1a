/*
 * Makes a switch button select one steering layout value. The button's initial state waits until
 * SteeringButtonsControll reports the type that was set. After that the button follows later type
 * changes without raising events, and switching it on sets the steering type to typeValue.
 */
using UnityEngine;

public class SetSteeringLayoutTypeCommand : SwitchButtonCommand
{
	public int typeValue;

	protected override void Awake()
	{
		base.Awake();
		SteeringButtonsControll.Instance.SteeringTypeSet += HandleSteeringButtonsControllInstanceSteeringTypeSet;
	}

	protected void OnDestroy()
	{
		if(SteeringButtonsControll.Instance)
		{
			SteeringButtonsControll.Instance.SteeringTypeChanged -= HandleSteeringTypeChanged;
		}
	}

	void HandleSteeringTypeChanged (int steeringType)
	{
		// Syncing uses SetStateWithoutEvent so that HandleButtonStateChange does not run and set
		// the type again.
		if(button.State && steeringType!=typeValue)
		{
			button.SetStateWithoutEvent(false);
		}
		else if(!button.State && steeringType==typeValue)
		{
			button.SetStateWithoutEvent(true);
		}
	}

	void HandleSteeringButtonsControllInstanceSteeringTypeSet (int steeringType)
	{
		// The handler detaches itself, so this setup runs only once before it starts listening for
		// changes.
		SteeringButtonsControll.Instance.SteeringTypeSet -= HandleSteeringButtonsControllInstanceSteeringTypeSet;
		
		button.defaultState = typeValue==steeringType;
		button.SetStateWithoutEvent(button.defaultState);
		button.OnInit();
		SteeringButtonsControll.Instance.SteeringTypeChanged += HandleSteeringTypeChanged;
	}

	protected override void HandleButtonStateChange(bool isOn, SwitchButton button)
	{
		base.HandleButtonStateChange(isOn, button);
		if(isOn)
		{
			SteeringButtonsControll.Instance.SetSteeringType(typeValue);
		}
	}
}
