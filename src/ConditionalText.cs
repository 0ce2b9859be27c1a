using UnityEngine;

/// <summary>
/// Picks a comment for a value: ConditionSelector chooses the row of Texts, and one phrase of that
/// row is taken at random.
/// </summary>
public abstract class ConditionalText : MonoBehaviour
{
	public abstract string[][] Texts { get; }

	protected abstract int ConditionSelector(float value);

	public string GetText(float value)
	{
		string[] row = Texts[ConditionSelector(value)];
		return row[Random.Range(0, row.Length)];
	}
}
