// Stand-in for the Unity engine: MonoBehaviour, the base of the game's scripts; messages are found by name through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		bool enableRunning;

		internal void RunAwake()
		{
			if (awoken) return;
			awoken = true;
			PlayerLoop.Register(this);
			Message("Awake", null, false);
		}

		internal void RunEnable()
		{
			if (enableRunning || destroyed) return;
			enableRunning = true;
			Message("OnEnable", null, false);
		}

		internal void RunDisable()
		{
			if (!enableRunning) return;
			enableRunning = false;
			Message("OnDisable", null, false);
		}

		internal override void OnEnabledChanged(bool value)
		{
			if (owner == null || !owner.registered || !owner.activeInHierarchy) return;
			if (value)
			{
				RunAwake();
				RunEnable();
			}
			else RunDisable();
		}

		internal bool Message(string name, object value, bool passValue)
		{
			MethodInfo method = FindMethod(GetType(), name);
			if (method == null) return false;
			object[] args = method.GetParameters().Length == 0 ? null : new[] { passValue ? value : null };
			try
			{
				object result = method.Invoke(this, args);
				if (result is IEnumerator routine) StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo cached)) return cached;
			MethodInfo found = null;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					{
						found = m;
						if (m.GetParameters().Length == 0) break;
					}
			methods[(type, name)] = found;
			return found;
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = FindMethod(GetType(), methodName);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
			return PlayerLoop.StartCoroutine(this, (IEnumerator)method.Invoke(this, args), methodName);
		}

		public void StopCoroutine(IEnumerator routine) { PlayerLoop.StopCoroutines(this, c => c.Root == routine); }
		public void StopCoroutine(string methodName) { PlayerLoop.StopCoroutines(this, c => c.MethodName == methodName); }
		public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { PlayerLoop.Invoke(this, methodName, time); }

		public static void print(object message) { Debug.Log(message); }
	}
}
