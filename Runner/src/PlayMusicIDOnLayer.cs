using UnityEngine;

public class PlayMusicIDOnLayer : MonoBehaviour {
	
	InterfaceLayer layer;
	/// <summary>
	/// Subscribes on enable and unsubscribes on disable, so a disabled component reacts to nothing
	/// and handlers are never added twice. Hide stays subscribed while the layer itself deactivates
	/// this object, since the layer raises onHideComplete only after deactivating it.
	/// </summary>
	void OnEnable () {
		layer = GetComponent<InterfaceLayer>();
		if(layer == null){
			return;
		}
		layer.onShowComplete += Show;
		layer.onHideComplete -= Hide;
		layer.onHideComplete += Hide;
	}
	
	void OnDisable () {
		if(layer == null){
			return;
		}
		layer.onShowComplete -= Show;
		if(gameObject.activeSelf){
			layer.onHideComplete -= Hide;
		}
	}
	
	public string whenIn;
	public MusicCondition[] conditionalIn;
	
	/// <summary>
	/// whenIn plays first, then the first matching conditional entry. A later Play replaces the
	/// earlier one through the crossfade.
	/// </summary>
	void Show () {
		if(!string.IsNullOrEmpty (whenIn)){
			Runner.MusicPlayer.Instance.PlayForID (whenIn);
		}
		
		// Only the first entry whose watched object's own active flag matches whenActive is used.
		foreach(MusicCondition condition in conditionalIn){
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
	

	public string whenOut;
	public MusicCondition[] conditionalOut;
	
	/// <summary>
	/// Follows the same order as Show: the fixed ID first, then the first matching conditional
	/// entry.
	/// </summary>
	void Hide () {
		if(!string.IsNullOrEmpty (whenOut)){
			Runner.MusicPlayer.Instance.PlayForID (whenOut);
		}
		
		foreach(MusicCondition condition in conditionalOut){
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
	
	[System.Serializable]
	public class MusicCondition{
		public string musicID;
		public GameObject watch;
		public bool whenActive = true;
	}	
}
