using UnityEngine;
using Xunit;
using Runner.Lanes;

namespace Runner.Tests
{
	/// <summary>The run itself: its start, the moves, the pickups, the crash and the retry.</summary>
	public class RunTests
	{
		[Fact]
		public void Start_FetchesThePatternsThenShowsTheMainMenu()
		{
			using (Game g = new Game())
			{
				Assert.True(PatternsData.Instance.isFetched);
				Assert.NotEmpty(PatternsData.Instance.GetPatternsForLevel(LevelManager.ELevel.suburbs, 0));
				// The seed has a row for Normal beside the one for Hard: Normal keeps the base values.
				Assert.Equal(40f, PatternsData.Instance.GetPatternsForLevel(LevelManager.ELevel.suburbs, 0).Find(p => p.name == "Walls3").minimumDistance);
				g.Run("wait 0.5");
				Assert.True(Game.Shown("MainMenu"));
				Assert.Equal(EGameplayState.intro, Game.Gameplay.state);
			}
		}

		[Fact]
		public void PlayThenTouch_BuildsTheTrackAndRunsEverFaster()
		{
			using (Game g = new Game())
			{
				g.Run("wait 0.5", "click Play", "wait 0.5");
				Assert.Equal(EGameplayState.intro, Game.Gameplay.state);

				g.Run("tap 640 360", "wait 0.5");
				Assert.Equal(EGameplayState.running, Game.Gameplay.state);
				Assert.Equal(CharacterManager.ECharacterState.running, Game.Character.myState);
				Assert.NotNull(SplineLanes.Instance.TileForLanePoint(0, 0.05f));
				int tile = SplineLanes.Instance.GetActiveTileNumber();
				float speed = GameplayController.speed;
				float distance = Game.Gameplay.distanceTraveled;

				g.Run("wait 2");
				Assert.True(SplineLanes.Instance.GetActiveTileNumber() > tile);
				Assert.True(GameplayController.speed > speed);
				Assert.True(Game.Gameplay.distanceTraveled > distance);

				// The raised walls of many tiles share one mesh, each batch's triangles on its own vertices.
				MeshFromData walls = Object.FindObjectOfType<MeshFromData>();
				Mesh mesh = walls.GetComponent<MeshFilter>().mesh;
				Assert.True(mesh.vertices.Length > 8);
				Assert.Equal(mesh.vertices.Length, new System.Collections.Generic.HashSet<int>(mesh.triangles).Count);
				// Fewer walls on screen make the mesh smaller again: no vertices are left from earlier frames.
				int most = 0;
				Assert.True(g.Until(() => { most = System.Math.Max(most, mesh.vertices.Length); return mesh.vertices.Length < most; }, 20f));
			}
		}

		[Fact]
		public void Keys_ChangeLaneBumpAtTheEdgeJumpAndSlide()
		{
			using (Game g = new Game())
			{
				g.StartRun();
				g.Run("key LeftArrow");
				Assert.Contains("lane=-1", g.Status());
				g.Run("wait 0.3", "key RightArrow", "wait 0.3", "key RightArrow", "wait 0.3");
				Assert.Contains("lane=1", g.Status());

				// Beside the right lane is grass: the move is refused with a bump.
				g.Run("key RightArrow");
				Assert.Contains("lane=1", g.Status());
				Assert.True(GameObject.Find("Visuals").GetComponent<Animation>().IsPlaying("anim_BumpRight"));

				g.Run("wait 0.3", "key UpArrow", "wait 0.1");
				Assert.Equal(CharacterManager.ECharacterState.jumpingUp, Game.Character.myState);
				Assert.True(GameObject.Find("Anchor").transform.localPosition.y > 0.1f);
				Assert.True(g.Until(() => Game.Character.myState == CharacterManager.ECharacterState.running, 3f));
				// Landed, the next jump is a plain one, not the double jump of the fall.
				g.Run("wait 0.3", "key UpArrow");
				Assert.Equal(CharacterManager.ECharacterState.jumpingUp, Game.Character.myState);
				Assert.True(g.Until(() => Game.Character.myState == CharacterManager.ECharacterState.running, 3f));

				g.Run("key DownArrow");
				Assert.Equal(CharacterManager.ECharacterState.sliding, Game.Character.myState);
				Assert.False(GameObject.Find("Top").GetComponent<Collider>().enabled);
			}
		}

		[Fact]
		public void WithoutAnIntroModel_TheRunStartsAndTheCharacterJumps()
		{
			using (Game g = new Game())
			{
				GameObject.Find("IntroModel").SetActive(false);
				Fields.Set(Game.Character, "charIntroBones", null);
				g.StartRun();
				Assert.Equal(EGameplayState.running, Game.Gameplay.state);
				g.Run("key UpArrow", "wait 0.1");
				Assert.True(GameObject.Find("Anchor").transform.localPosition.y > 0.1f);
			}
		}

