using System;
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;
using UnityEngine;
using Runner.Lanes;

namespace Runner
{
	public class CharacterManager : Singleton<CharacterManager>
	{
		[Serializable]
		public class AnimationEffect
		{	
			public string onTag = string.Empty;
			public GameObject prefabToCreate = null;
			public Transform objectToSet = null;
			public bool setToActive = true;
			public AudioClip audioClip = null;
			public Vector3 localSpaceOffset = Vector3.zero;
			public MonoUserTrigger monoTrigger = null;
			public List<MonoUserTrigger> moreMonoTriggers = null;
			public List<string> triggersWithID = new List<string>();
		}
		
		public enum ECharacterMode
		{
			normal, 
			octopus, 
			magnet
		}
		
		[Serializable]
		public class ValidAnimationsForMode
		{
			public ECharacterMode mode;
			public List<string> animations = new List<string>();
		}
		
		public enum ECharacterState
		{
			running,
			crashed,
			sliding,
			jumpingUp,
			jumpingHang,
			jumpingFall,
			switchingLanes,
			specialMode,
			none
		}

		public enum EInvincibleEffect
		{
			shield,
			flash
		}

		public bool forceNoTurn=false;

		[SerializeField]
		private Animation baseAnchorAnimation = null;

		[SerializeField]
		private Animation anchorAnimation = null;

		private TargetPosition anchorTargetter;

		[SerializeField]
		private Animation visualsAnchorAnimation = null;

		[SerializeField]
		private float startingValueAlongLane = 0.05f;

		[SerializeField]
		private float jumpHeight = 1.315f;

		[SerializeField]
		private List<ValidAnimationsForMode> modeAnimations = new List<ValidAnimationsForMode>();

		[SerializeField]			//we just give enough so we dont hear the same sound too often... 5 sets if each lane
		private List<WeightedClip> bumpClips = new List<WeightedClip>();
		private float lastBumpTime = -100f;
		[SerializeField] float bumpVolume = 1f;

		[SerializeField]
		private SmoothMoves.BoneAnimation charIntroBones = null;
		[SerializeField]
		private SmoothMoves.BoneAnimation charGameplayBones = null;
		[SerializeField]
		private SmoothMoves.BoneAnimation charCheckpointBones = null;

		[SerializeField]
		private Collider topCollider = null;

		[SerializeField]
		private TriggerZone leftZone = null;
		[SerializeField]
		private TriggerZone rightZone = null;

		[SerializeField]
		private List<AnimationEffect> userTriggerCreator = new List<AnimationEffect>();

		[Serializable]
		public class WeightedClip
		{
			public WeightedClip(AudioClip forClip, float atWeight){clip = forClip; weight = atWeight;}
			public AudioClip clip = null;
			public float weight = 1f;
		}
		/// <summary>
		/// Returns null if the last request was under half a second ago. The timestamp is updated
		/// even when no clip is picked, so calls in quick succession stay silent.
		/// </summary>
		private AudioClip sfxOnBump
		{
			get
			{
				if(UnityEngine.Time.time-lastBumpTime<.5f)return null;

				lastBumpTime = UnityEngine.Time.time;

				// Clips that are null count as zero weight, so they are never picked.
				float total = 0f;
				foreach(WeightedClip w in bumpClips)
				{
					total+=w.clip==null?0f:w.weight;
				}

				if(total>.01f)
				{
					// Weighted pick. With weights 1 and 3 the total is 4, and r = 2.5 first passes
					// the running total at 4, so the second clip plays (a 3-in-4 chance).
					float r = UnityEngine.Random.Range(0f,total);
					total=0f;
					foreach(WeightedClip w in bumpClips)
					{
						total+=w.clip==null?0f:w.weight;
						if(total>r)
							return w.clip;
					}
				}
				return null;
			}
		}

		private bool _isActive = true;
		public bool isActive
		{
			get { return _isActive; }
			set{ _isActive = value; }
		}

		[Serializable]
		public class KeyAtTile
		{
			public string key = string.Empty;
			public int atTile = -1;

			bool beenSet = false;
			public void Set()
			{
				if(beenSet)return;

				PlayerPrefs.SetInt(key, 1);
				Debug.Log("key set for reaching tile " + atTile + "   [" + key + "]");
				beenSet = true;
			}
		}

		[SerializeField]
		private		KeyAtTile[] keysAt;

		public bool logTriggers = false;
		public bool allowInput=false;

		private bool _invincibleCheat = false;
		public bool isInvincibleCheatActive
		{
			get{ return _invincibleCheat; }
			set{ _invincibleCheat = value; }
		}
		private bool _invincible = false;
		public bool isInvincible
		{
			get{ return _invincible; }
			set{ _invincible = value; }
		}

		private int currentLane = 0;

		private List<Vector3> nodes;

		private ECharacterState state = ECharacterState.none;
		public ECharacterState myState{get{return state;}}
		
		protected string characterMode = "Lee";
		
		protected string runAnim = string.Empty;
		
		protected string _activeAnimation = string.Empty;
		protected string activeFullAnimationName = string.Empty;

		private SmoothMoves.BoneAnimation charBones;
		private float prevSpeed = -1f;

		public bool checkSideChangesForBlocks = true;
		public bool allowJump = true;
		public bool allowSlide = true;

