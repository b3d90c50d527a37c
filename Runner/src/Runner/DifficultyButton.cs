/*
 * Enables the listed buttons only when PlayerPrefs holds "unlockDifficulty" plus this index.
 * Clicking makes this index the current difficulty in LevelManager.
 */
using UnityEngine;

namespace Runner{
	public class DifficultyButton : MonoBehaviour {
		public UIButton[] disableWhenLocked;
		public int difficultyIndex = 1;
		
		void OnEnable(){
			if (PlayerPrefs.HasKey("unlockDifficulty" + difficultyIndex)){
				foreach(UIButton b in disableWhenLocked){
					b.isEnabled = true;
				}
			}
			else{
				foreach(UIButton b in disableWhenLocked){
					b.isEnabled = false;
				}
			}
		}

		void OnClick(){
			LevelManager.difficultyIndex = difficultyIndex;
		}
	}
}
