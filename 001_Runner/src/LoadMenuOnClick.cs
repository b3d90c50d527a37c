using UnityEngine;
using Runner;

public class LoadMenuOnClick : MonoBehaviour {
	public string menuToLoad = string.Empty;

	void OnClick(){
		// An empty name or a missing MenusManager makes the click do nothing.
		if (MenusManager.Instance == null || string.IsNullOrEmpty(menuToLoad)) return;

		MenusManager.Instance.OpenMenu(menuToLoad);
	}
}
