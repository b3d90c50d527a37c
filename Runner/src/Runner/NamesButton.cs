/*
 * Clicking toggles the shared LaneTile.showNames flag; each frame enableWhileInvincible is shown
 * only while the flag is on.
 */
using UnityEngine;
using Runner.Lanes;

namespace Runner{
public class NamesButton : MonoBehaviour {
	public GameObject enableWhileInvincible;

	void OnClick(){
		LaneTile.showNames = !LaneTile.showNames;
	}
	
	void Update(){
		if (enableWhileInvincible == null) return;
		
		if (LaneTile.showNames){
			enableWhileInvincible.SetActive(true);
		}
		else{
			enableWhileInvincible.SetActive(false);	
		}
	}
}
}
