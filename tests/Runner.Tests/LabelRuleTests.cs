using UnityEngine;
using Xunit;

namespace Runner.Tests
{
	/// <summary>The end screens' arithmetic: the saved level times as minutes and seconds, and which difficulty unlock is shown.</summary>
	public class LabelRuleTests
	{
		static UILabel Label(string name)
		{
			return new GameObject(name).AddComponent<UILabel>();
		}

		/// <summary>
		/// Built inactive so every label and flag is set before the component's enable-time code
		/// runs. Unity defers Awake and OnEnable until the object is activated.
		/// </summary>
		static ToShowTimeLabel ShowTime(bool uptoLevelOnly)
		{
			GameObject go = new GameObject("TimeLabel");
			go.SetActive(false);
			ToShowTimeLabel time = go.AddComponent<ToShowTimeLabel>();
			time.fullTextLabel = Label("full");
			time.minutesLabel = Label("minutes");
			time.minutesLabelLabel = Label("minutesWord");
			time.secondsLabel = Label("seconds");
			time.doubleFigMins = true;
			time.uptoLevelOnly = uptoLevelOnly;
			go.SetActive(true);
			return time;
		}

		/// <summary>
		/// A null word skips the minute-word check, for rows where that label's text does not
		/// matter.
		/// </summary>
		static void AssertShows(ToShowTimeLabel t, string full, string minutes, string word, string seconds)
		{
			Assert.Equal(full, t.fullTextLabel.text);
			Assert.Equal(minutes, t.minutesLabel.text);
			Assert.Equal(seconds, t.secondsLabel.text);
			if (word != null)
				Assert.Equal(word, t.minutesLabelLabel.text);
		}

		/// <summary>
		/// Sums: 3725.8 s is over the hour and shows 60:00. 3605.8 s gives 60 min 5 s, with the
		/// fraction dropped. 65.1 s takes the singular word. 59.9 s leaves the full text empty.
		/// </summary>
		[Theory]
		[InlineData(3000.5f, 725.3f, "A long long time!", "60", null, "00")]
		[InlineData(3000.5f, 605.3f, "60 minutes 5 seconds.", "60", " minutes", "05")]
		[InlineData(40.9f, 24.2f, "1 minute 5 seconds.", "01", " minute", "05")]
		[InlineData(40f, 19.9f, "", "00", null, "59")]
		public void TimeLabel_SplitsTheSumOfAllLevelTimes(float first, float last, string full, string minutes, string word, string seconds)
		{
			EngineHost.Reset();
			PlayerPrefs.SetFloat("suburbs_completeTime", first);
			PlayerPrefs.SetFloat("backstage_completeTime", last);
			AssertShows(ShowTime(false), full, minutes, word, seconds);
		}

		[Fact]
		public void TimeLabel_UpToTheLevel_SumsTheTimesEndLevelSaved()
		{
			EngineHost.Reset();
			GameObject go = new GameObject("LevelManager");
			go.SetActive(false);
			LevelManager levels = go.AddComponent<LevelManager>();
			// Disabled before activation, so its own frame updates never run and only EndLevel
			// writes the saved times.
			levels.enabled = false;
			go.SetActive(true);
			foreach (LevelManager.ELevel level in new[] { LevelManager.ELevel.suburbs, LevelManager.ELevel.park, LevelManager.ELevel.urbanTraffic })
			{
				levels.level = level;
				// This gives 50 s for suburbs and 110 s for park. The urbanTraffic time is saved
				// too, but it lies past park.
				Fields.Set(levels, "levelTime", 60f * (int)level + 50f);
				levels.EndLevel();
			}
			levels.level = LevelManager.ELevel.park;
			// 50 s + 110 s
			AssertShows(ShowTime(true), "2 minutes 40 seconds.", "02", " minutes", "40");
		}

		[Fact]
		public void UnlockScreen_ShowsTheFirstPendingUnlockOnce_WhichUnlockNextSets()
		{
			EngineHost.Reset();
			try
			{
				new GameObject("UIManager").AddComponent<UIManager>();
				UnlockDifficultyScreen screen = new GameObject("UnlockScreen").AddComponent<UnlockDifficultyScreen>();
				screen.descriptionLabel = Label("description");
				screen.unlocks = new UnlockDifficultyScreen.UnlockInfo[3];
				for (int i = 0; i < 3; i++)
					screen.unlocks[i] = new UnlockDifficultyScreen.UnlockInfo { description = "d" + (i + 1), difficultyID = i + 1, myObject = new GameObject("unlock" + (i + 1)) };
				// Difficulty 1 is unlocked and already shown, and 3 is unlocked but not yet shown.
				// UnlockNext adds 2, so the screen shows 2, then 3, then nothing.
				PlayerPrefs.SetInt("unlockDifficulty1", 1);
				PlayerPrefs.SetInt("unlockDifficulty1_unlocked", 1);
				PlayerPrefs.SetInt("unlockDifficulty3", 1);
				// Finishing on difficulty 1 unlocks difficulty 2.
				LevelManager.difficultyIndex = 1;
				new GameObject("UnlockNext").AddComponent<UnlockNext>();
				// One frame lets UnlockNext act on difficultyIndex before the screen checks.
				EngineHost.Step(0.02f);

				screen.CheckUnlock();
				Assert.Equal("d2", screen.descriptionLabel.text);
				Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(screen.unlocks, u => u.myObject.activeSelf));

				screen.CheckUnlock();
				Assert.Equal("d3", screen.descriptionLabel.text);
				Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(screen.unlocks, u => u.myObject.activeSelf));

				screen.CheckUnlock();
				Assert.Equal(new[] { false, false, false }, System.Array.ConvertAll(screen.unlocks, u => u.myObject.activeSelf));
			}
			finally
			{
				// difficultyIndex is static, so it is put back even when an assertion fails.
				LevelManager.difficultyIndex = 0;
			}
		}
	}
}
