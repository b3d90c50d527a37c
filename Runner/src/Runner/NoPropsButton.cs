/*
 * Clicking toggles the shared Propometer.disableProps flag; each frame enableWhileInvincible is
 * shown only while props are disabled.
 */
using UnityEngine;
using Runner.Lanes;

namespace Runner{
public class NoPropsButton : MonoBehaviour {
	public GameObject enableWhileInvincible;

	void OnClick(){
		Propometer.disableProps = !Propometer.disableProps;
	}
	
	void Update(){
		if (enableWhileInvincible == null) return;
		
		if (Propometer.disableProps){
			enableWhileInvincible.SetActive(true);
		}
		else{
			enableWhileInvincible.SetActive(false);	
		}
	}
}
}
