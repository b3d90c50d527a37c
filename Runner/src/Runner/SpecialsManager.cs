/*
 * Runs timed power-ups as coroutines that change the character, the run speed and the star
 * multiplier, then put them back. ActivateSpecial starts one only when none is running or ended in
 * the last 2.5 seconds, the character is active, game time scale is at least 0.1 and no end is
 * pending. Each routine sets specialActive and activeSpecial, checks endSpecial inside its timed
 * loops, and finishes through its matching end method, which clears the flags. End() only raises a
 * request; the running routine does the cleanup.
 */
using UnityEngine;
using System.Collections;
using SmoothMoves;
using Runner.Lanes;

namespace Runner{
public class SpecialsManager : Singleton<SpecialsManager> {

	[HideInInspector]
	public ESpecial activeSpecial = ESpecial.none;
	private bool specialActive = false;
	/// <summary>
	/// Starts far in the past so the 2.5-second cooldown in isActive cannot block the first
	/// special.
	/// </summary>
	private float lastActiveEndTime = -100;
	private CharacterManager character;
	/// <summary>
	/// Raised by End() and read by the running routine's loops; each end method lowers it again.
	/// </summary>
	private bool endSpecial = false;
	/// <summary>
	/// True once the balloon's descent has restored jumping, sliding and running, so EndBalloon
	/// repeats that restore only while it is still false.
	/// </summary>
	private bool charBeenReset = false;
	/// <summary>
	/// Run speed captured before the balloon or octopus changes it; their end methods write it
	/// back.
	/// </summary>
	private float startRunSpeed = 1;

	private FadeObjectByZ[] faders;

	public bool removeSpecialOnUse = true;

	/// <summary>
	/// Stays true for 2.5 seconds after a special ends: one ending at 10.0 still reports active
	/// until 12.5.
	/// </summary>
	public bool isActive{
		get{
			if (Time.time - lastActiveEndTime < 2.5f) return true;

			return specialActive;
		}
	}

	void Update(){
		if (Input.GetKeyDown(KeyCode.B)){
			ActivateSpecial(ESpecial.balloon);
		}
		else if (Input.GetKeyDown(KeyCode.S)){
			ActivateSpecial(ESpecial.doubleStars);
		}
	}

	/// <summary>
	/// Activates the special.
	/// </summary>
	/// <returns>true if the special should be removed from the character</returns>
	public bool ActivateSpecial(ESpecial special){
		if (isActive || !CharacterManager.Instance.isActive || GameTime.Instance.timeScale < 0.1f || endSpecial) return false;

		switch(special){
			case ESpecial.balloon:
				StartCoroutine(BalloonRoutine());
				break;
			case ESpecial.doubleStars:
				StartCoroutine(DoubleStarsRoutine());
				break;
			case ESpecial.octopus:
				StartCoroutine(OctopusShoesRoutine());
				break;
			case ESpecial.specialSuit:
				StartCoroutine(SuitRoutine());
				break;
		}

		// For an accepted special the result is the removeSpecialOnUse setting, whichever special
		// it is.
		return removeSpecialOnUse;
	}

	public void End(){
		// Ignored when no special is running, including during the cooldown, so a request cannot
		// linger into the next special.
		if (specialActive) endSpecial = true;
	}

