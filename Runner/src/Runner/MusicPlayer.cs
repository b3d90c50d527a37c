/*
 * Plays music by crossfading between two sources, plus one separate ambient source, chosen by
 * level, checkpoint, string ID or raw clip. Each Play call loads the idle source and makes it
 * primary. Update then ramps the primary's level up and the other's down, and SourceVol combines
 * those levels with the saved music volume and the duck factor. Ambient volume follows
 * SoundManager's volume instead and fades in after each new ambient clip. The music volume is
 * stored in PlayerPrefs and read back on enable.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Runner {
public class MusicPlayer : Singleton<MusicPlayer> {
	
	public List<LevelMusic> levelMusic = new List<LevelMusic>();
	[System.Serializable]
	public class LevelMusic{
		public LevelManager.ELevel level;
		
		public AudioClip clip;
		public float clipVolume = 1f;
		public float clipDelay = 0f;
		public bool clipLooping = true;

		public AudioClip checkpointClip;
		public float checkpointClipVolume = 1f;
		public float checkpointClipDelay = 0f;
		public bool checkpointClipLooping = true;
		
		public AudioClip ambientClip;
		public float ambientClipVolume = 1f;
		public float ambientClipDelay = 0f;
		public bool ambientClipLooping = true;
	}
	
	public List<IDMusic> idMusic = new List<IDMusic>();
	[System.Serializable]
	public class IDMusic{
		public string id;
		
		public AudioClip clip;
		public float clipVolume = 1f;
		public float clipDelay = 0f;
		public bool clipLooping = true;
		
		public EEffect noAudioEffect;
	}
	public enum EEffect{ none, duckMusic, unduckMusic, stopMusic };
	
	AudioSource mySource1;
	float source1Vol = 1f;
	float targetS1Vol = 1f;
	
	AudioSource mySource2;
	float source2Vol = 1f;
	float targetS2Vol = 1f;
	
	AudioSource myAmbientSource;
	float ambientSourceVol = 1f;
	float ambientFadeVol;
	
	/// <summary>
	/// Multiplier set to duckingVolume or 1 by ID entries that carry no clip; it applies to all
	/// three sources.
	/// </summary>
	float duckVolume = 1f;
	public float duckingVolume = .5f;
	
	public float crossfadeTime = 2f;
	/// <summary>
	/// Which source (1 or 2) is fading in; Play switches it to the source it just loaded.
	/// </summary>
	int primarySource = 1;
	
	/// <summary>
	/// Static, so it can be read and set without an instance; the setter reapplies source volumes
	/// when an instance exists and saves the value.
	/// </summary>
	static float _volume = 1f;
	public static float volume{
		get{
			return _volume;
		}
		set{
			_volume = value;
			
			if(Instance != null){
				Instance.SourceVol ();
			}
			
			PlayerPrefs.SetFloat ("RunnerMusicVolume", _volume);
		}
	}
	
	protected void SourceVol(){
		if(mySource1 != null){
			mySource1.volume = source1Vol * _volume * duckVolume;
		}
		if(mySource2 != null){
			mySource2.volume = source2Vol * _volume * duckVolume;
		}
		if(myAmbientSource != null){
			// Ambient uses the sound-effect volume, not the music volume, so the music slider
			// leaves it unchanged.
			myAmbientSource.volume = ambientSourceVol * duckVolume * SoundManager.GetVolume() * ambientFadeVol;
		}
	}
		
	// Use this for initialization
	void OnEnable () {
		// Destroying a duplicate keeps a single player; Start checks again so the duplicate
		// neither adds sources nor calls DontDestroyOnLoad.
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		
		if(!PlayerPrefs.HasKey ("RunnerMusicVolume")){
			PlayerPrefs.SetFloat ("RunnerMusicVolume", 1f);
		}
		_volume = PlayerPrefs.GetFloat ("RunnerMusicVolume");
	}
	
	void Start(){
		if(Instance != null && Instance != this){
			return;
		}
		InitSource ();
		DontDestroyOnLoad (gameObject);
	}
	
	void InitSource ()
	{
		if(mySource1 == null){
			mySource1 = gameObject.AddComponent<AudioSource>();
		}
		if(mySource2 == null){
			mySource2 = gameObject.AddComponent<AudioSource>();
		}
		if(myAmbientSource == null){
			myAmbientSource = gameObject.AddComponent<AudioSource>();
		}	
	}

	// Update is called once per frame
	void Update () {
		if(primarySource == 1){
			// With crossfadeTime 2, a level moves 0.5 per second, so a fade from 0 to 1 takes 2
			// seconds; clamping caps each level at its target volume.
			source1Vol += Time.deltaTime / crossfadeTime;
			source1Vol = Mathf.Clamp (source1Vol, 0f, targetS1Vol);
			source2Vol -= Time.deltaTime / crossfadeTime;
			source2Vol = Mathf.Clamp (source2Vol, 0f, targetS2Vol);
		} else {
			source1Vol -= Time.deltaTime / crossfadeTime;
			source1Vol = Mathf.Clamp (source1Vol, 0f, targetS1Vol);
			source2Vol += Time.deltaTime / crossfadeTime;
			source2Vol = Mathf.Clamp (source2Vol, 0f, targetS2Vol);
		}
		
		// Ambient fades in at 0.3 per second and reaches full level about 3.3 seconds after
		// PlayAmbient resets it to 0.
		ambientFadeVol = Mathf.Clamp01(ambientFadeVol + Time.deltaTime * .3f);
		
		SourceVol ();
	}

#region level Music
	public void PlayForLevel(LevelManager.ELevel level){
		LevelMusic music = levelMusic.Find (l => l.level == level);
		if(music == null){
			return;
		}
		InitSource ();
		Play (music.clip, music.clipVolume, music.clipLooping, music.clipDelay);
		PlayAmbient (music.ambientClip, music.ambientClipVolume, music.ambientClipLooping, music.ambientClipDelay);
	}
	
	public void PlayForCheckpoint(LevelManager.ELevel level){
		LevelMusic music = levelMusic.Find (l => l.level == level);
		if(music == null){
			return;
		}
		InitSource ();
		Play (music.checkpointClip, music.checkpointClipVolume, music.checkpointClipLooping, music.checkpointClipDelay);
	}
#endregion
	
#region Raw Audio
	public void Play (AudioClip clip, float volume){
		if(clip == null){
			return;
		}
		InitSource ();
		Play (clip, volume, true, 0f);
	}
	
	public void Play(AudioClip clip, float volume, bool looping, float delay){
		if(clip == null){
			return;
		}
		InitSource ();
		// Asking for the clip already playing on the primary source does nothing, so re-triggering
		// never restarts it; a stopped one starts again.
		AudioSource primary = primarySource == 1 ? mySource1 : mySource2;
		if(primary.isPlaying && primary.clip == clip){
			return;
		}
		
		// The clip goes on the non-primary source and starts from that source's current level,
		// rising to its target while the old primary fades out.
		if(primarySource == 1){
			mySource2.clip = clip;
			// The delay is in seconds.
			mySource2.PlayDelayed (delay);
			targetS2Vol = volume;
			mySource2.loop = looping;
			primarySource = 2;
		} else {
			mySource1.clip = clip;
			mySource1.PlayDelayed (delay);
			targetS1Vol = volume;
			mySource1.loop = looping;
			primarySource = 1;
		}
	}
#endregion
	
#region ID Music
	public void PlayForID(string id){
		if(string.IsNullOrEmpty (id)){
			return;
		}
		IDMusic music = idMusic.Find (l => l.id == id);
		if(music == null){
			return;
		}
		InitSource ();
		
		// An entry without a clip applies its effect instead: it ducks, restores the duck factor,
		// or stops all three sources; stopping leaves primarySource and the fade levels as they
		// are.
		if(music.clip == null){
			if(music.noAudioEffect == EEffect.duckMusic){
				duckVolume = duckingVolume;
				SourceVol ();
			} else if(music.noAudioEffect == EEffect.unduckMusic){
				duckVolume = 1f;
				SourceVol ();
			} else if(music.noAudioEffect == EEffect.stopMusic){
				mySource1.Stop ();
				mySource2.Stop ();
				myAmbientSource.Stop ();
			}
			return;
		}
		
		Play (music.clip, music.clipVolume, music.clipLooping, music.clipDelay);
	}
#endregion
	
	public void PlayAmbient(AudioClip clip, float volume, bool looping, float delay){
		if(clip == null){
			return;
		}
		InitSource ();
		// Asking again for the ambient clip already playing keeps it going without resetting the
		// fade.
		if(myAmbientSource.isPlaying && myAmbientSource.clip == clip){
			return;
		}
		myAmbientSource.clip = clip;
		myAmbientSource.PlayDelayed (delay);
		myAmbientSource.loop = looping;
		ambientSourceVol = volume;
		ambientFadeVol = 0f;
		
		SourceVol ();
	}
	
	public void StopAmbient(){
		if(myAmbientSource == null){
			return;
		}
		myAmbientSource.Stop ();
	}
}

}
