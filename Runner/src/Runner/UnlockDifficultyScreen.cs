/*
 * Shows the first pending difficulty unlock: its description and object go on screen, it is marked
 * as shown in PlayerPrefs, and the unlock screen is displayed.
 */
using UnityEngine;

namespace Runner{
public class UnlockDifficultyScreen : MonoBehaviour {
	public UnlockInfo[] unlocks;
	public UILabel descriptionLabel;

	public void CheckUnlock(){
		bool first = true;
		foreach(UnlockInfo u in unlocks){
			// Only the first pending entry is shown; every other entry's object is hidden, pending
			// or not.
			if (first && u.toUnlock){
				descriptionLabel.text = u.description;
				u.myObject.SetActive(true);
				u.Set();
				first = false;

				UIManager.Instance.Display("UnlockScreen", UIManager.EUITransitionMode.defaultMode);
			}
			else{
				u.myObject.SetActive(false);
			}
		}
	}

	[System.Serializable]
	public class UnlockInfo{
		public string description;
		public int difficultyID = 1;
		public GameObject myObject;
		private string key = "unlockDifficulty";

		public bool toUnlock{
			get{
				// Pending means the key written by UnlockNext exists but its "_unlocked" marker
				// does not.
				if (PlayerPrefs.HasKey(key + difficultyID.ToString()) 
				    && !PlayerPrefs.HasKey(key + difficultyID.ToString() + "_unlocked"))
					return true;

				return false;
			}
		}

		public void Set(){
			PlayerPrefs.SetInt(key + difficultyID.ToString() + "_unlocked", 1);
		}
	}
}
}
