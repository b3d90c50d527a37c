/*
 * On each enable, saves the stars first, then clears them, passing accumulate.
 */
using UnityEngine;

namespace Runner{
public class SaveStarsOnEnable : MonoBehaviour {
	public bool accumulate = true;

	void OnEnable(){
		GameplayController.Instance.SaveStars();
		GameplayController.Instance.ClearStars(accumulate);
	}
}
}
