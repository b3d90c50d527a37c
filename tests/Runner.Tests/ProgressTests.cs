using UnityEngine;
using Xunit;

namespace Runner.Tests
{
	/// <summary>What the player's choices and progress change: specials, pause, checkpoints, difficulty, level.</summary>
	public class ProgressTests
	{
		static string Label(string name)
		{
			return GameObject.Find(name).GetComponent<UILabel>().text;
		}

		[Fact]
		public void Specials_SpendACharge_OneAtATime_WithACooldown()
		{
			using (Game g = new Game())
			{
				g.StartRun();
				g.Run("click Invincible");
				// Switched to the octopus and straight back, as a special cut short does, the
				// character keeps its normal mode once the run loop has come round.
				Game.Character.SetCharacterMode(CharacterManager.ECharacterMode.octopus);
				Game.Character.SetCharacterMode(CharacterManager.ECharacterMode.normal);
				g.Run("wait 1");
				Assert.Equal("Lee", Game.Field<string>(Game.Character, "characterMode"));
				Assert.True(Game.Character.currentBones.IsPlaying("CHAR_Lee_Run"));

				g.Run("click Balloon");
				Assert.Equal(SpecialsManager.ESpecial.balloon, SpecialsManager.Instance.activeSpecial);
				Assert.Equal("2", Label("BalloonCount"));
				Assert.Equal(2, PlayerPrefs.GetInt("Special_balloon"));

				// Refused while another special runs, and for 2.5 s after it ends.
				g.Run("click Suit");
				Assert.Equal("3", Label("SuitCount"));
				Assert.True(g.Until(() => SpecialsManager.Instance.activeSpecial == SpecialsManager.ESpecial.none, 15f));
				g.Run("wait 1", "click Suit");
				Assert.Equal(SpecialsManager.ESpecial.none, SpecialsManager.Instance.activeSpecial);
				Assert.Equal("3", Label("SuitCount"));

				g.Run("wait 1.6", "click Suit");
				Assert.Equal(SpecialsManager.ESpecial.specialSuit, SpecialsManager.Instance.activeSpecial);
				Assert.Equal("2", Label("SuitCount"));
				Assert.True(Game.Character.isInvincible);

				// The octopus shoes end like every other special: none is active afterwards.
				Assert.True(g.Until(() => SpecialsManager.Instance.activeSpecial == SpecialsManager.ESpecial.none, 15f));
				g.Run("wait 2.6", "click Octopus");
				Assert.Equal(SpecialsManager.ESpecial.octopus, SpecialsManager.Instance.activeSpecial);
				Assert.True(g.Until(() => !SpecialsManager.Instance.isActive, 15f));
				Assert.Contains("special=none", g.Status());
			}
		}

		[Fact]
		public void Pause_FreezesTheRunUntilResumed_AlsoWhenTheAppGoesToTheBackground()
		{
			using (Game g = new Game())
			{
				g.StartRun();
				g.Run("click Pause", "wait 0.5");
				Assert.True(Game.Shown("PauseMenu"));
				float distance = Game.Gameplay.distanceTraveled;
				g.Run("key LeftArrow", "wait 1");
				Assert.Equal(distance, Game.Gameplay.distanceTraveled);
				Assert.Contains("lane=0", g.Status());

				g.Run("click Resume", "wait 0.5");
				Assert.False(Game.Shown("PauseMenu"));
				Assert.True(Game.Gameplay.distanceTraveled > distance);

				// Back from the background the game stays paused until the player resumes.
				g.Run("background", "foreground", "wait 0.5");
				Assert.True(Game.Shown("PauseMenu"));
				distance = Game.Gameplay.distanceTraveled;
				g.Run("wait 1");
				Assert.Equal(distance, Game.Gameplay.distanceTraveled);
				g.Run("click Resume", "wait 0.5");
				Assert.True(Game.Gameplay.distanceTraveled > distance);
			}
		}

		[Fact]
		public void FullMeter_SavesTheTimeAndGoesToTheNextLevel_AndAfterTheLastToTheEnd()
		{
			using (Game g = new Game())
			{
				g.StartRun();
				g.Run("key S", "wait 2", "click FillProps", "wait 0.5");
				Assert.Equal(EGameplayState.checkpoint, Game.Gameplay.state);
				// The end of the run ends the special too.
				Assert.Contains("special=none", g.Status());
				Assert.True(Game.Shown("CheckpointScreen"));
				Assert.InRange(PlayerPrefs.GetFloat("suburbs_completeTime"), 2f, 4f);

				g.Run("click Continue", "wait 0.5");
				Assert.Equal(LevelManager.ELevel.park, LevelManager.Instance.level);
				Assert.Equal(EGameplayState.running, Game.Gameplay.state);
				Assert.Equal(0f, Propometer.Instance.currentPercent);
				Assert.True(Game.Shown("HUD"));

				for (int level = 1; level < 5; level++)
				{
					Assert.False(Game.Shown("EndScreen"));
					g.Run("wait 0.5", "click FillProps", "wait 0.5", "click Continue", "wait 0.5");
				}
				Assert.True(PlayerPrefs.HasKey("backstage_completeTime"));
				Assert.Equal(EGameplayState.end, Game.Gameplay.state);
				Assert.True(Game.Shown("EndScreen"));
			}
		}

		[Fact]
		public void Difficulty_IsUnlockedAtTheEnd_ThenChosenInTheNextSession()
		{
			using (Game g = new Game())
			{
				g.Run("wait 0.5", "click Hard");
				Assert.Equal(0, LevelManager.difficultyIndex);

				g.Run("click backstage");
				g.StartRun();
				g.Run("click FillProps", "wait 0.5", "click Continue", "wait 0.5");
				Assert.True(Game.Shown("EndScreen"));
				g.Run("click BackToMenu");
				Assert.True(g.Until(() => Game.Shown("UnlockScreen"), 2f));
				Assert.Equal("Hard difficulty unlocked!", Label("UnlockText"));
				// The way back loads the game scene afresh, so a new run starts, on the unlocked difficulty.
				g.Run("click UnlockOk", "wait 0.5", "click Hard");
				g.StartRun();
				Assert.Contains("difficulty=1 state=running", g.Status());

				// The unlock is shown once; a new session offers the choice.
				g.Restart();
				g.Run("wait 1");
				Assert.False(Game.Shown("UnlockScreen"));
				g.Run("click Hard");
				Assert.Equal(1, LevelManager.difficultyIndex);
				Assert.Equal("Hard", Label("ChosenDifficulty"));
				g.Run("wait 0.5", "click Play", "wait 0.5", "tap 640 360", "wait 0.5");
				Assert.Equal(1.8f, Game.Gameplay.minMaxRunSpeed.y, 3);
				Assert.Equal(150f, Game.Gameplay.propValueToCompletion);
				Assert.Equal("No mercy.", Label("Comment"));
			}
		}

		[Fact]
		public void LevelButton_PicksTheLevelThatTheRunBuilds()
		{
			using (Game g = new Game())
			{
				g.Run("wait 0.5", "click urbanTraffic");
				g.StartRun();
				Assert.Equal(LevelManager.ELevel.urbanTraffic, LevelManager.Instance.level);
				Assert.True(GameObject.Find("Scenery_urbanTraffic").activeInHierarchy);
				Assert.Null(GameObject.Find("Scenery_suburbs"));
				Assert.NotNull(GameObject.Find("Lanes_urbanTraffic(Clone)"));
				// The HUD, shown before the run built the level, shows that level's progress.
				Assert.Equal(0.61f, GameObject.Find("LevelProgress").GetComponent<UISlider>().value, 3);
			}
		}
	}
}
