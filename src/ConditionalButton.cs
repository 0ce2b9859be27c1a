/*
 * A button whose release fires only once its ButtonCondition components pass, combined with AND or
 * OR. Awake sorts the conditions by conditionPriority, and they are checked in that order. Async
 * conditions are asked to try fulfilling themselves and report back through events. On release,
 * the base release fires if the conditions already hold; otherwise TryFullfill walks the list from
 * index 0. When an async condition later succeeds, the release fires at once only in Immediate
 * mode; in NextTap mode the player taps again.
 */
using System;
using UnityEngine;
using ParkingGame.Gameplay;

public class ConditionalButton : Button
{
	public enum ConditionFullfiledAction
	{
		NextTap,
		Immediate
	}

	public enum ConditionLogicMerger
	{
		AND,
		OR
	}

	public ButtonCondition[] buttonConditions;

	public ConditionFullfiledAction conditionFullfiledAction;

	public ConditionLogicMerger logicMerger;

	protected override void Awake()
	{
		base.Awake();
		// Falls back to the conditions on the same GameObject when none are assigned.
		if (buttonConditions == null || buttonConditions.Length <= 0)
		{
			buttonConditions = GetComponents<ButtonCondition>();
		}
		if (buttonConditions != null)
		{
			// Conditions with lower conditionPriority values are checked first.
			Array.Sort(buttonConditions, (ButtonCondition a, ButtonCondition b) => a.conditionPriority.CompareTo(b.conditionPriority));
			for (int i = 0; i < buttonConditions.Length; i++)
			{
				if (buttonConditions[i] != null && buttonConditions[i] is ButtonConditionAsync)
				{
					((ButtonConditionAsync)buttonConditions[i]).ConditionFullfilledEvent += HandleConditionFullfilledEvent;
					((ButtonConditionAsync)buttonConditions[i]).ConditionFailedEvent += HandleConditionFailedEvent;
				}
			}
		}
	}

	protected void OnDestroy()
	{
		if (buttonConditions != null)
		{
			for (int i = 0; i < buttonConditions.Length; i++)
			{
				if (buttonConditions[i] != null && buttonConditions[i] is ButtonConditionAsync)
				{
					((ButtonConditionAsync)buttonConditions[i]).ConditionFullfilledEvent -= HandleConditionFullfilledEvent;
					((ButtonConditionAsync)buttonConditions[i]).ConditionFailedEvent -= HandleConditionFailedEvent;
				}
			}
		}
	}

	protected override void OnButtonUp()
	{
		if (AreFullfilledNow())
		{
			base.OnButtonUp();
		}
		else
		{
			TryFullfill(0);
		}
	}

	private bool AreFullfilledNow()
	{
		// AND starts true and stops at the first failure; OR starts false and checks every
		// condition. Null entries are skipped, so a list of only nulls passes under AND and fails
		// under OR.
		bool result = false;
		switch (logicMerger)
		{
		case ConditionLogicMerger.AND:
			result = true;
			break;
		case ConditionLogicMerger.OR:
			result = false;
			break;
		}
		for (int i = 0; i < buttonConditions.Length; i++)
		{
			if (!(buttonConditions[i] != null))
			{
				continue;
			}
			switch (logicMerger)
			{
			case ConditionLogicMerger.OR:
				result |= buttonConditions[i].IsFullfiled();
				break;
			case ConditionLogicMerger.AND:
				result &= buttonConditions[i].IsFullfiled();
				if (!result)
				{
					return result;
				}
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Checks from index onward. OR returns true at the first passing condition and stops with
	/// false at the first async one after asking it to try. AND passes only if every remaining
	/// condition holds; it stops at the first failure and asks that condition to try if it is
	/// async.
	/// </summary>
	protected bool TryFullfill(int index)
	{
		switch (logicMerger)
		{
		case ConditionLogicMerger.OR:
			if (buttonConditions[index].IsFullfiled())
			{
				UnityEngine.Debug.Log("IS FULLFILLED TRUE 1");
				return true;
			}
			UnityEngine.Debug.Log("INDEX LESSER");
			if (buttonConditions[index] is ButtonConditionAsync)
			{
				((ButtonConditionAsync)buttonConditions[index]).TryFulfilling();
				UnityEngine.Debug.Log("TRY FULLFILING " + buttonConditions[index].GetType() + ":" + index);
				return false;
			}
			if (index < buttonConditions.Length - 1)
			{
				return TryFullfill(index + 1);
			}
			return false;
		case ConditionLogicMerger.AND:
			if (buttonConditions[index].IsFullfiled())
			{
				if (index < buttonConditions.Length - 1)
				{
					return TryFullfill(index + 1);
				}
				return true;
			}
			if (buttonConditions[index] is ButtonConditionAsync)
			{
				((ButtonConditionAsync)buttonConditions[index]).TryFulfilling();
			}
			return false;
		default:
			return false;
		}
	}

	private void HandleConditionFullfilledEvent(ButtonConditionAsync buttonCondition)
	{
		bool fulfilled = false;
		int conditionIndex = Array.IndexOf(buttonConditions, buttonCondition);
		switch (logicMerger)
		{
		case ConditionLogicMerger.OR:
			fulfilled = true;
			break;
		case ConditionLogicMerger.AND:
			// Under AND, a success at the last index or at an async condition counts as fulfilled
			// without checking later ones; otherwise the conditions after it are checked.
			fulfilled = ((!(conditionIndex < buttonConditions.Length - 1) || buttonConditions[conditionIndex] is ButtonConditionAsync) ? true : TryFullfill(conditionIndex + 1));
			break;
		}
		if (fulfilled && conditionFullfiledAction == ConditionFullfiledAction.Immediate)
		{
			base.OnButtonUp();
		}
	}

	private void HandleConditionFailedEvent(ButtonConditionAsync buttonCondition)
	{
		int conditionIndex = Array.IndexOf(buttonConditions, buttonCondition);
		switch (logicMerger)
		{
		case ConditionLogicMerger.OR:
			// Under OR, a failed async condition hands over to the next one; under AND, a failure
			// ends the attempt.
			if (conditionIndex < buttonConditions.Length - 1)
			{
				TryFullfill(conditionIndex + 1);
			}
			break;
		}
	}
}