		/// <summary>
		/// Full animation name is the animation name as used by SmoothMoves.
		/// This function exists becase the character bones are named uniquely for 
		/// each character. Each character has has sort of name header followed by "_" then the
		/// animation name. 
		/// For isntance, here is the name for the normal characters Run animation
		/// CHAR_Lee_Run
		/// </summary>
		/// <returns>The animation name.</returns>
		/// <param name="a">The animation name without the prepended character name</param>
		private string FullAnimName(string a)
		{
			return "CHAR_" + characterMode + "_" + a;
		}

		/// <summary>
		/// Determines whether this instance has the animation with the specified name.
		/// </summary>
		/// <returns><c>true</c> if this instance has animation the specified a; otherwise, <c>false</c>.</returns>
		/// <param name="a"><c>The animation name.</c></param>
		public bool HasAnimation(string a)
		{
			// Reports false whenever the intro or checkpoint model is active. CharAnim therefore
			// does nothing outside gameplay.
			if(charBones!=charGameplayBones)
			{
				Debug.Log("char bones not gameplay");
				return false;
			}

			ValidAnimationsForMode m=null;
			switch(characterMode)
			{
			case "Lee":
				m = modeAnimations.Find(delegate(ValidAnimationsForMode entry)
				{
					return entry.mode==ECharacterMode.normal;
				});
				if(m!=null&&m.animations.Contains(a))return true;
				break;
			case "Octo":
				m = modeAnimations.Find(delegate(ValidAnimationsForMode entry)
				{
					return entry.mode==ECharacterMode.octopus;
				});
				if(m!=null&&m.animations.Contains(a))return true;
				break;
			case "Magnet":
				m = modeAnimations.Find(delegate(ValidAnimationsForMode entry)
				{
					return entry.mode==ECharacterMode.magnet;
				});
				if(m!=null&&m.animations.Contains(a))return true;
				break;
			}
			
			return false;
		}

		/// <summary>
		/// Sets the character mode. This also sets the run animation so that when the character starts running,
		/// the right animation is played.
		/// </summary>
		/// <param name="mode">The animation set to use.</param>
		public void SetCharacterMode(ECharacterMode mode)
		{
			ValidAnimationsForMode m=null;
			switch(mode)
			{
			case ECharacterMode.normal:
				m = modeAnimations.Find(delegate(ValidAnimationsForMode entry)
					{
						return entry.mode==ECharacterMode.normal;
					});
				// Only leaving Octo or Magnet can animate the switch. Either way characterMode is
				// set right after, so later CharAnim calls use the Lee names.
				if(characterMode=="Octo"||characterMode=="Magnet")
				{
					if(m!=null&&m.animations.Contains(_activeAnimation))
					{
						StartCoroutine(SwitchAnimations("Lee"));
					}
				}
				characterMode = "Lee";
				break;
			case ECharacterMode.octopus:
				m = modeAnimations.Find(delegate(ValidAnimationsForMode entry)
					{
						return entry.mode==ECharacterMode.octopus;
					});
				// The transition only plays when coming from Lee and the new mode has the current
				// animation. Otherwise the mode still changes at once.
				if(characterMode=="Lee"&&m!=null&&m.animations.Contains(_activeAnimation))
				{
					StartCoroutine(SwitchAnimations("Octo"));
				}
				else
				{
					Debug.LogWarning("Could not switch to octo with active animation - " + _activeAnimation);
				}
				characterMode = "Octo";
				break;
			case ECharacterMode.magnet:
				m = modeAnimations.Find(delegate(ValidAnimationsForMode entry)
					{
						return entry.mode==ECharacterMode.magnet;
					});
				if(characterMode=="Lee"&&m!=null&&m.animations.Contains(_activeAnimation))
				{
					StartCoroutine(SwitchAnimations("Magnet"));
				}
				characterMode = "Magnet";
				break;
			}
			
			// Keeps runAnim in step with the new prefix, because Update compares it against
			// activeFullAnimationName to decide the run speed.
			runAnim = FullAnimName("Run");
		}

		/// <summary>
		/// Special coroutine that transitions character mode while playing an animation. This animation adds a cute effect and transition
		/// into the new character mode. It then calls the specified character mode.
		/// </summary>
		/// <returns>The animations.</returns>
		/// <param name="toCharMode">The specified character mode.</param>
		private IEnumerator SwitchAnimations(string toCharMode)
		{
			// Runs synchronously up to the first yield, so the caller has not yet changed
			// characterMode and the remaining time is read from the old mode's animation. A second
			// call while one is pending is dropped.
			if(isSwitching)
			{
				yield break;
			}

			isSwitching=true;
			string fullname = FullAnimName(_activeAnimation);
			float t = 0f;
			// Waits out the rest of the current loop so the switch lands on a loop boundary. For
			// example, with length 1.0 and time 2.3, nt becomes 0.3 and the wait is 0.7 seconds.
			if(HasAnimation(_activeAnimation))
			{
				float nt = charBones[fullname].time;
				t = charBones[fullname].length;
				if(nt>t)
					nt %= t;
				t-=nt;
			}
			// The one-argument CharAnim sets this flag. Any animation played during the wait
			// cancels the switch, and the mode set by SetCharacterMode stays; so does a later mode
			// change during the wait, whose own switch was dropped above.
			breakSwitchAnim=false;
			yield return new WaitForSeconds(t);
			if(breakSwitchAnim || characterMode!=toCharMode)
			{
				breakSwitchAnim=false;
				isSwitching=false;
				yield break;
			}
			
			characterMode=toCharMode;
			CharAnim(_activeAnimation);
			breakSwitchAnim = false;
			isSwitching=false;
		}

