/*
 * Each test starts a Game, drives it with scripted commands such as wait, click and slide, and
 * checks named scene objects. They cover menu layers scaling with their colliders off meanwhile,
 * level buttons' labels and swatch colours, the log from the website button, and touch-pad
 * colours. They also cover music clips and volumes through pause, checkpoint and level change, and
 * slider volumes kept across Restart; Music() returns whichever of MusicPlayer's two sources is
 * primary.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Runner.Tests
{
	/// <summary>The UI layers and menu buttons, and the sound.</summary>
	public class MenuTests
	{
		/// <summary>A receiver of the layer's enter message, as a scene's script would be.</summary>
		class EnterCounter : MonoBehaviour
		{
			/// <summary>
			/// Counts the OnLayerEnter messages sent to the layer object.
			/// </summary>
			public int entered;

			void OnLayerEnter()
			{
				entered++;
			}
		}

		[Fact]
		public void Layers_ScaleInAndOut_AndTakeNoInputMeanwhile()
		{
			using (Game g = new Game())
			{
				Assert.True(g.Until(() => Game.Shown("MainMenu"), 1f));
				GameObject menuLayer = GameObject.Find("MainMenuLayer");
				// whenOut names the music played once the layer has gone; the clip expected later
				// is this ID with a Music_ prefix.
				menuLayer.GetComponent<PlayMusicIDOnLayer>().whenOut = "Jukebox";
				// The counter is added after the menu was first shown, so only the re-entry after
				// Back is counted, giving 1.
				EnterCounter counter = menuLayer.AddComponent<EnterCounter>();
				// 0.06 s into the scale-in, the panel is still below 0.9 and Options takes no
				// clicks.
				g.Run("wait 0.06");
				Assert.True(GameObject.Find("MainMenuPanel").transform.localScale.x < 0.9f);
				Assert.False(GameObject.Find("Options").GetComponent<Collider>().enabled);

				g.Run("wait 0.5");
				Assert.Equal(1f, GameObject.Find("MainMenuPanel").transform.localScale.x, 3);
				Assert.True(GameObject.Find("Options").GetComponent<Collider>().enabled);
				g.Run("click Options");
				Assert.True(Game.Shown("Options"));
				Assert.False(Game.Shown("MainMenu"));
				g.Run("wait 0.2");
				Assert.True(GameObject.Find("MainMenuPanel").transform.localScale.x < 0.9f);
				g.Run("wait 0.5");
				// GameObject.Find returns only active objects, so null means the layer is inactive
				// or gone after scaling out.
				Assert.Null(GameObject.Find("MainMenuLayer"));
				// The hidden layer's music plays once it has gone.
				Assert.Equal("Music_Jukebox", Music().clip.name);

				g.Run("click Back", "wait 0.5");
				Assert.True(Game.Shown("MainMenu"));
				Assert.Null(GameObject.Find("OptionsLayer"));
				// The layer that was hidden hears that it is entered again.
				Assert.Equal(1, counter.entered);
			}
		}

		[Fact]
		public void MenuButtons_SetLabelsAndColours_OpenTheWebsite_AndThePadColoursWhenTouched()
		{
			using (Game g = new Game())
			{
				g.Run("wait 0.5");
				Assert.Equal(new Color(0.6f, 0.8f, 0.4f, 1f), GameObject.Find("LevelSwatch").GetComponent<UISprite>().color);
				g.Run("click park", "wait 0.1");
				Assert.Equal("Park", GameObject.Find("ChosenLevel").GetComponent<UILabel>().text);
				Assert.Equal(new Color(0f, 1f, 0f, 1f), GameObject.Find("LevelSwatch").GetComponent<UISprite>().color);
				g.Run("click nightCityscape", "wait 0.1");
				Assert.Equal("Night Cityscape", GameObject.Find("ChosenLevel").GetComponent<UILabel>().text);
				Assert.Equal(new Color(0f, 0f, 1f, 1f), GameObject.Find("LevelSwatch").GetComponent<UISprite>().color);

				// The handler is removed right after the click, so only that click's log lines are
				// checked.
				List<string> logs = new List<string>();
				System.Action<LogType, string> log = (type, text) => logs.Add(text);
				EngineHost.logged += log;
				g.Run("click Website");
				EngineHost.logged -= log;
				Assert.Contains(logs, l => l.Contains("http://comedian.example/"));

				Material pad = GameObject.Find("TouchPad").GetComponent<MeshRenderer>().material;
				// A touch that begins at (640, 360) turns the pad red on that step, and the pad is
				// white again on the next step.
				Touch touch = new Touch();
				touch.position = new Vector2(640f, 360f);
				touch.phase = TouchPhase.Began;
				EngineHost.SetTouches(touch);
				g.host.Step();
				Assert.Equal(Color.red, pad.color);
				g.host.Step();
				Assert.Equal(Color.white, pad.color);
			}
		}

		static AudioSource Music()
		{
			MusicPlayer mp = MusicPlayer.Instance;
			// primarySource 1 picks mySource1; any other value picks mySource2.
			return Game.Field<AudioSource>(mp, Game.Field<int>(mp, "primarySource") == 1 ? "mySource1" : "mySource2");
		}

		[Fact]
		public void Music_FollowsTheScreensAndTheLevel_AndDucksUnderThePauseMenu()
		{
			using (Game g = new Game())
			{
				g.Run("wait 0.5");
				Assert.Equal("Music_Menu", Music().clip.name);
				g.StartRun();
				Assert.Equal("Music_suburbs", Music().clip.name);
				Assert.Contains(MusicPlayer.Instance.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "Ambient_suburbs");

				g.Run("wait 2");
				float volume = Music().volume;
				Assert.True(volume > 0.5f);
				g.Run("click Pause", "wait 0.5");
				// The pause menu halves the music volume, so 0.8 becomes 0.4, and resuming
				// restores it.
				Assert.Equal(volume * 0.5f, Music().volume, 3);
				g.Run("click Resume", "wait 0.5");
				Assert.Equal(volume, Music().volume, 3);

				// Filling the meter reaches the checkpoint and plays its clip; Continue then moves
				// to park.
				g.Run("click FillProps");
				Assert.Equal("Checkpoint_suburbs", Music().clip.name);
				g.Run("wait 0.5", "click Continue", "wait 0.5");
				Assert.Equal("Music_park", Music().clip.name);
				Assert.True(Music().isPlaying);

				// Stopped, the same level's music starts again when asked for.
				MusicPlayer.Instance.PlayForID("Stop");
				Assert.False(Music().isPlaying);
				MusicPlayer.Instance.PlayForLevel(LevelManager.ELevel.park);
				Assert.Equal("Music_park", Music().clip.name);
				Assert.True(Music().isPlaying);
			}
		}

		[Fact]
		public void VolumeSliders_SetAndSaveTheVolumes()
		{
			using (Game g = new Game())
			{
				g.Run("wait 0.5", "click Options", "wait 0.5", "slide MusicVolume 0.3", "slide SoundVolume 0.4", "wait 2");
				Assert.Equal(0.3f, MusicPlayer.volume, 3);
				Assert.Equal(0.3f, Music().volume, 3);
				Assert.Equal(0.4f, SoundManager.GetVolume(), 3);

				// Music 0.3 and sound 0.4 were set before this; after Restart the same values must
				// come back from saved state and show on both sliders.
				g.Restart();
				g.Run("wait 0.5", "click Options", "wait 0.5");
				Assert.Equal(0.3f, MusicPlayer.volume, 3);
				Assert.Equal(0.4f, SoundManager.GetVolume(), 3);
				Assert.Equal(0.3f, GameObject.Find("MusicVolume").GetComponent<UISlider>().value, 3);
				Assert.Equal(0.4f, GameObject.Find("SoundVolume").GetComponent<UISlider>().value, 3);
			}
		}
	}
}
