// Plain stand-in for the Unity engine: AudioSource and AudioClip, play state only (no sound device).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		[SerializeField] float m_Length;

		public AudioClip(string name, float length)
		{
			this.name = name;
			m_Length = length;
		}

		public float length { get { return m_Length; } }
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] float m_MinDistance = 1;
		[SerializeField] float m_MaxDistance = 500;
		[SerializeField] AudioRolloffMode m_RolloffMode;
		bool playing;
		double startsAt;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public float minDistance { get { return m_MinDistance; } set { m_MinDistance = value; } }
		public float maxDistance { get { return m_MaxDistance; } set { m_MaxDistance = value; } }
		public AudioRolloffMode rolloffMode { get { return m_RolloffMode; } set { m_RolloffMode = value; } }

		public void Play() { Play(0); }

		/// <summary>Starts the clip after delay samples at 44100 Hz.</summary>
		public void Play(ulong delay)
		{
			if (!gameObject.live || !enabled) return;
			playing = true;
			startsAt = Time.timeD + delay / 44100.0;
		}

		/// <summary>Starts the clip after delay seconds.</summary>
		public void PlayDelayed(float delay) { Play((ulong)(delay * 44100.0)); }

		public void Stop() { playing = false; }

		/// <summary>True from Play until a non-looping clip's length has passed (while the source is active).</summary>
		public bool isPlaying
		{
			get
			{
				if (!playing || m_Clip == null || !enabled || !gameObject.live) return false;
				return m_Loop || Time.timeD + 1E-05 < startsAt + m_Clip.length;
			}
		}
	}

	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}
}
