/*
 * Holds references for a checkpoint; DisableForEnd deactivates and UndoDisable reactivates each
 * object in disableAtEnd, skipping null entries.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour {
	public GameObject[] disableAtEnd;
	public UITweener whiteOutTween;
	public UITweener unwhiteOutTween;
	public UISprite sprite;
	public GameObject whiteoutObject;

	public void DisableForEnd(){
		foreach(GameObject g in disableAtEnd){
			if (g != null) g.SetActive(false);
		}
	}
	
	public void UndoDisable(){
		foreach(GameObject g in disableAtEnd){
			if (g != null) g.SetActive(true);
		}
	}
}
