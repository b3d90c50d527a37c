/*
 * On start, marks the difficulty after the current one as unlocked.
 */
using UnityEngine;

namespace Runner{
	public class UnlockNext : MonoBehaviour {

		void Start () {
			PlayerPrefs.SetInt("unlockDifficulty" + (LevelManager.difficultyIndex+1).ToString(), 1);
		}
	}
}