		[Fact]
		public void Swipes_OnTheTouchPadMoveAndJump()
		{
			using (Game g = new Game())
			{
				g.StartRun();
				g.Run("swipe 640 360 400 360");
				Assert.Contains("lane=-1", g.Status());
				g.Run("wait 0.3", "swipe 400 360 640 360");
				Assert.Contains("lane=0", g.Status());
				// Typed right after it, a swipe from where the last one ended is a new touch.
				g.Run("swipe 640 360 400 360");
				Assert.Contains("lane=-1", g.Status());
				g.Run("wait 0.3", "swipe 640 360 640 560");
				Assert.Equal(CharacterManager.ECharacterState.jumpingUp, Game.Character.myState);
			}
		}

		[Fact]
		public void Pickups_StarsCountDoubleDuringTheSpecialAndPropsFillTheMeter()
		{
			using (Game g = new Game())
			{
				g.StartRun();
				// A pickup that has no visual yet does not stop the special restyling the others.
				new GameObject("BarePickUp").AddComponent<PickUp>();
				g.Run("key S");
				Assert.Equal(2, Game.Gameplay.starMultiplier);
				Assert.Contains("double", PickUp.activeEvents);
				int gains = 0;
				for (int i = 0; i < 500 && SpecialsManager.Instance.activeSpecial == SpecialsManager.ESpecial.doubleStars; i++)
				{
					int before = Game.Gameplay.stars;
					g.host.Step();
					if (Game.Gameplay.stars != before)
					{
						Assert.Equal(before + 2, Game.Gameplay.stars);
						gains++;
					}
				}
				Assert.True(gains > 0);

				Assert.True(g.Until(() => Propometer.Instance.currentPercent > 0f, 20f));
				Assert.Equal(Propometer.Instance.currentPercent, GameObject.Find("PropMeter").GetComponent<UISlider>().value);
				Assert.Equal("" + Game.Gameplay.stars, GameObject.Find("Stars").GetComponent<UILabel>().text);
			}
		}

		[Fact]
		public void Crash_ShowsTheCrashScreenAfterAWait_ButNotWhileInvincible()
		{
			using (Game g = new Game())
			{
				g.StartRun();
				Assert.True(g.Until(() => Game.Gameplay.state == EGameplayState.crashed, 30f));
				Assert.Equal(CharacterManager.ECharacterState.crashed, Game.Character.myState);
				g.Run("wait 1");
				Assert.False(Game.Shown("CrashScreen"));
				g.Run("wait 1");
				Assert.True(Game.Shown("CrashScreen"));
				Assert.Contains("music=Music_Crash", g.Status());
			}
			using (Game g = new Game())
			{
				g.StartRun();
				g.Run("click Invincible");
				Assert.False(g.Until(() => Game.Gameplay.state == EGameplayState.crashed, 30f));
			}
		}

		[Fact]
		public void ObstacleRays_SweepOnlyTheLastFramesMove()
		{
			EngineHost.Reset();
			ObjectRays.RayTransform point = new ObjectRays.RayTransform();
			point.tran = new GameObject("Front").transform;
			point.GetRay();
			point.tran.position = new Vector3(0f, 0f, -1f);
			point.GetRay();
			point.tran.position = new Vector3(0f, 0f, -1.5f);
			Ray ray = point.GetRay();
			// From last frame's position, so a car that has passed the player casts no ray back through it.
			Assert.Equal(-1f, ray.origin.z, 3);
			Assert.Equal(0.5f, point.distance, 3);
		}

		[Fact]
		public void Retry_RunsTheSameLevelAfresh()
		{
			using (Game g = new Game())
			{
				g.Run("wait 0.5", "click park");
				g.StartRun();
				Assert.True(g.Until(() => Game.Shown("CrashScreen"), 30f));
				Assert.True(Propometer.Instance.currentPercent > 0f);
				int tile = SplineLanes.Instance.GetActiveTileNumber();

				int stars = Game.Gameplay.stars;
				Assert.True(stars > 0);

				g.Run("wait 1", "click Retry");
				float retried = Time.time;
				Assert.True(g.Until(() => Game.Character.myState == CharacterManager.ECharacterState.running, 3f));
				Assert.Equal(EGameplayState.running, Game.Gameplay.state);
				Assert.Equal(LevelManager.ELevel.park, LevelManager.Instance.level);
				Assert.Equal(0f, Propometer.Instance.currentPercent);
				Assert.True(Game.Gameplay.distanceTraveled < 0.1f);
				Assert.Equal(0, Game.Gameplay.stars);
				Assert.True(SplineLanes.Instance.GetActiveTileNumber() < tile);
				g.Run("wait 1");
				Assert.True(Game.Shown("HUD"));
				// The retry button and the HUD each save the stars, each star once.
				Assert.Equal(stars, PlayerPrefs.GetInt("RunnerStars"));
				Assert.True(Game.Gameplay.distanceTraveled > 0.5f);

				// The level's time saved at its checkpoint counts from the retry only.
				g.Run("click FillProps");
				Assert.InRange(PlayerPrefs.GetFloat("park_completeTime"), 0.5f, Time.time - retried);
			}
		}
	}
}
