/*
 * On click, asks the gameplay controller to save the stars.
 */
using UnityEngine;

namespace Runner{
public class SaveStarsOnClick : MonoBehaviour {

	void OnClick(){
		GameplayController.Instance.SaveStars();
	}
}
}
