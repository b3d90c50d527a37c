/*
 * Keeps a slider in step with the music or sound volume: it shows the current value on enable and
 * writes the slider's value back through UpdateVolume.
 */
using UnityEngine;

public class VolumeFromSlider : MonoBehaviour {
	
	public enum EOfVolume{ music, sound };
	public EOfVolume forVolume;
	
	void OnEnable () {
		UISlider slider = GetComponent<UISlider>();
		if(forVolume == EOfVolume.music){
			slider.value = Runner.MusicPlayer.volume;
		} else {
			slider.value = SoundManager.GetVolume ();
		}
	}
	
	public void UpdateVolume () {
		if(UIProgressBar.current == null){
			return;
		}
		
		float targetVol = UIProgressBar.current.value;
		
		if(forVolume == EOfVolume.music){
			Runner.MusicPlayer.volume = targetVol;
		} else {
			SoundManager.SetVolume (targetVol);
			// The music volume is saved by its own setter, so only the sound volume is saved here.
			PlayerPrefs.SetFloat ("SoundManagerVolume", targetVol);
		}
	}
}
