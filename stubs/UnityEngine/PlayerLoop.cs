// Stand-in for the Unity engine: the player loop. This is the stand-in's own addition: the start and the tests call it
// to advance frames (Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, OnGUI, end of frame, pending destroys).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		/// <summary>Unscaled seconds that one frame lasts.</summary>
		public static float FrameStep = 1f / 60f;

		/// <summary>Exceptions thrown by the game's messages, coroutines and invokes (also logged).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invocations = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Action> frameStartActions = new List<Action>();

		sealed class Invocation
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Due;
		}

		internal static void Register(MonoBehaviour behaviour) { behaviours.Add(behaviour); }

		/// <summary>Runs actions (such as scene loads) at the start of the next frame.</summary>
		internal static void AtFrameStart(Action action) { frameStartActions.Add(action); }

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++) Frame();
		}

		/// <summary>Runs frames for the given unscaled seconds.</summary>
		public static void Seconds(float seconds)
		{
			Frames(Mathf.CeilToInt(seconds / FrameStep - 0.0001f));
		}

		/// <summary>Runs frames until the condition holds; false when maxFrames pass first.</summary>
		public static bool Until(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		static bool inFrame;

		public static void Frame()
		{
			inFrame = true;
			Time.unscaledDeltaTime = FrameStep;
			Time.frameDelta = Mathf.Min(FrameStep, Time.maximumDeltaTime) * Time.timeScale;
			Time.time += Time.frameDelta;
			Time.unscaledTime += FrameStep;
			Time.realtimeSinceStartup += FrameStep;
			Input.BeginFrame();

			List<Action> starting = new List<Action>(frameStartActions);
			frameStartActions.Clear();
			foreach (Action action in starting) Guard(action);

			MonoBehaviour[] snapshot = Snapshot();
			foreach (MonoBehaviour b in snapshot)
				if (!b.started && Runs(b))
				{
					b.started = true;
					b.Message("Start", null, false);
				}

			Time.inFixedUpdate = true;
			while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 0.00001f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				foreach (MonoBehaviour b in Snapshot())
					if (b.started && Runs(b)) b.Message("FixedUpdate", null, false);
				RunCoroutines(c => c.Waiting is WaitForFixedUpdate);
			}
			Time.inFixedUpdate = false;

			foreach (MonoBehaviour b in Snapshot())
				if (b.started && Runs(b)) b.Message("Update", null, false);

			RunCoroutines(ReadyInUpdate);
			RunInvocations();

			foreach (MonoBehaviour b in Snapshot())
				if (b.started && Runs(b)) b.Message("LateUpdate", null, false);

			// OnGUI is sent once per frame here. Unity sends it once per GUI event, so it can run
			// several times in a frame.
			foreach (MonoBehaviour b in Snapshot())
				if (b.started && Runs(b)) b.Message("OnGUI", null, false);

			RunCoroutines(c => c.Waiting is WaitForEndOfFrame);
			RunDestroys();
			Time.frameCount++;
			inFrame = false;
		}

		static bool Runs(MonoBehaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObject != null && b.gameObject.activeInHierarchy;
		}

		static MonoBehaviour[] Snapshot()
		{
			behaviours.RemoveAll(b => b.destroyed);
			return behaviours.ToArray();
		}

		/// <summary>Delivers an engine message (OnApplicationPause, OnLevelWasLoaded, ...) to every active behaviour.</summary>
		public static void SendToAll(string message, object value)
		{
			foreach (MonoBehaviour b in Snapshot())
				if (!b.destroyed && b.gameObject.activeInHierarchy) b.Message(message, value, true);
		}

		internal static void Guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine { Owner = owner, Root = routine, MethodName = methodName };
			coroutine.Stack.Push(routine);
			coroutines.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in coroutines)
				if (c.Owner == (object)owner && match(c)) c.Done = true;
		}

		static bool ReadyInUpdate(Coroutine c)
		{
			object w = c.Waiting;
			if (w is WaitForFixedUpdate || w is WaitForEndOfFrame) return false;
			if (Time.frameCount < c.WakeFrame) return false;
			if (w is WaitForSeconds) return Time.time >= c.WakeTime - 0.00001f;
			if (w is Coroutine other) return other.Done;
			if (w is CustomYieldInstruction custom) return !custom.keepWaiting;
			if (w is AsyncOperation operation) return operation.isDone;
			return true;
		}

		static void RunCoroutines(Predicate<Coroutine> ready)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.Done) continue;
				if (c.Owner.destroyed || !c.Owner.gameObject.activeInHierarchy)
				{
					c.Done = true;
					continue;
				}
				if (ready(c)) Advance(c);
			}
			coroutines.RemoveAll(c => c.Done);
		}

		static void Advance(Coroutine c)
		{
			while (!c.Done)
			{
				IEnumerator top = c.Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.Done = true;
					return;
				}
				if (!moved)
				{
					c.Stack.Pop();
					if (c.Stack.Count == 0) c.Done = true;
					continue;
				}
				object current = top.Current;
				c.Waiting = current;
				c.WakeFrame = inFrame ? Time.frameCount + 1 : Time.frameCount;
				if (current is WaitForSeconds seconds)
				{
					c.WakeTime = Time.time + seconds.Seconds;
					return;
				}
				if (current is Coroutine other && other.Done) continue;
				if (current is CustomYieldInstruction || current is YieldInstruction) return;
				if (current is IEnumerator nested)
				{
					c.Stack.Push(nested);
					continue;
				}
				return;
			}
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time)
		{
			invocations.Add(new Invocation { Owner = owner, Method = method, Due = Time.time + time });
		}

		static void RunInvocations()
		{
			foreach (Invocation i in invocations.ToArray())
			{
				if (i.Owner.destroyed)
				{
					invocations.Remove(i);
					continue;
				}
				if (Time.time < i.Due - 0.00001f || !invocations.Contains(i)) continue;
				invocations.Remove(i);
				if (i.Owner.gameObject.activeInHierarchy) i.Owner.Message(i.Method, null, false);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> pending in pendingDestroys.ToArray())
			{
				if (Time.time < pending.Value - 0.00001f) continue;
				pendingDestroys.Remove(pending);
				if (pending.Key) pending.Key.DestroyNow();
			}
		}

		/// <summary>Destroys every object and clears time, scenes, input and messages, as a fresh start of the engine.</summary>
		public static void Reset()
		{
			foreach (GameObject go in GameObject.Live.ToArray())
				if (go.transform.parent == null) go.DestroyNow();
			GameObject.Live.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invocations.Clear();
			pendingDestroys.Clear();
			frameStartActions.Clear();
			Exceptions.Clear();
			Time.time = Time.unscaledTime = Time.realtimeSinceStartup = Time.fixedTime = Time.levelLoadTime = 0f;
			Time.frameCount = 0;
			inFrame = false;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			Input.ResetState();
			SceneManager.ResetScenes();
		}
	}
}
