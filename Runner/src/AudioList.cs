/*
 * Maps string triggers to clips on every enabled instance: the static Play hands a trigger to each
 * registered list, and each list plays or stops its matching elements. An element takes its clip
 * from a fixed clip, then a per-level entry, then a weighted random pick. It plays that clip as a
 * sound effect through SoundManager or as music through MusicPlayer. Instances register on enable,
 * and on disable they unregister and stop their own playing effects.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioList : MonoBehaviour {
	
	/// <summary>
	/// Filled by OnEnable and emptied by OnDisable, so only enabled lists receive triggers.
	/// </summary>
	static List<AudioList> activeLists = new List<AudioList>();
	public static void Play(string trigger) {
		foreach(AudioList list in activeLists) {
			list.PlayAudio(trigger);
		}
	}
		
	[System.Serializable]
	public class WeightedClip{
		public AudioClip clip;
		public float weight = 1f;
		
		public WeightedClip(AudioClip forClip, float atWeight){
			clip = forClip;
			weight = atWeight;
		}
	}
	
	[System.Serializable]
	public class LevelClip{
		public Runner.LevelManager.ELevel onLevel;
		public List<WeightedClip> randomClip = new List<WeightedClip>();
		
		public AudioClip clip{
			get{
				// Weighted random pick in which null clips add no weight. With weights 1 and 3, a
				// roll of 2.5 passes the first clip (running total 1) and stops at the second
				// (total 4); the result is null when the total weight is at most 0.01.
				float totalWeight = 0f;
				foreach(WeightedClip wc in randomClip){
					totalWeight += wc.clip == null ? 0f : wc.weight;
				}
				
				if(totalWeight > .01f){
					float randomWeight = Random.Range (0f, totalWeight);
					
					float traverseWeight = 0f;
					foreach(WeightedClip wc in randomClip){
						traverseWeight += wc.clip == null ? 0f : wc.weight;
						
						if(traverseWeight > randomWeight){
							return wc.clip;
						}
					}
				}
				return null;
			}
		}
	}
	
	public enum EPlayType{ sfx, music };
	[System.Serializable]
	public class AudioElement{
		public string onTrigger;
		public EPlayType playAs;
		public AudioClip clip;
		public List<WeightedClip> randomClip = new List<WeightedClip>();
		public List<LevelClip> levelClips = new List<LevelClip>();
		public float delay;
		public bool looping;
		public float volume = 1f;
		public bool stopOnRemove = true;
		
		public AudioElement(string _onTrigger, AudioClip _clip){
			onTrigger = _onTrigger;
			clip = _clip;
		}
		
		/// <summary>
		/// Set only for sound effects, so isPlaying and Stop have no effect on elements played as
		/// music.
		/// </summary>
		AudioSource source;
		public bool isPlaying{
			get{
				if(source == null){
					return false;
				}
				return source.isPlaying;
			}
		}

		public void Play() {
			if(clip != null){
				if(playAs == EPlayType.sfx){
					source = SoundManager.PlaySFX (clip, looping, delay, volume*SoundManager.GetVolume ());
				} else {
					Runner.MusicPlayer.Instance.Play (clip, volume, looping, delay);
				}
				return;
			}
			// Used only when there is no fixed clip; a matching level entry wins over randomClip,
			// even when its own pick is null.
			LevelClip lc = levelClips.Find (l => l.onLevel == Runner.LevelManager.Instance.level);
			if(lc != null){
				if(playAs == EPlayType.sfx){
					source = SoundManager.PlaySFX (lc.clip, looping, delay, volume*SoundManager.GetVolume ());
				} else {
					Runner.MusicPlayer.Instance.Play (lc.clip, volume, looping, delay);
				}
				return;
			}
			float totalWeight = 0f;
			foreach(WeightedClip wc in randomClip){
				totalWeight += wc.clip == null ? 0f : wc.weight;
			}
			if(totalWeight > .01f){
				float randomWeight = Random.Range (0f, totalWeight);
			
				float traverseWeight = 0f;
				foreach(WeightedClip wc in randomClip){
					traverseWeight += wc.clip == null ? 0f : wc.weight;
				
					if(traverseWeight > randomWeight){
						if(playAs == EPlayType.sfx){
							source = SoundManager.PlaySFX (wc.clip, looping, delay, volume*SoundManager.GetVolume ());
						} else {
							Runner.MusicPlayer.Instance.Play (wc.clip, volume, looping, delay);
						}
						break;
					}
				}
			}
		}
		
		public void Stop(){
			if(source != null){
				source.Stop ();
			}
		}
	}

	public List<AudioElement> audioTriggers = new List<AudioElement>();

	public void PlayAudio(string trigger){
		if(string.IsNullOrEmpty (trigger)){
			return;
		}
		bool invert = false;

		// A trigger such as "StopJump" loses its four-letter prefix and stops the elements
		// listening for "Jump".
		if(trigger.StartsWith("Stop")){
			invert = true;
			trigger = trigger.Remove(0, 4);
		}

		foreach(AudioElement ae in audioTriggers){
			if(ae.onTrigger == trigger){
				if(invert){
					ae.Stop ();
				} else {
					ae.Play ();
				}
				
			}
		}
	}
	
	void OnEnable(){
		activeLists.Add(this);
	}
	
	void OnDisable(){
		activeLists.Remove (this);
		
		foreach(AudioElement ae in audioTriggers){
			if(ae.stopOnRemove && ae.isPlaying){
				ae.Stop ();
			}
		}
	}

}
