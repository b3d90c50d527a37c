/*
 * On Start, loads the saved sound volume into SoundManager, first saving a default of 1 when none
 * exists.
 */
using UnityEngine;

public class SetVolumes : MonoBehaviour {
	
	void Start () {
		if(!PlayerPrefs.HasKey ("SoundManagerVolume")){
			PlayerPrefs.SetFloat ("SoundManagerVolume", 1f);
		}
		SoundManager.SetVolume (PlayerPrefs.GetFloat ("SoundManagerVolume"));
	}
}
