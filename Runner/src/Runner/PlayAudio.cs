/*
 * Sends ID to every enabled AudioList on Start, and sends its Stop form on disable when
 * stopOnDisable is set.
 */
using UnityEngine;

namespace Runner {
public class PlayAudio : MonoBehaviour {
	
	public string ID;
	public bool stopOnDisable = true;

	// Use this for initialization
	void Start () {
		AudioList.Play (ID);
	}
	
	void OnDisable(){
		if(stopOnDisable){
			AudioList.Play ("Stop"+ID);
		}
	}
}

}
