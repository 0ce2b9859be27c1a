/*
 * Stores a value's history as a list of time-stamped changes and answers what the value was at a
 * given time.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ValueChangeTracker<T>
{
	[System.Serializable]
	public class ValueChange<U>
	{
		public float atTime;
		public U toValue;

		public ValueChange(float _atTime, U _toValue)
		{
			atTime = _atTime;
			toValue = _toValue;
		}
	}

	public List<ValueChange<T>> valueChanges;

	public ValueChangeTracker()
	{
		valueChanges = new List<ValueChange<T>>();
	}

	public ValueChangeTracker(T _startValue) : this()
	{
		AddChange(0f, _startValue);
	}

	public void AddChange(float _atTime, T _toValue)
	{
		valueChanges.Add(new ValueChange<T>(_atTime, _toValue));
	}

	/// <summary>
	/// Walks forward while entries are not later than the time and keeps the last one, so entries
	/// must be in rising time order. With changes at 0 to false and 3.5 to true, time 2 gives
	/// false, time 4 gives true, and a time before the first change gives default(T).
	/// </summary>
	public T GetValue(float _time)
	{
		T val = default(T);

		for(int i = 0; i < valueChanges.Count && valueChanges[i].atTime <= _time; i++)
		{
			val = valueChanges[i].toValue;
		}

		return val;
	}

	public void RemoveToTime(float _toTime)
	{
		int i;
		// Finds the first entry later than the time; the early return covers the case where there
		// is none.
		for(i = 0; i < valueChanges.Count && valueChanges[i].atTime <= _toTime; i++);
		if(i >= valueChanges.Count) return;

		valueChanges.RemoveRange(i, valueChanges.Count - i);
	}

	public override string ToString ()
	{
		string str = string.Empty;
		for(int i = 0; i < valueChanges.Count; i++)
		{
			str += i + ". atTime " + valueChanges[i].atTime + " toValue " + valueChanges[i].toValue + "\n";
		}
		return string.Format ("[IntStateChanges, Count = {0}]:\n{1}", valueChanges.Count, str);
	}
}
