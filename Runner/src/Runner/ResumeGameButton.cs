/*
 * On click, asks the gameplay controller to leave the checkpoint.
 */
using UnityEngine;

namespace Runner{
public class ResumeGameButton : MonoBehaviour {

	void OnClick(){
		GameplayController.Instance.ExitCheckpoint();
	}

}
}
