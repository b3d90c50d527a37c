using System.Collections;
using UnityEngine;

namespace Runner
{
	/// <summary>
	/// Leads the run: starts it from the intro, ramps the speed, counts the stars, and takes the
	/// checkpoint, crash and retry back into a fresh level.
	/// </summary>
	public class GameplayController : Singleton<GameplayController>
	{
		/// <summary>
		/// The run speed that the track and the character read; the same value as runSpeed.
		/// </summary>
		public static float speed
		{
			get { return Instance != null ? Instance.runSpeed : 0f; }
		}

		public float runSpeed { get; set; }
		public bool adjustSpeed = true;
		public Vector2 minMaxRunSpeed = new Vector2(0.5f, 1f);
		/// <summary>
		/// Speed gained per second of game time while adjustSpeed, up to minMaxRunSpeed.y.
		/// </summary>
		public float increaseRate = 0.75f;

		public int swapAtLow = 10;
		public int swapAtHigh = 10;
		public int rowsUntilSwap = 10;
		public int skipObjectForFirstRowCount = 10;
		public float propValueToCompletion = 120f;
		public float distanceTraveled = 0f;

		public EGameplayState state = EGameplayState.intro;

		public int starMultiplier = 1;
		public int stars { get; private set; }
		int savedStars = 0;
		const string starsKey = "RunnerStars";

		/// <summary>
		/// The HUD element whose child label named starsLabel shows the star count.
		/// </summary>
		public UIMenuElement hud;
		public string starsLabel = "Stars";

		void Update()
		{
			if(state == EGameplayState.intro)
			{
				// The intro loops until the player touches the screen once Play has shown the HUD.
				foreach(Touch t in Input.touches)
				{
					if(t.phase == TouchPhase.Began && UIManager.Instance.layers.Exists(l => l.layerName == "HUD" && l.isDisplayed))
					{
						StartCoroutine(Play(LevelManager.Instance.level));
						break;
					}
				}
				return;
			}
			if(state != EGameplayState.running)
				return;

			if(adjustSpeed)
				runSpeed = Mathf.Min(runSpeed + increaseRate*GameTime.Instance.deltaTime, minMaxRunSpeed.y);
			distanceTraveled += speed*GameTime.Instance.deltaTime;
		}

		/// <summary>
		/// Builds the level afresh (a pending menu level and the chosen difficulty apply) and runs
		/// the character on it. The old level is cleared a frame before, since lanes built in the
		/// frame their predecessor is destroyed would still find the old lanes.
		/// </summary>
		IEnumerator Play(LevelManager.ELevel level)
		{
			state = EGameplayState.running;
			// The character holds still while there are no lanes.
			CharacterManager.Instance.allowInput = false;
			yield return StartCoroutine(LevelManager.Instance.ClearLevelEnum());
			// Its Destroy takes effect at the end of the frame, so the old lanes are gone only from the next one.
			yield return null;
			LevelManager.Instance.Create(level, true);
			// The HUD was shown before the level was set: its level bar reads the level again.
			if(hud != null)
			{
				foreach(LevelProgressBar bar in hud.GetComponentsInChildren<LevelProgressBar>())
				{
					bar.enabled = false;
					bar.enabled = true;
				}
			}
			ResetSpeed();
			distanceTraveled = 0f;
			if(Propometer.Instance != null)
				Propometer.Instance.ResetMeter();

			CharacterManager.Instance.ResetLocation();
			CharacterManager.Instance.SwitchToGameplay();
			CharacterManager.Instance.allowInput = true;
			CharacterManager.Instance.Run();

			if(MusicPlayer.Instance != null)
				MusicPlayer.Instance.PlayForLevel(LevelManager.Instance.level);
		}

		/// <summary>
		/// The track holds still in the intro; otherwise the ramp restarts at the lowest speed.
		/// </summary>
		public void ResetSpeed()
		{
			runSpeed = state == EGameplayState.intro ? 0f : minMaxRunSpeed.x;
		}

		/// <summary>
		/// Draws the rows until the next lane shift, never 0.
		/// </summary>
		public void Swapped()
		{
			rowsUntilSwap = Mathf.Max(1, Random.Range(swapAtLow, swapAtHigh + 1));
		}

		public void GiveStar()
		{
			stars += starMultiplier;
			ShowStars();
		}

		/// <summary>
		/// Adds the stars gained since the last save to the saved total.
		/// </summary>
		public void SaveStars()
		{
			PlayerPrefs.SetInt(starsKey, PlayerPrefs.GetInt(starsKey) + stars - savedStars);
			savedStars = stars;
		}

		/// <summary>
		/// Starts a new count of unsaved stars; unsaved stars are dropped. With accumulate the
		/// shown count carries on from the run's total, without it it restarts at 0.
		/// </summary>
		public void ClearStars(bool accumulate)
		{
			if(!accumulate)
				stars = 0;
			savedStars = stars;
			ShowStars();
		}

		void ShowStars()
		{
			if(hud != null)
				hud.SetLabel(starsLabel, stars.ToString());
		}

		/// <summary>
		/// Called by the Propometer when the meter is full: the checkpoint ends the level.
		/// </summary>
		public void LevelComplete()
		{
			if(state != EGameplayState.running)
				return;
			state = EGameplayState.checkpoint;
			SpecialsManager.Instance.End();

			CharacterManager.Instance.SwitchToCutscene();
			CharacterManager.Instance.CheckpointHit();
			LevelManager.Instance.EndLevel();
			if(MusicPlayer.Instance != null)
				MusicPlayer.Instance.PlayForCheckpoint(LevelManager.Instance.level);
			FindObjectOfType<Checkpoint>().DisableForEnd();
			UIManager.Instance.Display("CheckpointScreen", UIManager.EUITransitionMode.hideAll);
		}

		/// <summary>
		/// Leaves the checkpoint for the next level; after the last level comes the end.
		/// </summary>
		public void ExitCheckpoint()
		{
			if(state != EGameplayState.checkpoint)
				return;
			if(LevelManager.Instance.level >= LevelManager.ELevel.backstage)
			{
				state = EGameplayState.end;
				LevelManager.Instance.level = LevelManager.ELevel.end;
				CharacterManager.Instance.SwitchToOutro();
				if(MusicPlayer.Instance != null)
					MusicPlayer.Instance.PlayForLevel(LevelManager.ELevel.end);
				UIManager.Instance.Display("EndScreen", UIManager.EUITransitionMode.hideAll);
				return;
			}
			FindObjectOfType<Checkpoint>().UndoDisable();
			UIManager.Instance.Display("HUD", UIManager.EUITransitionMode.hideAll);
			StartCoroutine(Play(LevelManager.Instance.level + 1));
		}

		/// <summary>
		/// Runs the same level again from its start, after a crash or from the pause menu.
		/// </summary>
		public IEnumerator Retry()
		{
			if(PauseButton.isPaused)
				FindObjectOfType<PauseButton>().Resume();
			GameTime.Instance.timeScale = 1f;
			UIManager.Instance.Display("HUD", UIManager.EUITransitionMode.hideAll);
			yield return StartCoroutine(Play(LevelManager.Instance.level));
		}

		public void CharacterKilled()
		{
			state = EGameplayState.crashed;
			SpecialsManager.Instance.End();
			LevelManager.Instance.PauseTime();
		}
	}
}
