// Stand-in for the Unity engine: the Java bridge. There is no device, so no Java code runs: calls are only recorded,
// a call for a Java object gives an inert object of the same kind, and other results are the type's default.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>Host: the calls made through the bridge, as "class.method".</summary>
		public static readonly List<string> Calls = new List<string>();

		readonly string className;

		internal AndroidJavaObject(string className) { this.className = className; }

		public void Call(string methodName, params object[] args) { Calls.Add(className + "." + methodName); }

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			Call(methodName, args);
			return Result<ReturnType>(methodName);
		}

		public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Call<ReturnType>(methodName, args); }

		public FieldType GetStatic<FieldType>(string fieldName) { return Result<FieldType>(fieldName); }

		T Result<T>(string member)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + member);
			return default(T);
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
