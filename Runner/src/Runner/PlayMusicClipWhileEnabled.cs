/*
 * Plays one music ID when the object is enabled and another when it is disabled; an empty ID does
 * nothing at that point.
 */
using UnityEngine;

namespace Runner {
public class PlayMusicClipWhileEnabled : MonoBehaviour {
	
	public string enableID;
	public string disableID;

	void OnEnable () {
		if(!string.IsNullOrEmpty (enableID) && Runner.MusicPlayer.Instance != null){
			Runner.MusicPlayer.Instance.PlayForID (enableID);
		}
	}
	
	void OnDisable () {
		if(!string.IsNullOrEmpty (disableID) && Runner.MusicPlayer.Instance != null){
			Runner.MusicPlayer.Instance.PlayForID (disableID);
		}
	}
}

}