	IEnumerator BalloonRoutine(){
		Debug.Log("Balloons activated");
		// Set before the character lookup so a second activation in the same frame is refused;
		// reset if no character is found.
		specialActive = true;

		if (character == null) character = FindObjectOfType<CharacterManager>();
		if (character == null) {specialActive = false; yield break;}

		activeSpecial = ESpecial.balloon;

		AudioList.Play("PUP_Balloon");

		character.forceNoTurn = true;
		character.isInvincible = true;
		character.allowJump = false;
		character.allowSlide = false;
		character.checkSideChangesForBlocks = false;

		character.EnterSpecial(true);

		yield return null;
		character.BalloonFloat();
		charBeenReset = false;

		if (SplineLanes.Instance != null){
			Singleton<SplineLanes>.Instance.StartCoroutine(Singleton<SplineLanes>.Instance.AddHighStars(12, 30, 0, 3));
		}
		else{
			Debug.Log("No SplineLanes");
		}

		faders = FindObjectsOfType<FadeObjectByZ>();
		foreach(FadeObjectByZ f in faders){
			f.TempSettings(15, 7);
		}

		startRunSpeed = GameplayController.Instance.runSpeed;

		float rSpeed = 2f;
		float timer = 0;

		// Switched off for the whole balloon; EndBalloon turns it back on.
		GameplayController.Instance.adjustSpeed = false;

		if (Camera.main.transform.parent.animation != null){
			Camera.main.transform.parent.animation.Play("anim_CameraUp");
		}

		// The rise to height 2.5 runs alongside a speed ramp; Lerp clamps timer/0.4 at 1, so speed
		// reaches 2 after 0.4 seconds even if the rise is slower.
		TargetPosition targetter = character.BalloonHeight(2.5f);
		while(!targetter.atDestination){
			if (endSpecial){EndBalloon(); yield break;}

			timer += GameTime.Instance.deltaTime;
			GameplayController.Instance.runSpeed = Mathf.Lerp(startRunSpeed, rSpeed, timer/0.4f);
			yield return null;
		}

		// Finishes the ramp when the rise was quicker: a rise of 0.25 seconds leaves 0.15 seconds
		// here.
		while(timer < 0.4f){
			timer += GameTime.Instance.deltaTime;
			GameplayController.Instance.runSpeed = Mathf.Lerp(startRunSpeed, rSpeed, timer/0.4f);
			yield return null;
		}
		GameplayController.Instance.runSpeed = rSpeed;
		timer = 0;

		while(timer < 6){
			timer += GameTime.Instance.deltaTime;
			if (endSpecial){EndBalloon(); yield break;}
			yield return null;
		}

		timer = 0;
		if (Camera.main.transform.parent.animation != null){
			Camera.main.transform.parent.animation.Play("anim_CameraDown");
		}

		// A zero target sends the character back down while speed ramps toward startRunSpeed.
		targetter.target = Vector3.zero;
		while(!targetter.atDestination){
			if (endSpecial){EndBalloon(); yield break;}

			timer += GameTime.Instance.deltaTime;
			GameplayController.Instance.runSpeed = Mathf.Lerp(rSpeed, startRunSpeed, timer/0.4f);
			yield return null;
		}

		character.allowJump = true;
		character.allowSlide = true;
		character.checkSideChangesForBlocks = true;

		character.Run();
		charBeenReset = true;

		character.InvincibleEffect(CharacterManager.EInvincibleEffect.flash);

		// WaitForSeconds counts Unity's scaled time, not GameTime, and no end request is checked
		// during it.
		yield return new WaitForSeconds(0.3f);
		activeSpecial = ESpecial.balloonInvincible;

		// timer is not reset after the descent, so a descent of 0.4 seconds or more skips this
		// loop.
		while(timer < 0.4f){
			timer += GameTime.Instance.deltaTime;
			GameplayController.Instance.runSpeed = Mathf.Lerp(rSpeed, startRunSpeed, timer/0.4f);
			yield return null;
		}
		GameplayController.Instance.runSpeed = startRunSpeed;
		timer = 0;

		// The last 2.5 seconds still belong to the balloon, now in its balloonInvincible phase.
		while(timer < 2.5f){
			timer += GameTime.Instance.deltaTime;
			if (endSpecial){EndBalloon(); yield break;}
			yield return null;
		}

		EndBalloon();
	}

	void EndBalloon(){
		if (!charBeenReset){
			character.allowJump = true;
			character.allowSlide = true;
			character.checkSideChangesForBlocks = true;
			
			character.Run();
		}

		if (faders != null){
			foreach(FadeObjectByZ f in faders){
				f.Revert();
			}
		}

		CharacterManager.Instance.forceNoTurn = false;
		GameplayController.Instance.adjustSpeed = true;
		specialActive = false;
		activeSpecial = ESpecial.none;
		character.isInvincible = false;
		// Starts the 2.5-second cooldown read by isActive; every end method does the same.
		lastActiveEndTime = Time.time;
		endSpecial = false;

		GameplayController.Instance.runSpeed = startRunSpeed;
	}

	IEnumerator DoubleStarsRoutine(){
		specialActive = true;
		activeSpecial = ESpecial.doubleStars;

		GameplayController.Instance.starMultiplier = 2;
		CharacterMagnetArea.magnetActive = true;
		PickUp.PushSaveEvent("double");
		CharacterManager.Instance.SetCharacterMode(CharacterManager.ECharacterMode.magnet);
		AudioList.Play("PUP_Magnetto");

		CharacterManager.Instance.forceNoTurn = true;

		CharacterManager.Instance.EnterSpecial(false);

		float timer = 0;

		// Double stars and the magnet last 12 seconds of game time unless ended early.
		while(timer < 12){
			if (endSpecial){EndStars(); yield break;}
			timer += GameTime.Instance.deltaTime;
			yield return null;
		}

		EndStars();
	}

