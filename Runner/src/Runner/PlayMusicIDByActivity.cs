using UnityEngine;

namespace Runner {
public class PlayMusicIDByActivity : MonoBehaviour {
	
	[System.Serializable]
	public class MCC{
		public string musicID;
		public GameObject watch;
		public bool whenActive = true;
	}
	public MCC[] music;

	// Use this for initialization
	void Start () {
		// Only the first entry whose watched object's own active flag matches whenActive plays.
		// activeSelf ignores the parents' state.
		foreach(MCC mcc in music){
			if(mcc.watch == null){
				continue;
			}
			if(mcc.watch.activeSelf){
				if(mcc.whenActive){
					Runner.MusicPlayer.Instance.PlayForID (mcc.musicID);
					break;
				}
			} else {
				if(!mcc.whenActive){
					Runner.MusicPlayer.Instance.PlayForID (mcc.musicID);
					break;
				}
			}
		}
	}
}

}
