/*
 * Keeps one looping clip playing from this object's position with linear distance falloff, and
 * each frame rescales its volume by the global sound volume from SoundManager.
 */
using UnityEngine;

public class AudioAtLocation : MonoBehaviour
{
	AudioSource source;
	
	public AudioClip clip;
	public float volume = 1f;
	
	public float minDistance = 10f;
	public float maxDistance = 25f;
	
	/// <summary>
	/// On the first enable the source does not exist yet, so the first play comes from Start; later
	/// enables resume playback.
	/// </summary>
	void OnEnable(){
		if(source != null){
			source.Play ();
		}
	}

	// Use this for initialization
	void Start ()
	{	
		if(source == null){
			source = gameObject.AddComponent<AudioSource>();
		}
		source.loop = true;	
		source.maxDistance = maxDistance;
		source.minDistance = minDistance;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.playOnAwake = false;
		
		source.clip = clip;
		source.volume = volume * SoundManager.GetVolume();
		source.Play();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (source == null) {
			return;
		}
		
		if (!source.isPlaying) {
			return;
		}

		source.volume = volume * SoundManager.GetVolume();
	}
	
	void OnDisable(){
		if(source != null){
			source.Stop ();
		}		
	}
}