	void EndStars(){
		Debug.Log("end stars");
		CharacterMagnetArea.magnetActive = false;
		CharacterManager.Instance.forceNoTurn = false;
		GameplayController.Instance.starMultiplier = 1;
		PickUp.PushEndEvent("default", "double");
		CharacterManager.Instance.SetCharacterMode(CharacterManager.ECharacterMode.normal);
		specialActive = false;
		activeSpecial = ESpecial.none;
		lastActiveEndTime = Time.time;
		endSpecial = false;
	}

	IEnumerator OctopusShoesRoutine(){
		specialActive = true;
		activeSpecial = ESpecial.octopus;

		GameplayController.Instance.adjustSpeed = false;
		CharacterManager.Instance.SetCharacterMode(CharacterManager.ECharacterMode.octopus);
		AudioList.Play("PUP_OctopusShoes");

		CharacterManager.Instance.forceNoTurn = true;
		CharacterManager.Instance.EnterSpecial(false);

		startRunSpeed = GameplayController.Instance.runSpeed;
		// Slows to half speed capped at 0.8: runSpeed 2 gives 0.8, runSpeed 1 gives 0.5.
		float rSpeed = Mathf.Min(GameplayController.Instance.runSpeed*0.5f, 0.8f);

		float timer = 0;

		// End requests are only checked during the 5-second hold, not during the two 0.4-second
		// ramps.
		while(timer < 0.4f){
			timer += GameTime.Instance.deltaTime;
			GameplayController.Instance.runSpeed = Mathf.Lerp(startRunSpeed, rSpeed, timer/0.4f);
			yield return null;
		}
		GameplayController.Instance.runSpeed = rSpeed;
		timer = 0;

		while(timer < 5){
			if (endSpecial){EndOcto(); yield break;}
			timer += GameTime.Instance.deltaTime;
			yield return null;
		}

		timer = 0;

		while(timer < 0.4f){
			timer += GameTime.Instance.deltaTime;
			GameplayController.Instance.runSpeed = Mathf.Lerp(rSpeed, startRunSpeed, timer/0.4f);
			yield return null;
		}
		GameplayController.Instance.runSpeed = startRunSpeed;
		EndOcto();
	}

	void EndOcto(){
		CharacterManager.Instance.forceNoTurn = false;
		GameplayController.Instance.adjustSpeed = true;
		CharacterManager.Instance.SetCharacterMode(CharacterManager.ECharacterMode.normal);
		specialActive = false;
		activeSpecial = ESpecial.none;
		lastActiveEndTime = Time.time;
		endSpecial = false;

		GameplayController.Instance.runSpeed = startRunSpeed;
	}

	IEnumerator SuitRoutine(){
		specialActive = true;

		if (character == null) character = FindObjectOfType<CharacterManager>();
		if (character == null) {specialActive = false; yield break;}
		activeSpecial = ESpecial.specialSuit;

		character.isInvincible = true;
		character.InvincibleEffect(CharacterManager.EInvincibleEffect.shield);
		AudioList.Play("PUP_SuperSuit");

		CharacterManager.Instance.forceNoTurn = true;
		CharacterManager.Instance.EnterSpecial(false);

		float timer = 0;

		// Ten seconds of shield, then a flash for two seconds of Unity scaled time before the suit
		// ends.
		while(timer < 10){
			if (endSpecial){EndSuit(); yield break;}
			timer += GameTime.Instance.deltaTime;
			yield return null;
		}

		character.InvincibleEffect(CharacterManager.EInvincibleEffect.flash);

		yield return new WaitForSeconds(2);

		EndSuit();
	}

	void EndSuit(){
		CharacterManager.Instance.forceNoTurn = false;
		character.isInvincible = false;
		specialActive = false;
		activeSpecial = ESpecial.none;
		lastActiveEndTime = Time.time;
		endSpecial = false;
	}

	public enum ESpecial{
		none,
		balloon,
		balloonInvincible,
		octopus,
		doubleStars,
		specialSuit,

		COUNT
	}
}
}
