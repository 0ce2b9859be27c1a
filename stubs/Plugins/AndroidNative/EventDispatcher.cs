// Stand-in for the Android-native plugin's event framework: a MonoBehaviour that calls the listeners added for an event name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
	public class EventDispatcher : MonoBehaviour
	{
		readonly Dictionary<string, List<Action>> listeners = new Dictionary<string, List<Action>>();

		public void addEventListener(string eventName, Action listener)
		{
			List<Action> list;
			if (!listeners.TryGetValue(eventName, out list))
			{
				list = new List<Action>();
				listeners[eventName] = list;
			}
			list.Add(listener);
		}

		/// <summary>
		/// Calls every listener of eventName, in the order they were added.
		/// </summary>
		public void dispatch(string eventName)
		{
			List<Action> list;
			if (listeners.TryGetValue(eventName, out list))
			{
				foreach (Action listener in list.ToArray())
				{
					listener();
				}
			}
		}
	}
}
