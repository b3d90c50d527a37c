// Plain stand-in for the Unity engine: legacy Animation with named clips whose time advances with the frames (nothing is posed).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public sealed class AnimationState
	{
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float speed { get; set; } = 1;
		public float time { get; set; }
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip.length; } }
	}

	public sealed class Animation : Behaviour, ITicking
	{
		[Serializable]
		internal sealed class Entry
		{
			public string name;
			public AnimationClip clip;
		}

		[SerializeField] List<Entry> m_Clips = new List<Entry>();
		List<AnimationState> states;

		List<AnimationState> States
		{
			get
			{
				if (states == null)
				{
					states = new List<AnimationState>();
					foreach (Entry e in m_Clips) states.Add(NewState(e));
				}
				return states;
			}
		}

		static AnimationState NewState(Entry e)
		{
			return new AnimationState { name = e.name, clip = e.clip, wrapMode = e.clip.wrapMode };
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			Entry e = new Entry { name = newName, clip = clip };
			List<AnimationState> s = States;
			m_Clips.Add(e);
			s.Add(NewState(e));
		}

		/// <summary>The state of the clip of that name, or null.</summary>
		public AnimationState this[string name]
		{
			get { return States.Find(s => s.name == name); }
		}

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		/// <summary>Plays the clip (without rewinding it when it already plays) and stops the others; false when there is no such clip.</summary>
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = this[animation];
			if (state == null || !gameObject.live) return false;
			// The mode argument is ignored here, and every other clip is stopped and rewound,
			// whereas Unity's StopSameLayer stops only the clips on the same layer.
			foreach (AnimationState s in States)
				if (s != state) Rewind(s);
			state.enabled = true;
			return true;
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public bool isPlaying { get { return States.Exists(s => s.enabled); } }

		public void Stop()
		{
			foreach (AnimationState s in States) Rewind(s);
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) Rewind(s);
		}

		static void Rewind(AnimationState s)
		{
			s.enabled = false;
			s.time = 0;
		}

		/// <summary>
		/// Only the state times move here; unlike Unity, no curves are sampled, so no transform is
		/// posed.
		/// </summary>
		void ITicking.Tick(float deltaTime)
		{
			if (states == null || !enabled || !gameObject.live) return;
			foreach (AnimationState s in states)
			{
				if (!s.enabled) continue;
				s.time += deltaTime * s.speed;
				bool once = s.wrapMode != WrapMode.Loop && s.wrapMode != WrapMode.PingPong && s.wrapMode != WrapMode.ClampForever;
				if (once && (s.time >= s.length || s.time < 0)) Rewind(s);
			}
		}
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}
}
