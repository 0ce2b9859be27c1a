// Stand-in for the Unity engine: the Animator, holding its parameters and the state that Play set; there is no state
// machine, so states change only by Play.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		readonly HashSet<int> triggers = new HashSet<int>();
		AnimatorStateInfo current;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool isInitialized { get { return runtimeAnimatorController != null && isActiveAndEnabled; } }

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return (int)~crc;
		}

		/// <summary>
		/// The layer index is ignored, so every layer reports the state last set by Play; Unity
		/// keeps a separate state for each layer.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return current; }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }

		/// <summary>
		/// The layer is ignored and the state changes at once, with no transition between states.
		/// </summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			current = new AnimatorStateInfo(stateNameHash, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
		}

		public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
		public bool GetBool(string name) { bool value; return bools.TryGetValue(StringToHash(name), out value) && value; }
		public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
		public void SetTrigger(string name) { triggers.Add(StringToHash(name)); }
		public void SetTrigger(int id) { triggers.Add(id); }

		/// <summary>Host: whether a trigger is set (set triggers stay set, as nothing consumes them).</summary>
		public bool IsTriggerSet(string name) { return triggers.Contains(StringToHash(name)); }
	}

	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(int fullPathHash, float normalizedTime)
		{
			this.fullPathHash = fullPathHash;
			this.normalizedTime = normalizedTime;
		}

		public int fullPathHash { get; }
		public float normalizedTime { get; }
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}
}
