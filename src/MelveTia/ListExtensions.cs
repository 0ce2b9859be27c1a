/*
 * Lets a List<T> act as a first-in, first-out queue: Enqueue appends at the end, while Peek and
 * Dequeue read index 0 and throw InvalidOperationException on an empty list.
 */
using System.Collections.Generic;

namespace MelveTia
{
	public static class ListExtensions
	{
		public static void Enqueue<T>(this List<T> list, T t)
		{
			list.Add(t);
		}

		public static T Peek<T>(this List<T> list)
		{
			if(list.Count>0)
			{
				return list[0];
			}
			else
			{
				throw new System.InvalidOperationException("The Queue<" + typeof(T) + "> is empty.");
			}
		}

		public static T Dequeue<T>(this List<T> list)
		{
			if(list.Count>0)
			{
				T t = list[0];
				list.RemoveAt(0);
				return t;
			}
			else
			{
				throw new System.InvalidOperationException("The Queue<" + typeof(T) + "> is empty.");
			}
		}
	}
}
