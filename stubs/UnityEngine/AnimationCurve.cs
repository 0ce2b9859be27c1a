// Stand-in for the Unity engine: animation curves with real Hermite evaluation between keys, clamped outside them.
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] keyList;

		public AnimationCurve(params Keyframe[] keys)
		{
			keyList = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
			Array.Sort(keyList, (a, b) => a.time.CompareTo(b.time));
		}

		/// <summary>
		/// Outside the keys this stub always holds the end values; a Unity curve can instead loop
		/// or ping-pong through its wrap modes.
		/// </summary>
		public float Evaluate(float time)
		{
			if (keyList.Length == 0) return 0f;
			if (time <= keyList[0].time) return keyList[0].value;
			Keyframe last = keyList[keyList.Length - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (keyList[i].time < time) i++;
			Keyframe a = keyList[i - 1], b = keyList[i];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
				+ (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}

	public struct Keyframe
	{
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}

		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}
}
