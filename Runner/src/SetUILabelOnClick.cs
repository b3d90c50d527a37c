/*
 * On click, writes setTo into the label; an empty setTo or a missing label skips it.
 */
using UnityEngine;

public class SetUILabelOnClick : MonoBehaviour {
	public UILabel label;
	public string setTo = string.Empty;

	void OnClick(){
		if (string.IsNullOrEmpty(setTo) || label == null) return;

		label.text = setTo;
	}
}
