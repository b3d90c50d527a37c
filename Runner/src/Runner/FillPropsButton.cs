/*
 * On click, adds 10000 to the prop meter, if one exists.
 */
using UnityEngine;

namespace Runner{
public class FillPropsButton : MonoBehaviour {

	void OnClick(){
		if (Propometer.Instance == null) return;
		
		Propometer.Instance.AddPropValue(10000);
	}
}
}
