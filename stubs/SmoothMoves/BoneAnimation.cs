// Plain stand-in for the SmoothMoves bone animator: plays named clips as frames pass and raises their user triggers.
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
	public class BoneAnimation : MonoBehaviour
	{
		/// <summary>
		/// The renderer drawing the model; found or added on Awake when none is assigned.
		/// </summary>
		public Renderer mRenderer;

		[SerializeField]
		private List<AnimationClipSM> clips = new List<AnimationClipSM>();

		// One state per clip, made as the clips are first looked at (a copy makes its own).
		private List<AnimationStateSM> states = new List<AnimationStateSM>();
		private AnimationStateSM playing;
		private UserTriggerDelegate userTriggerDelegates;

		void Awake()
		{
			if (mRenderer == null)
				mRenderer = GetComponent<Renderer>();
			if (mRenderer == null)
				mRenderer = gameObject.AddComponent<MeshRenderer>();
		}

		/// <summary>
		/// Adds a clip (the host's: what the model file would hold).
		/// </summary>
		public void AddClip(string name, float length, bool loop)
		{
			AnimationClipSM clip = new AnimationClipSM();
			clip.name = name;
			clip.length = length;
			clip.loop = loop;
			clips.Add(clip);
		}

		/// <summary>
		/// Adds a user-trigger tag at a time of a clip added before (the host's).
		/// </summary>
		public void AddUserTrigger(string clipName, float time, string tag)
		{
			AnimationClipSM clip = this[clipName].clip;
			clip.triggerTimes.Add(time);
			clip.triggerTags.Add(tag);
		}

		/// <summary>
		/// The state of the named clip, or null when there is none.
		/// </summary>
		public AnimationStateSM this[string name]
		{
			get
			{
				for (int i = states.Count; i < clips.Count; i++)
					states.Add(new AnimationStateSM(clips[i]));
				for (int i = 0; i < states.Count; i++)
				{
					if (states[i].name == name)
						return states[i];
				}
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				return playing != null;
			}
		}

		public bool IsPlaying(string name)
		{
			return playing != null && playing.name == name;
		}

		/// <summary>
		/// Plays the named clip and stops the others; a clip already playing goes on where it is.
		/// </summary>
		public void Play(string name)
		{
			AnimationStateSM state = this[name];
			if (state == null || state == playing)
				return;

			if (playing != null)
				playing.time = 0f;
			state.time = 0f;
			playing = state;
		}

		/// <summary>
		/// The model has one layer, so every mode stops the other clips.
		/// </summary>
		public void Play(string name, PlayMode mode)
		{
			Play(name);
		}

		public void Stop()
		{
			if (playing != null)
				playing.time = 0f;
			playing = null;
		}

		public void Stop(string name)
		{
			if (IsPlaying(name))
				Stop();
		}

		public void RegisterUserTriggerDelegate(UserTriggerDelegate userTriggerDelegate)
		{
			userTriggerDelegates += userTriggerDelegate;
		}

		void Update()
		{
			if (playing == null)
				return;

			AnimationStateSM state = playing;
			AnimationClipSM clip = state.clip;
			float from = state.time;
			float to = from + Time.deltaTime * state.speed;
			bool ended = !clip.loop && to >= clip.length;
			if (ended)
			{
				to = clip.length;
				Stop();
			}
			else
				state.time = to;

			if (userTriggerDelegates == null || clip.triggerTimes.Count == 0 || to <= from || clip.length <= 0f)
				return;

			// Tags whose time falls in [from, to), every loop over; a once clip's end is included.
			List<string> tags = null;
			int lastLoop = clip.loop ? (int)(to / clip.length) : 0;
			for (int loop = (int)(from / clip.length); loop <= lastLoop; loop++)
			{
				for (int i = 0; i < clip.triggerTimes.Count; i++)
				{
					float at = loop * clip.length + clip.triggerTimes[i];
					if (at >= from && (at < to || (ended && at <= to)))
					{
						if (tags == null)
							tags = new List<string>();
						tags.Add(clip.triggerTags[i]);
					}
				}
			}

			if (tags == null)
				return;
			foreach (string tag in tags)
			{
				UserTriggerEvent e = new UserTriggerEvent();
				e.tag = tag;
				e.boneTransform = transform;
				userTriggerDelegates(e);
			}
		}
	}
}
