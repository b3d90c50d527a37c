/*
 * Chooses starting music from the active state of watched objects.
 */
using UnityEngine;

namespace Runner {
public class PlayMusicIDByActivity : MonoBehaviour {
	
	[System.Serializable]
	public class MusicCondition{
		public string musicID;
		public GameObject watch;
		public bool whenActive = true;
	}
	public MusicCondition[] music;

	// Use this for initialization
	void Start () {
		// Conditions are tried in order and only the first match plays: an entry matches when its
		// watched object's activeSelf equals whenActive, and entries without a watched object are
		// skipped.
		foreach(MusicCondition condition in music){
			if(condition.watch == null){
				continue;
			}
			if(condition.watch.activeSelf){
				if(condition.whenActive){
					Runner.MusicPlayer.Instance.PlayForID (condition.musicID);
					break;
				}
			} else {
				if(!condition.whenActive){
					Runner.MusicPlayer.Instance.PlayForID (condition.musicID);
					break;
				}
			}
		}
	}
}

}
