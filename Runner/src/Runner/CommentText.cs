/*
 * On enable, shows the comment at the current difficulty index, when the array has an entry there.
 */
using UnityEngine;

namespace Runner{
public class CommentText : MonoBehaviour {
		public UILabel label;
		public string[] comments;

		void OnEnable(){
			if (label == null) return;

			if (comments.Length >= 0 && comments.Length > LevelManager.difficultyIndex){
				label.text = comments[LevelManager.difficultyIndex];
			}
		}
	}
}
