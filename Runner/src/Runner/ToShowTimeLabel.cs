/*
 * On enable, sums the completion times saved in PlayerPrefs, splits the total into minutes and
 * seconds, and writes them to whichever labels are assigned.
 */
using UnityEngine;

namespace Runner{
public class ToShowTimeLabel : MonoBehaviour {
	public UILabel fullTextLabel;
	public UILabel minutesLabel;
	public UILabel minutesLabelLabel;
	public UILabel secondsLabel;
	public int seconds;
	public int mins;
	public bool uptoLevelOnly = false;
	public bool doubleFigMins = false;

	void OnEnable(){
		// Sums levels up to and including the current one, or every level before ELevel.end.
		int upto = (uptoLevelOnly ? (int)LevelManager.Instance.level + 1 : (int)LevelManager.ELevel.end);

		float number = 0;
		for (int i=0; i<upto; i++){
			number += PlayerPrefs.GetFloat(((LevelManager.ELevel)i).ToString() + "_completeTime");
		}

		// Fractions are dropped before splitting: 125.7 seconds gives mins 2 and seconds 5.
		seconds = (int)number;
		mins = seconds / 60;
		seconds = seconds % 60;

		// Above 60 minutes the labels show a fixed message and 60:00 instead of the real total.
		if (mins > 60){
			if (fullTextLabel != null){
				fullTextLabel.text = "A long long time!";
			}
			if (minutesLabel != null){
				minutesLabel.text = "60";
			}
			if (secondsLabel != null){
				secondsLabel.text = "00";
			}
		}
		else{

			if (fullTextLabel != null){
				// Empty under one minute; 65 seconds reads "1 minute 5 seconds."
				fullTextLabel.text = mins == 0 ? string.Empty : (mins + (mins<2 ? " minute " : " minutes ") + seconds + " seconds.");
			}

			if (minutesLabel != null){
				minutesLabel.text = mins < 10 && doubleFigMins ? "0" + mins.ToString() : mins.ToString();
			}

			if (minutesLabelLabel != null){
				minutesLabelLabel.text = mins < 2 ? " minute" : " minutes";
			}

			if (secondsLabel != null){
				// Seconds always get two digits, so 5 shows as "05".
				secondsLabel.text = seconds < 10 ? "0" + seconds.ToString() : seconds.ToString();
			}
		}
	}
}
}
