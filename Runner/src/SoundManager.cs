using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays sound effects from a small pool of sources on one hidden object, made on first use; a
/// source that has stopped playing is reused. The volume is only kept here: SetVolumes loads the
/// saved "SoundManagerVolume" at start and VolumeFromSlider saves it. Callers pass volumes already
/// scaled by GetVolume.
/// </summary>
public static class SoundManager
{
	static float volume = 1f;
	static GameObject sourceObject;
	static List<AudioSource> sources = new List<AudioSource>();

	public static float GetVolume()
	{
		return volume;
	}

	public static void SetVolume(float newVolume)
	{
		volume = newVolume;
	}

	/// <summary>
	/// Returns the source playing the clip, so a caller can stop it or watch isPlaying; null for a
	/// null clip. The delay is in seconds.
	/// </summary>
	public static AudioSource PlaySFX(AudioClip clip, bool loop, float delay, float volume)
	{
		if(clip == null)
			return null;

		if(sourceObject == null)
		{
			sourceObject = new GameObject("SoundManager");
			sourceObject.hideFlags = HideFlags.HideInHierarchy;
			Object.DontDestroyOnLoad(sourceObject);
			sources.Clear();
		}

		AudioSource source = sources.Find(s => !s.isPlaying);
		if(source == null)
		{
			source = sourceObject.AddComponent<AudioSource>();
			source.playOnAwake = false;
			sources.Add(source);
		}

		source.clip = clip;
		source.loop = loop;
		source.volume = volume;
		source.PlayDelayed(delay);
		return source;
	}
}
