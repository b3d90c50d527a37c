/*
 * On click, opens a fixed web page through Application.OpenURL.
 */
using UnityEngine;

public class URLOnClick : MonoBehaviour {
	void OnClick() {
		Application.OpenURL("http://comedian.example/"); 
	}
}