		/// <summary>
		/// plays an animation and allows the calling script to figure out what named animation is really being played
		/// </summary>
		/// <param name="a">The simplified name (not the "CHAR_..." full name).</param>
		public void CharAnimDirect(string a)
		{
			charBones.Play(a);
		}

		/// <summary>
		/// Determines whether the specified anim name is playing (i.e. the actual SmoothMoves animation name).
		/// </summary>
		/// <returns><c>true</c> if the the specified animation is playing; otherwise, <c>false</c>.</returns>
		/// <param name="anim">A specific smooth moves animation name.</param>
		public bool IsPlayingDirect(string anim)
		{
			return charBones.IsPlaying(anim);
		}

		public SmoothMoves.BoneAnimation currentBones{get{return charBones;}}

		/// <summary>
		/// Plays the named animation for the current character mode, if the mode has it, and interrupts any
		/// pending mode switch animation.
		/// </summary>
		/// <param name="a">The character's SmoothMoves animation name without "CHAR_[mode]_", this will be added on seeing if the full name exists.</param>
		public bool CharAnim(string a)
		{
			if(HasAnimation(a))
			{
				_activeAnimation = a;
				activeFullAnimationName = FullAnimName(a);
				runAnim = FullAnimName("Run");
				charBones.Play(activeFullAnimationName);
				breakSwitchAnim=true;
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Unlike the one-argument overload, this does not set breakSwitchAnim, so a pending mode
		/// switch still completes.
		/// </summary>
		public bool CharAnim(string a, PlayMode playMode)
		{
			if(HasAnimation(a))
			{
				_activeAnimation = a;
				activeFullAnimationName = FullAnimName(a);
				runAnim = FullAnimName("Run");
				charBones.Play(activeFullAnimationName, playMode);
				return true;
			}
			
			return false;
		}

		private bool breakSwitchAnim = false;
		private bool isSwitching = false;


		/// <summary>
		/// Automatically determines the anchor animation component for the purpose of when no link defined.
		/// </summary>
		private void Reset()
		{
			if(anchorAnimation==null)
			{
				anchorAnimation = GetComponentInChildren<Animation>();
			}
		}

		/// <summary>
		/// Plays a legacy animation component called anchorAnimation. As well as various camera and FoV animations.
		/// </summary>
		/// <returns>The anchor animation.</returns>
		/// <param name="anim">Name of the legacy animation.</param>
		public IEnumerator BaseAnchorAnimation(string anim)
		{
			if(baseAnchorAnimation.Play(anim))
			{
				while(baseAnchorAnimation.IsPlaying(anim))
				{
					yield return null;
				}
			}
			yield break;
		}

		/// <summary>
		/// Invincible effect. Currently there is a "shield mode" effect which makes a cute aura appear around the character
		/// when they become invincible. We may want more effect in the future. This function is used to determine which
		/// effect to play when invincible (and only plays if effect is played)
		/// </summary>
		/// <param name="effect">The effect to play.</param>
		private EInvincibleEffect activeEffect;
		public void InvincibleEffect(EInvincibleEffect effect)
		{
			activeEffect = effect;
			//start the shield VFX
			if(effect == EInvincibleEffect.shield)
			{
				StartCoroutine(ShieldEffectRoutine());
				return;
			}
			else if(effect == EInvincibleEffect.flash)
			{
				StartCoroutine(FlashEffectRoutine());
				return;
			}
		}
		private IEnumerator ShieldEffectRoutine()
		{
			//start the shield effect
			SmoothMoves.UserTriggerEvent e = new SmoothMoves.UserTriggerEvent();
			e.tag = "VFX_Shield";
			UserTriggerCallback(e);

			while(isInvincible && activeEffect==EInvincibleEffect.shield)yield return null;	//effect is only for shields!

			//end the shield effect
			e.tag = "VFX_ShieldOff";
			UserTriggerCallback(e);
		}
		private IEnumerator FlashEffectRoutine()
		{
			float t = 0f;
			while(isInvincible && activeEffect == EInvincibleEffect.flash)
			{
				t += Singleton<GameTime>.Instance.deltaTime;
				// The renderer stays visible for 0.25 s and hidden for 0.17 s, using game time, so
				// the flicker stops while game time is frozen.
				if(t>(charGameplayBones.mRenderer.enabled?.25f:.17f))
				{
					charGameplayBones.mRenderer.enabled = !charGameplayBones.mRenderer.enabled;
					t = 0f;
				}
				yield return null;
			}
			// Always ends visible, whichever phase the loop stopped in.
			charGameplayBones.mRenderer.enabled = true;
		}
		
		/// <summary>
		/// Sets up the avatar for the intro screen. This nets the avatar animations to loop again, and will start
		/// running when the player touches the screen. This function is there to seperate the various models for various
		/// screens/animation tools.
		/// </summary>
		public void SwitchToIntro()
		{
			if(charIntroBones==null)return;

			charIntroBones.gameObject.SetActive(true);
			// Assumes the gameplay and checkpoint models exist. Only the intro model is checked
			// for null.
			charGameplayBones.gameObject.SetActive(false);
			charCheckpointBones.gameObject.SetActive(false);
			charBones=charIntroBones;
			charIntroBones.Play("CHAR_Menu_Loop");
		}

		/// <summary>
		/// Sets up the avatar for the cutscene. This is avatar animates to celibrate when the player as reached the end of the
		/// level. Any end of run character transitions should happen in this code to keep the animation model decentralized.
		/// </summary>
		public void SwitchToCutscene()
		{
			if(charIntroBones!=null)
				charIntroBones.gameObject.SetActive(false);
			charGameplayBones.gameObject.SetActive(false);
			charCheckpointBones.gameObject.SetActive(true);
			charBones = charCheckpointBones;
		}

		/// <summary>
		/// Enables triggers on animation and starts the character running again after a transition from the intro or checkpoint 
		/// scenes. Note: Destroys the intro model, but not the end of level model.
		/// </summary>
		public void SwitchToGameplay()
		{
			charGameplayBones.gameObject.SetActive(true);
			charCheckpointBones.gameObject.SetActive(false);
			
			charBones = charGameplayBones;
			charBones.mRenderer.enabled = true;
			// The intro model is destroyed here, so SwitchToIntro returns early from now on.
			if(charIntroBones!=null)
				Destroy(charIntroBones.gameObject);
			
			CharAnim("Run");
		}

		/// <summary>
		/// Destroys any bone models to remove SmoothMoves overhead.
		/// </summary>
		public void SwitchToOutro()
		{
			if(charIntroBones!=null)
				Destroy(charIntroBones.gameObject);
			if(charGameplayBones!=null)
				Destroy(charGameplayBones.gameObject);
			if(charCheckpointBones!=null)
				Destroy(charCheckpointBones.gameObject);
		}

		/// <summary>
		/// Sets the character to play the animation for floating (i.e. a turned off balloon that is descending).
		/// And in the smallest state (meaning very close to running but slightly in the air)
		/// </summary>
		public void BalloonFloat()
		{
			CharAnim("Float");
			state = ECharacterState.specialMode;
		}

		/// <summary>
		/// This code assumes we're in a special. Reminder of a special to the player
		/// </summary>
		/// <param name="setState">Part of animation is a slowdown effect on the by workflow map. So setState is
		/// set to true when slowdown has started and always true when we call this function.</param>
		public void EnterSpecial(bool setState)
		{
			if(setState)
				state = ECharacterState.specialMode;
			
			SmoothMoves.UserTriggerEvent e = new SmoothMoves.UserTriggerEvent();
			e.tag = "VFX_SpecialFlash";
			UserTriggerCallback(e);
			
			AudioList.Play("SFX_Special");
		}

		/// <summary>
		/// Adjusts height to absolute height of specified h
		/// </summary>
		/// <param name="h">(Absolute) height to set/move to.</param>
		public TargetPosition BalloonHeight(float h)
		{
			// Speed 5 is a fixed rate, independent of game speed, unlike the jump.
			anchorTargetter.speed = 5f;
			anchorTargetter.target = new Vector3(0f,h,0f);
			return anchorTargetter;
		}

		/// <summary>
		/// Runs the character. This function should be called when running is desired. It sets the character to a running state
		/// and puts the gameplay-scene character model in a playable yet idle state until the player starts the run.
		/// </summary>
		public void Run()
		{
			Singleton<LevelManager>.Instance.ResumeTime();
			_isActive = true;
			CharAnim("Run");

			state = ECharacterState.running;
		}

		public void CheckpointHit()
		{
			_isActive = false;
			CharAnimDirect("CHAR_Check_Spin");
		}

		/// <summary>
		/// pause the animation if the behaviour of the time modifer requires pause but the animation is not
		/// node based but frame-by-frame based.
		/// </summary>
		public void Pause()
		{
			// prevSpeed is -1 when nothing is paused. Any value above -0.5 means a pause already
			// saved a speed, so it must not be overwritten with 0.
			if(prevSpeed>-.5f)return;	//some lesser pause is already active. The less this function shall have zero effect
			prevSpeed = charBones[FullAnimName(_activeAnimation)].speed;
			charBones[FullAnimName(_activeAnimation)].speed = 0f;
		}
		/// <summary>
		/// See above description of pause
		/// </summary>
		public void Resume()
		{
			// Resume with no prior Pause sets the speed to -1. Calls should be paired.
			charBones[FullAnimName(_activeAnimation)].speed = prevSpeed;
			prevSpeed = -1f;
		}

		/// <summary>
		/// Checkpoints are 'animated' but not by the standard bone animation model like the other
		/// avatars used to run the game. Its (for social purposes) a 2d animation using thousands of 
		/// textures. Hence these two funcitons allow your to stop just the checkpoint's animation while
		/// the game continues behind it (so the player doesn't have to wait for the animation to finish
		/// to get their unwrapped gift and award.
		/// </summary>
		public void PauseCheckpoint()
		{
			PauseDirect("CHAR_Check_Spin");
		}
		/// <summary>
		/// See above description of PauseCheckpoint
		/// </summary>
		public void ResumeCheckpoint()
		{
			ResumeDirect("CHAR_Check_Spin");
		}

		public void PauseDirect(string anim)
		{
			// Shares prevSpeed with Pause, so only one of the two pause paths can hold a saved
			// speed at a time.
			if(prevSpeed>-.5f)return;	//some lesser pause is already active. The less this function shall have zero effect
			prevSpeed = charBones[anim].speed;
			charBones[anim].speed = 0f;
		}
		public void ResumeDirect(string anim)
		{
			charBones[anim].speed = prevSpeed;
			prevSpeed = -1f;
		}
		
		/// <summary>
		/// Called by unity automatically and once only on start
		/// </summary>
		protected void Start()
		{
			// Snaps to the lane position before any lerping, so the first frame does not slide in
			// from the origin.
			SetLane(true);
			laughTime = UnityEngine.Random.Range(laughRange.x,laughRange.y);
			// Assigned before SwitchToIntro because that call returns early when there is no intro
			// model.
			charBones = charIntroBones;
			//register triggers
			charGameplayBones.RegisterUserTriggerDelegate(UserTriggerCallback);
			if(charIntroBones!=null)
				charIntroBones.RegisterUserTriggerDelegate(UserTriggerCallback);
			charCheckpointBones.RegisterUserTriggerDelegate(UserTriggerCallback);
			
			SwitchToIntro();
			
			// Reuses an existing TargetPosition on the anchor, or adds one. Jumps and
			// BalloonHeight drive the anchor height through it.
			if(anchorTargetter==null)
			{
				anchorTargetter = anchorAnimation.GetComponent<TargetPosition>();
			}
			if(anchorTargetter == null)
			{
				anchorTargetter = anchorAnimation.gameObject.AddComponent<TargetPosition>();
			}			
		}

		/// <summary>
		/// Clears the side zones, drops the anchor back to the ground and puts the character back on the first lane.
		/// </summary>
		public void ResetLocation()
		{
			if(leftZone!=null)
				leftZone.Clear();
			if(rightZone!=null)
				rightZone.Clear();
			if(anchorTargetter!=null)
			{
				anchorTargetter.target = Vector3.zero;
				anchorTargetter.transform.localPosition = Vector3.zero;
			}
			currentLane = 0;
			// Clearing nodes makes SetLane fetch the path again from SplineLanes.
			nodes = null;
			SetLane(true);
		}

		/// <summary>
		/// during play we have the standard and/or secondry triggers that can kick in (death zones that will respawn you etc)
		/// standard system for us is to use some level of physics raycasting, however that is overkill and not as controllable as raycasting
		/// for this kind of simple level system. Anyway, anything require left or right obstruction checking will call this when 
		/// the status of the booked animation says its time to see if we've hit a point where we need to check.. this then takes the animation
		/// event and has the TriggerZone objects "hot loaded" at that time to see if we have a trigger to kill us re the location of our side tile
		/// that we're due to travel across.
		/// </summary>
		/// <param name="triggerEvent">The animation event that has been called.</param>
		public void UserTriggerCallback(SmoothMoves.UserTriggerEvent triggerEvent)
		{
			if(logTriggers)
			{
				Debug.Log("animation trigger : " + triggerEvent.tag);
			}

			// Every trigger tag is also passed to AudioList as a sound name, before the configured
			// effects run.
			AudioList.Play(triggerEvent.tag);
			
			foreach(AnimationEffect a in userTriggerCreator)
			{
				if(a==null)
				{
					continue;
				}
				if(a.onTag!=triggerEvent.tag)
				{
					continue;
				}
				if(a.monoTrigger!=null)
				{
					a.monoTrigger.CheckTrigger(triggerEvent);
				}
				foreach(MonoUserTrigger t in a.moreMonoTriggers)
				{
					t.CheckTrigger(triggerEvent);
				}
				foreach(string s in a.triggersWithID)
				{
					MonoUserTrigger.TriggerEvent(s);
				}
				if(a.audioClip!=null)
				{
					SoundManager.PlaySFX(a.audioClip, false, 0f, SoundManager.GetVolume());
				}
				Transform created = null;
				if(a.prefabToCreate!=null)
				{
					GameObject newThing = Instantiate(a.prefabToCreate) as GameObject;
					if(newThing==null)
					{
						return;
					}
					created = newThing.transform;
					// With a target set, the new object is parented there. Otherwise it goes on
					// the bone that fired the event. With neither, it stays at its spawn position.
					if(a.objectToSet)
					{
						created.parent = a.objectToSet;
						created.localPosition = Vector3.zero + a.localSpaceOffset;
						created.localRotation = Quaternion.identity;
					}
					else if(triggerEvent.boneTransform!=null)
					{
						created.parent = triggerEvent.boneTransform;
						created.localPosition = Vector3.zero + a.localSpaceOffset;
						created.localRotation = Quaternion.identity;
					}
				}
				else if(a.objectToSet!=null)
				{
					created = a.objectToSet;
					if(a.setToActive)created.gameObject.SetActive(true);
					else created.gameObject.SetActive(false);
				}
			}
		}

		protected void Update()
		{
			//we stop our play if we're not active
			if(!_isActive||!allowInput)
			{
				return;
			}
			// The run animation speed follows both time scale and gameplay speed. Other animations
			// only follow time scale.
			if(activeFullAnimationName == runAnim)
			{
				charBones[FullAnimName("Run")].speed = Singleton<GameTime>.Instance.timeScale*GameplayController.speed;
			}
			else if(HasAnimation(_activeAnimation))
			{
				charBones[activeFullAnimationName].speed = Singleton<GameTime>.Instance.timeScale;
			}
			// Only the tile at the character's fixed position along the lane is tested.
			LaneTile currentTile = SplineLanes.Instance.TileForLanePoint(currentLane,startingValueAlongLane);
			ETileTags t = currentTile==null?default(ETileTags):currentTile.tileTag;
			
			// Forced moves pass bump = false, so they play the bump sound but never the bump
			// animation. A blocked tile tries right first, then left.
			if(t==ETileTags.nonRunable)
			{
				if(MoveRight(false))
				{}
				else if(MoveLeft(false))
				{}
				else
				{
					Debug.LogError("somehow entered into a tile where left and right and not accessable");
				}
			}
			else if(t==ETileTags.pushRight)
			{
				MoveRight(false);
			}
			else if(t==ETileTags.pushLeft)
			{
				MoveLeft(false);
			}
			if(currentTile!=null)
			{
				// Each key is written at most once per KeyAtTile instance, because Set guards
				// itself with beenSet. Any tile at or past atTile triggers it.
				for(int i = 0; i < keysAt.Length; i++)
				{
					if(currentTile.tileNumber>=keysAt[i].atTile)
						keysAt[i].Set();
				}
			}
			
			// Eases toward targetPos. The factor is deltaTime × speed × 12, e.g. 0.016 × 1 × 12 ≈
			// 0.19 of the remaining gap per frame. A lane change therefore moves smoothly, while
			// SetLane(true) snaps.
			transform.position = Vector3.Lerp(transform.position,targetPos,Singleton<GameTime>.Instance.deltaTime*GameplayController.speed*12f);
			
			// The laugh timer only runs while running and while time is not nearly frozen. It
			// rerolls within laughRange after each play.
			if(state==ECharacterState.running && Singleton<GameTime>.Instance!=null && Singleton<GameTime>.Instance.timeScale>.1f)
			{
				laughTime -= Singleton<GameTime>.Instance.deltaTime;
				if(laughTime<0f)
				{
					AudioList.Play("SFX_laugh");
					laughTime = UnityEngine.Random.Range(laughRange.x,laughRange.y);
				}
			}
		}
		public Vector2 laughRange = new Vector2(20f,30f);
		float laughTime = 20f;

		/// <summary>
		/// Move left. At the moment this checks if theres lane to the left.
		/// </summary>
		/// <param name="bump">If set to <c>true</c> bump animation effect plays.</param>
		public bool MoveLeft(bool bump)
		{
			// Time scale below 0.1 counts as paused for all input.
			if(Singleton<GameTime>.Instance.timeScale<.1f || !_isActive || !allowInput)
			{
				return false;
			}
			
			if(checkSideChangesForBlocks)
			{
				if(leftZone!=null)
				{
					if(leftZone.IsInZone("KillZone"))
					{
						BumpEffect(bump, false);
						return false;
					}
				}
			}
			
			ETileTags tag = SplineLanes.Instance.TagForLaneTile(currentLane-1, startingValueAlongLane);
			
			// A neighbouring lane can only be entered when its tile has the default tag. Any other
			// tag, including tiles off the lane grid as reported by SplineLanes, counts as a bump.
			if(tag==default(ETileTags))
			{
				if(!forceNoTurn)
				{
					// Remembers the current animation so TurnEnder can restore it after the turn
					// clip.
					preTurnAnim = _activeAnimation;
					turnAnim = "CHAR_Lee_TurnLeft";
					// The turn clips always use the Lee names on the gameplay model, whatever the
					// character mode.
					charGameplayBones.Play("CHAR_Lee_TurnLeft");
					StartCoroutine(TurnEnder());
				}
				currentLane--;
				SetLane(false);
				return true;
			}
			BumpEffect(bump, false);
			return false;
		}

		/// <summary>
		/// Move right. In addition to the complement of MoveLeft. This function allows the game to change lanes
		/// </summary>
		/// <param name="bump">If set to <c>true</c> bump visuals effect present.</param>
		public bool MoveRight(bool bump)
		{
			if(Singleton<GameTime>.Instance.timeScale<.1f || !_isActive || !allowInput)
			{
				return false;
			}
			
			if(checkSideChangesForBlocks)
			{
				if(rightZone!=null)
				{
					if(rightZone.IsInZone("KillZone"))
					{
						BumpEffect(bump, true);
						return false;
					}
				}
			}
			
			ETileTags tag = SplineLanes.Instance.TagForLaneTile(currentLane+1, startingValueAlongLane);
			if(tag==default(ETileTags))
			{
				if(!forceNoTurn)
				{
					preTurnAnim = _activeAnimation;
					turnAnim = "CHAR_Lee_TurnRight";
					charGameplayBones.Play("CHAR_Lee_TurnRight");
					StartCoroutine(TurnEnder());
				}
				currentLane++;
				SetLane(false);
				return true;
			}
			BumpEffect(bump, true);
			return false;
		}
		string preTurnAnim = string.Empty;
		string turnAnim = string.Empty;

		/// <summary>
		/// Moving to the closest lane is not supported; this always reports that no move was made.
		/// </summary>
		/// <returns>Always <c>false</c>.</returns>
		/// <param name="bump">Unused.</param>
		public bool MoveClosest(bool bump)
		{
			return false;
		}

		/// <summary>
		/// Helper coroutine to delay the setting of current animation after any lane change
		/// </summary>
		/// <returns>The animation name.</returns>
		private IEnumerator TurnEnder()
		{
			// Quits if the model is deactivated mid-turn, for example by a scene switch.
			while(charGameplayBones.IsPlaying(turnAnim))
			{
				if(!charGameplayBones.gameObject.activeInHierarchy)yield break;
				yield return null;
			}
			//maybe one more frame
			yield return null;
			// Restores the earlier animation only when nothing else started playing after the
			// turn, such as a jump, slide or hit.
			if(!charGameplayBones.gameObject.activeInHierarchy || charGameplayBones.isPlaying)
				yield break;
			CharAnim(preTurnAnim);
		}

		private void BumpEffect(bool bump, bool right)
		{
			if(bump)
			{
				if(visualsAnchorAnimation!=null)
				{
					visualsAnchorAnimation.Play(right?"anim_BumpRight":"anim_BumpLeft");
				}
			}

			SoundManager.PlaySFX(sfxOnBump, false, 0f,bumpVolume*SoundManager.GetVolume());
		}

		private bool secondJumpValid = false;
		public void Jump()
		{
			if(!allowJump || !allowInput || !_isActive || Singleton<GameTime>.Instance.timeScale<.1f || state==ECharacterState.crashed)
			{
				return;
			}
			//special case double jump
			if(secondJumpValid)
			{
				secondJumpValid=false;
				state=ECharacterState.none;
				StartCoroutine(SecondJumpState());
			}
			//special case sliding
			else if(state==ECharacterState.sliding)
			{
				secondJumpValid=false;
				StartCoroutine(JumpingState());
			}
			//standard jump situation where we already have an allowed case on screen
			else if(state!=ECharacterState.running)
			{
				// While in a special mode, a jump is allowed unless the balloon special is active.
				// Other non-running states ignore the jump.
				if(state==ECharacterState.specialMode)
				{		
					if(Singleton<SpecialsManager>.Instance.activeSpecial==SpecialsManager.ESpecial.balloon)return;
					secondJumpValid=false;
					StartCoroutine(JumpingState());
				}
				return;
			}
			//standard jump situation where we can jump from run... only allowed if we're currently running
			else
			{
				secondJumpValid = false;
				StartCoroutine(JumpingState());
			}
		}

		protected IEnumerator SecondJumpState()
		{
			// Two frames let the old jump coroutine see the state change and stop before the new
			// one sets jumpingUp. Otherwise both would drive the anchor.
			yield return null;
			yield return null;
			StartCoroutine(JumpingState());				
		}

		protected IEnumerator JumpingState()
		{
			if(!allowJump || !allowInput || !_isActive||Singleton<GameTime>.Instance.timeScale<.1f || state==ECharacterState.crashed)
			{
				yield break;
			}
			
			state = ECharacterState.jumpingUp;
			
			if(anchorAnimation!=null)
			{
				if(characterMode=="Octo")
				{
					// The Octo set names this clip with a capital P.
					CharAnim("JumpUP");
				}
				else
				{
					CharAnim("JumpUp");
				}
				anchorTargetter.target = new Vector3(0f,jumpHeight,0f);
				// The rise speed is fixed when the jump starts. Later changes to time scale or
				// gameplay speed do not affect it.
				anchorTargetter.speed = 8f*Singleton<GameTime>.Instance.timeScale*GameplayController.speed;
				while(!anchorTargetter.atDestination)
				{
					// Every phase re-checks state and stops quietly if a slide, second jump, crash
					// or stop took over.
					if(state!=ECharacterState.jumpingUp || !_isActive)
					{
						yield break;
					}
					yield return null;
				}
				if(state!=ECharacterState.jumpingUp || !_isActive)
				{
					yield break;
				}
				
				state = ECharacterState.jumpingHang;

				CharAnim("JumpHang");
				anchorAnimation.Play("anim_JumpHang");
				while(anchorAnimation.IsPlaying("anim_JumpHang"))
				{
					anchorAnimation["anim_JumpHang"].speed = Singleton<GameTime>.Instance.timeScale*GameplayController.speed;
					if(state!=ECharacterState.jumpingHang || !_isActive)
					{
						anchorAnimation.Stop("anim_JumpHang");
						yield break;
					}
					yield return null;
				}
				if(state!=ECharacterState.jumpingHang || !_isActive)
				{
					yield break;
				}
				
				state = ECharacterState.jumpingFall;
				
				// Opens the window for the double jump at the top of the fall.
				secondJumpValid = true;
				anchorTargetter.speed = 8f*Singleton<GameTime>.Instance.timeScale*GameplayController.speed;
				anchorTargetter.target = new Vector3(0f,0f,0f);
				while(!anchorTargetter.atDestination)
				{
					if(state!=ECharacterState.jumpingFall || !_isActive)
					{
						yield break;
					}
					yield return null;
				}
			}
			
			//if we fall off the edge during or just immediately after we get to the end of the jump try to go back to the running animation
			if(state!=ECharacterState.jumpingFall || !_isActive)
			{
				yield break;
			}

			CharAnim("Land");

			while(charBones.IsPlaying(FullAnimName("Land")))
			{
				if(state!=ECharacterState.jumpingFall || !_isActive)
				{
					charBones.Stop(FullAnimName("Land"));
					yield break;
				}
				yield return null;
			}

			if(state!=ECharacterState.jumpingFall || !_isActive)
			{
				yield break;
			}
					
			state = ECharacterState.running;
			// Landing closes the double-jump window.
			secondJumpValid = false;
			CharAnim("Run");
		}

		public void Slide()
		{
			if(!allowSlide || !allowInput || !_isActive)
			{
				return;
			}
			
			if(Singleton<GameTime>.Instance.timeScale<.1f || !_isActive)
			{
				return;
			}
			if(state==ECharacterState.jumpingUp || state==ECharacterState.jumpingHang || state==ECharacterState.jumpingFall)
			{
				StartCoroutine(SlideFromJump());
			}
			else if(state==ECharacterState.running)
			{
				state = ECharacterState.sliding;
				// Disabling the top collider is what lets the slide pass under obstacles. The
				// collider stays off until the slide animation ends.
				topCollider.enabled = false;
				CharAnim("Slide");

				StartCoroutine(AwaitSlideCompletion());
			}
			//else this is ignored
		}

		protected IEnumerator SlideFromJump()
		{
			// Setting state to none ends any running JumpingState before the anchor is pulled down
			// fast to the ground.
			state = ECharacterState.none;
			yield return null;
			anchorTargetter.speed = 15f;
			anchorTargetter.target = Vector3.zero;
			yield return null;
			
			while(!anchorTargetter.atDestination)
			{
				yield return null;
			}
			state = ECharacterState.sliding;
			topCollider.enabled = false;
			CharAnim("Slide");
			
			StartCoroutine(AwaitSlideCompletion());
		}

		protected IEnumerator AwaitSlideCompletion()
		{
			string slideName = FullAnimName("Slide");
			while(charBones.IsPlaying(slideName))
			{
				// The slide plays at 70 % of run pace, so its length stretches as gameplay speed
				// changes.
				charBones[slideName].speed = Singleton<GameTime>.Instance.timeScale*GameplayController.speed*.7f;
				yield return null;
			}
			
			// The top collider comes back when the slide clip ends, even if the state changed
			// meanwhile. Run resumes only if still sliding.
			topCollider.enabled = true;
			if(_isActive && state == ECharacterState.sliding)
			{
				CharAnim("Run");			
				state = ECharacterState.running;
			}
		}
		
		public bool Kill()
		{
			// Either invincibility flag makes Kill a no-op and returns false, so callers can tell
			// the crash did not happen.
			if(_invincibleCheat || _invincible)
			{
				return false;
			}
			state = ECharacterState.crashed;
			_isActive = false;
			// Stopping by name only affects coroutines started with the string overload.
			StopCoroutine("JumpingState");
			anchorAnimation.Stop();
			
			Camera crashCamera = CamReference.GetCamera("cutscene");
			if(crashCamera!=null)
				crashCamera.enabled = true;
			Singleton<GameplayController>.Instance.CharacterKilled();
			
			if(Singleton<TutorialManager>.Instance!=null)
			{
				Singleton<TutorialManager>.Instance.Clear();
			}
			
			// Freezes game time. Everything that checks time scale below 0.1 now rejects input.
			Singleton<GameTime>.Instance.timeScale = 0f;
			StartCoroutine(KillWait());
			
			return true;
		}

		protected IEnumerator KillWait()
		{
			// The crash always uses the Lee Hit animation, so the mode is reset first.
			SetCharacterMode(ECharacterMode.normal);
			CharAnim("Hit", PlayMode.StopAll);
			yield return null;//one frame to allow the core code to execute
			
			// Keeps reissuing the hit every 0.1 s until SmoothMoves reports it playing.
			while(!IsPlayingDirect("CHAR_Lee_Hit"))
			{
				Debug.Log("Trying replay hit");
				CharAnim("Hit",PlayMode.StopAll);
				yield return new WaitForSeconds(.1f);
			}
			
			// These waits use Unity time, not GameTime, so they still run after the time scale is
			// set to 0.
			yield return new WaitForSeconds(1.5f);
			if(Singleton<UIManager>.Instance!=null)
			{
				Singleton<UIManager>.Instance.Display("CrashScreen", UIManager.EUITransitionMode.hideAll);
			}
			yield return new WaitForSeconds(3f);
			Camera c = CamReference.GetCamera("cutscene");
			if(c!=null)
			{
				c.enabled=false;
			}
		}

		/// <summary>
		/// Sets the lane. This adjusted our target position. That just hides some animation weirdness (mostly
		/// because of scale).
		/// </summary>
		/// <param name="instant">
		/// if you dont't want the idiot to zoom to his position. This is called on start for a variety of reasons
		/// trigger maniplation ( = bad thing animation wise could result of slightly misaligned start position)
		/// </param>
		protected void SetLane(bool instant)
		{
			if(nodes==null)
			{
				// The path nodes are copied once. Only their x is rewritten per lane, so y and z
				// keep the spline's shape.
				Vector3[] n = SplineLanes.Instance.GetPathNodes();
				nodes = new List<Vector3>(n.Length);
				foreach(Vector3 v in n)
				{
					nodes.Add(v);
				}
			}
			float nodesX = SplineLanes.Instance.NodesXForLane(currentLane);
			for(int i = 0; i < nodes.Count; i++)
			{
				nodes[i] = new Vector3(nodesX,nodes[i].y, nodes[i].z);
			}
			// The target is the point at the fixed fraction along the path, so the character only
			// moves across lanes, never along them.
			Vector3 nextPos = iTween.PointOnPath(nodes.ToArray(), startingValueAlongLane);
			targetPos = nextPos;
			if(instant)transform.position = nextPos;
		}

		Vector3 targetPos = Vector3.zero;

		/// <summary>
		/// Stops character. Pauses time and stops the run.
		/// </summary>
		public void Stop()
		{
			_isActive = false;
			state = ECharacterState.none;
			charBones.Stop();
			Singleton<LevelManager>.Instance.PauseTime();
		}
	}
}
