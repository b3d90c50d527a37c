/*
 * Asks MusicPlayer for a clip, or for an ID's music when no clip is set, when the object receives
 * OnClick; nothing happens without a player.
 */
using UnityEngine;

namespace Runner {
public class PlayMusicClipOnClick : MonoBehaviour {
	
	public AudioClip clip;
	public string orByID;
	public float clipVolume = 1f;
	
	void OnClick(){	
		if(clip != null && Runner.MusicPlayer.Instance != null){
			Runner.MusicPlayer.Instance.Play (clip, clipVolume);
		} else if(!string.IsNullOrEmpty (orByID) && Runner.MusicPlayer.Instance != null){
			Runner.MusicPlayer.Instance.PlayForID (orByID);
		}
	}
}

}
