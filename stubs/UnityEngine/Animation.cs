// Stand-in for the Unity engine: the legacy Animation component and its states. Playing tracks each state's time by game
// time and speed; a clip ends when its time passes its length (zero for a clip without art). Nothing is posed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();

		public WrapMode wrapMode { get; set; }

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in states)
					if (state.Playing) return true;
				return false;
			}
		}

		public AnimationState this[string name] { get { return State(name); } }

		/// <summary>Host: a clip (with its length) that the component can play under the name.</summary>
		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState state = State(newName);
			state.length = clip == null ? 0f : clip.length;
		}

		AnimationState State(string name)
		{
			foreach (AnimationState state in states)
				if (state.name == name) return state;
			AnimationState added = new AnimationState(this, name);
			states.Add(added);
			return added;
		}

		public bool Play()
		{
			if (states.Count == 0) return false;
			return Play(states[0].name);
		}

		public bool Play(string animation)
		{
			foreach (AnimationState state in states)
				if (state.name != animation) state.Halt();
			State(animation).Start();
			return true;
		}

		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Stop()
		{
			foreach (AnimationState state in states) state.Halt();
		}

		public void Stop(string name) { State(name).Halt(); }

		public void Sample() { }

		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
	}

	public sealed class AnimationState
	{
		readonly Animation owner;
		bool enabled;
		float startTime;
		float timeAtStart;
		float playSpeed = 1f;

		internal AnimationState(Animation owner, string name)
		{
			this.owner = owner;
			this.name = name;
		}

		public string name { get; }
		internal float length;

		public float speed
		{
			get { return playSpeed; }
			set
			{
				timeAtStart = Elapsed();
				startTime = Time.time;
				playSpeed = value;
			}
		}

		float Elapsed() { return enabled ? timeAtStart + (Time.time - startTime) * playSpeed : timeAtStart; }

		internal bool Playing
		{
			get
			{
				if (!enabled) return false;
				return owner.wrapMode == WrapMode.Loop || Math.Abs(Elapsed()) <= length;
			}
		}

		internal void Start()
		{
			enabled = true;
			timeAtStart = 0f;
			startTime = Time.time;
		}

		internal void Halt()
		{
			enabled = false;
			timeAtStart = 0f;
		}
	}

	public sealed class AnimationClip : Object
	{
		/// <summary>Seconds; set by the host for a clip with a length.</summary>
		public float length { get; set; }
	}

	public enum WrapMode { Loop = 2 }
}
