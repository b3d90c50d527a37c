/*
 * Runs system tests that each start a Game in a using block, drive it with command strings passed
 * to Run, and then check engine state. The tests cover a submit-then-fetch round trip of obstacle
 * patterns, the debug toggle buttons, the camera and particle effects, and the screenshot files
 * written into the game's home folder.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Runner.Lanes;

namespace Runner.Tests
{
	/// <summary>The backend, the debug buttons, the camera and effects, the screenshots.</summary>
	public class SystemTests
	{
		/// <summary>
		/// Single throws when no pattern, or more than one pattern, has the name, so a missing or
		/// duplicated name fails the test here.
		/// </summary>
		static ObstaclePattern Pattern(string name)
		{
			return PatternsData.Instance.GetPatterns().Single(p => p.name == name);
		}

		[Fact]
		public void Backend_SubmitThenFetch_GivesTheChangedPatternBackOnce()
		{
			using (Game g = new Game())
			{
				int patterns = PatternsData.Instance.GetPatterns().Count;
				int suburbs = PatternsData.Instance.GetPatternsForLevel(LevelManager.ELevel.suburbs, 1).Count;
				ObstaclePattern.ObstacleData data = Pattern("Hurdles3").lanes[0].data[1];
				Assert.Equal("Hurdle", data.nameOfObstacle);
				data.nameOfObstacle = "Crate";
				data.offset = new Vector3(0f, 0.5f, 0f);
				g.Run("menu PatternsData Submit to parse");
				// The local copy is changed after the submit so that only a fetch that overwrites
				// it can bring back "Crate".
				data.nameOfObstacle = "Local";

				g.Run("menu PatternsData Fetch from parse");
				Assert.True(PatternsData.Instance.isFetched);
				// The pattern is looked up again because the fetch may replace the pattern objects
				// rather than edit them.
				data = Pattern("Hurdles3").lanes[0].data[1];
				Assert.Equal("Crate", data.nameOfObstacle);
				Assert.Equal(0.5f, data.offset.y);
				// Unchanged counts show that the fetched pattern replaced the local one instead of
				// being added beside it.
				Assert.Equal(patterns, PatternsData.Instance.GetPatterns().Count);
				Assert.Equal(suburbs, PatternsData.Instance.GetPatternsForLevel(LevelManager.ELevel.suburbs, 1).Count);
			}
		}

		[Fact]
		public void DebugButtons_SwitchInvincibilityNamesAndProps()
		{
			using (Game g = new Game())
			{
				g.StartRun();
				g.Run("click Invincible");
				Assert.True(Game.Character.isInvincibleCheatActive);
				Assert.NotNull(GameObject.Find("InvincibleOn"));

				// The obstacles near the character get their pattern names drawn.
				g.Run("click Names");
				Assert.NotNull(GameObject.Find("NamesOn"));
				// Until polls the condition for up to 15 while the game runs, and guiDrawn records
				// the GUI calls made.
				Assert.True(g.Until(() => EngineHost.guiDrawn.Exists(r => r.kind == "Label" && r.text.Contains(" lane:")), 15f));
				g.Run("click Names");
				Assert.Null(GameObject.Find("NamesOn"));

				// NoProps is toggled before FillProps: while NoProps is on, filling leaves the
				// meter at 0, and once it is off, filling reaches 1.
				g.Run("click NoProps", "click FillProps");
				Assert.NotNull(GameObject.Find("NoPropsOn"));
				Assert.Equal(0f, Propometer.Instance.currentPercent);
				g.Run("click NoProps", "click FillProps");
				Assert.Null(GameObject.Find("NoPropsOn"));
				Assert.Equal(1f, Propometer.Instance.currentPercent);
			}
		}

		[Fact]
		public void CameraAndEffects_FollowTheCharacter_FlashTheSpecial_FadeTheScenery()
		{
			using (Game g = new Game())
			{
				Transform camera = Camera.main.transform;
				Transform viewport = GameObject.Find("ViewportCamera").transform;
				Vector3 viewFrom = viewport.position;
				g.StartRun();
				g.Run("key LeftArrow", "wait 1");
				float x = Game.Character.transform.position.x;
				Assert.True(x < -1f);
				// The camera must track the character's x within 0.1 either way.
				Assert.InRange(camera.position.x, x - 0.1f, x + 0.1f);
				Assert.True((viewport.position - viewFrom).magnitude > 0.5f);

				g.Run("key S");
				Transform sparks = GameObject.Find("Sparks").transform;
				ParticleSystem particles = sparks.GetComponent<ParticleSystem>();
				Vector3 from = sparks.localPosition;
				// Emission is still off right after the key press and is expected on half a wait
				// later.
				Assert.False(particles.enableEmission);
				g.Run("wait 0.5");
				Assert.True(particles.isPlaying && particles.enableEmission);
				Assert.True((sparks.localPosition - from).magnitude > 0.5f);
				g.Run("wait 1");
				// After one more wait the effect has ended and its translate component has been
				// switched off.
				Assert.False(particles.isPlaying);
				Assert.False(sparks.GetComponent<CFX3_Demo_Translate>().enabled);

				// Trees fade out as they pass the camera.
				Assert.True(g.Until(() => Object.FindObjectsOfType<FadeObjectByZ>().Any(f => f.transform.position.z < f.belowZ && f.targets[0].color.a < 0.9f), 5f));
				// Only faders still beyond their belowZ must keep full alpha.
				Assert.All(Object.FindObjectsOfType<FadeObjectByZ>().Where(f => f.transform.position.z > f.belowZ), f => Assert.Equal(1f, f.targets[0].color.a));
			}
		}

		[Fact]
		public void F1AndTheSamplingMenu_WriteScreenshotsIntoTheHome()
		{
			using (Game g = new Game())
			{
				g.Run("key F1", "menu MainCamera Take", "wait 0.2");
				string[] files = Directory.GetFiles(g.home, "*.png").Select(Path.GetFileName).OrderBy(f => f).ToArray();
				// Five files are expected: one from F1 and four from the sampling menu, which uses
				// two offsets times two fields of view.
				Assert.Equal(5, files.Length);
				Assert.Matches(new Regex(@"^_\d+_\d+_\d+_ss\.png$"), files[0]);
				// Each offset from the camera's place with each field of view.
				Assert.Matches(new Regex(@"^sample_localPos\[ \([-0-9.]+, 2\.500, -7\.000\) \]_fov\[ 50 \]\.png$"), files[1]);
				Assert.Matches(new Regex(@"^sample_localPos\[ \([-0-9.]+, 2\.500, -7\.000\) \]_fov\[ 60 \]\.png$"), files[2]);
				Assert.Matches(new Regex(@"^sample_localPos\[ \([-0-9.]+, 3\.500, -8\.000\) \]_fov\[ 50 \]\.png$"), files[3]);
				Assert.Matches(new Regex(@"^sample_localPos\[ \([-0-9.]+, 3\.500, -8\.000\) \]_fov\[ 60 \]\.png$"), files[4]);
			}
		}
	}
}
