using UnityEngine;
using System.Collections;
using Runner;

///<summary>
/// This class shows a fade screen transition that retries the level once it has been shown.
///</summary>
public class FadeTransitionScreen : MonoBehaviour {
	public enum EFadeTask{
		pauseTryAgain,
	}

	public static EFadeTask task = EFadeTask.pauseTryAgain;

	private InterfaceLayer layer;

	void OnEnable(){
		layer = GetComponent<InterfaceLayer>();
		if (layer == null) return;

		// Subscribes on enable and unsubscribes on disable so that no handler is added twice.
		layer.onShowComplete += InComplete;
	}

	void OnDisable(){
		if (layer == null) return;

		layer.onShowComplete -= InComplete;
	}
	
	/// <summary>
	/// Retries once the fade finishes showing, then hides this layer after the retry coroutine
	/// completes.
	/// </summary>
	void InComplete(){
		if (task == EFadeTask.pauseTryAgain)
			StartCoroutine(WaitOnCoroutine(GameplayController.Instance.StartCoroutine(GameplayController.Instance.Retry())));
	}

	IEnumerator WaitOnCoroutine(Coroutine c){
		yield return c;
		if (layer != null)
			UIManager.Instance.Hide(layer.layerName);
	}
}
