/*
 * On enable, sets the slider to (level+1)/5 plus 0.01, so level 0 shows 0.21.
 */
using UnityEngine;

namespace Runner{
public class LevelProgressBar : MonoBehaviour {
	public UISlider slider;

	void Reset(){
		if (slider == null) slider = GetComponent<UISlider>();
	}

	void OnEnable(){
		float v = (int)LevelManager.Instance.level+1;
		slider.value = v/5f+0.01f;
	}
}
}
