using UnityEngine;
using Runner;

public class LoadMenuOnClick : MonoBehaviour {
	public string menuToLoad = string.Empty;

	void OnClick(){
		// An empty name or a missing UIManager makes the click do nothing.
		if (UIManager.Instance == null || string.IsNullOrEmpty(menuToLoad)) return;

		UIManager.Instance.Display(menuToLoad);
	}
}
