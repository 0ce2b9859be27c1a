using UnityEngine;

/// <summary>
/// A condition a ConditionalButton checks before it presses; lower conditionPriority values are tried
/// first.
/// </summary>
public abstract class ButtonCondition : MonoBehaviour
{
	public int conditionPriority;

	public abstract bool IsFullfiled();
}
