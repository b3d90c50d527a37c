/*
 * Asks MusicPlayer for a clip on Start and on each enable, or for an ID's music when no clip is
 * set.
 */
using UnityEngine;

namespace Runner {
public class PlayMusicClip : MonoBehaviour {
	
	public AudioClip clip;
	public string orByID;
	public bool doStartOnly;
	public float clipVolume = 1f;

	// Use this for initialization
	void Start () {
		if(clip != null && Runner.MusicPlayer.Instance != null){
			Runner.MusicPlayer.Instance.Play (clip, clipVolume);
		} else if(!string.IsNullOrEmpty (orByID) && Runner.MusicPlayer.Instance != null){
			Runner.MusicPlayer.Instance.PlayForID (orByID);
		}
		
		// With doStartOnly the component removes itself after the first request and OnEnable skips
		// playing, so the music is requested once.
		if(doStartOnly){
			Destroy (this);
		}
	}

	void OnEnable () {
		if(doStartOnly){
			return;
		}
		
		if(clip != null && Runner.MusicPlayer.Instance != null){
			Runner.MusicPlayer.Instance.Play (clip, clipVolume);
		} else if(!string.IsNullOrEmpty (orByID) && Runner.MusicPlayer.Instance != null){
			Runner.MusicPlayer.Instance.PlayForID (orByID);
		}
	}
}

}
