using System.Collections.Generic;
using UnityEngine;
using Runner;

namespace RunnerHost
{
	public static partial class SceneBuilder
	{
		static GameObject uiRoot;
		static UIManager uiManager;
		static UIMenuElement hud;
		static UISlider propMeter;
		static GameObject specialTip;
		static GameObject mainMenuLayer;

		/// <summary>
		/// The UI manager and its layers. Layer 0 holds the full screens (one at a time); layer 1 the
		/// pause menu and the fade over them. Each layer scales in and out with a tween.
		/// </summary>
		static void BuildUI(GameObject root)
		{
			// Away from the track, so that no UI collider meets the game's triggers.
			uiRoot = New("UI", root, 0f, 100f, 0f);
			uiManager = uiRoot.AddComponent<UIManager>();

			UnlockDifficultyScreen unlock = BuildUnlockScreen();
			BuildMainMenu(unlock);
			BuildHUD();
			BuildCrashScreen();
			BuildFade();
			BuildCheckpointScreen();
			BuildEndScreen();
			BuildPauseMenu();
			BuildOptions();
		}

		#region widgets
		/// <summary>An inactive layer object named name + "Layer"; returns its panel, where widgets go.</summary>
		static GameObject Layer(string name, int layer)
		{
			GameObject go = Inactive(New(name + "Layer", uiRoot));
			InterfaceLayer il = go.AddComponent<InterfaceLayer>();
			il.layerName = name;
			il.layer = layer;
			uiManager.layers.Add(il);

			GameObject panel = New(name + "Panel", go);
			TweenScale scale = Tween(panel, 0.25f);
			scale.from = V(0.01f, 0.01f, 0.01f);
			panel.AddComponent<uiTweenTransition>().target = scale;
			return panel;
		}

		static TweenScale Tween(GameObject go, float duration)
		{
			TweenScale tween = go.AddComponent<TweenScale>();
			tween.duration = duration;
			tween.enabled = false;
			return tween;
		}

		static UILabel Label(GameObject parent, string name, string text)
		{
			UILabel label = New(name, parent).AddComponent<UILabel>();
			label.text = text;
			return label;
		}

		static UISprite Sprite(GameObject go, string spriteName, Color color)
		{
			UISprite sprite = go.AddComponent<UISprite>();
			sprite.spriteName = spriteName;
			sprite.color = color;
			return sprite;
		}

		/// <summary>A button: the toolkit's button with its collider, on the UI layer.</summary>
		static GameObject Button(GameObject parent, string name)
		{
			GameObject go = New(name, parent);
			go.layer = UILayer;
			Box(go, Vector3.zero, V(1.8f, 0.5f, 0.1f), false);
			go.AddComponent<UIButton>();
			return go;
		}

		static GameObject LayerButton(GameObject parent, string name, string toLayer)
		{
			GameObject go = Button(parent, name);
			go.AddComponent<EnterUILayerOnNGUIClick>().layerName = toLayer;
			return go;
		}

		static UISlider Slider(GameObject parent, string name, float value)
		{
			UISlider slider = New(name, parent).AddComponent<UISlider>();
			slider.value = value;
			return slider;
		}

		static void MusicOnLayer(GameObject layer, string id)
		{
			PlayMusicIDOnLayer music = layer.AddComponent<PlayMusicIDOnLayer>();
			music.whenIn = id;
			music.conditionalIn = new PlayMusicIDOnLayer.MusicCondition[0];
			music.conditionalOut = new PlayMusicIDOnLayer.MusicCondition[0];
		}

		static void SetLabelOnClick(GameObject button, UILabel label, string text)
		{
			SetUILabelOnClick set = button.AddComponent<SetUILabelOnClick>();
			set.label = label;
			set.setTo = text;
		}
		#endregion

		#region layers
		/// <summary>
		/// Play, the level and difficulty choices, the options, the website and the jukebox; the
		/// total time; the unlock check once the menu has shown.
		/// </summary>
		static void BuildMainMenu(UnlockDifficultyScreen unlock)
		{
			GameObject menu = Layer("MainMenu", 0);
			mainMenuLayer = menu.transform.parent.gameObject;
			MusicOnLayer(mainMenuLayer, "Menu");
			Label(menu, "Title", "Runner");
			LayerButton(menu, "Play", "HUD");

			UILabel chosen = Label(menu, "ChosenLevel", "Suburbs");
			string[] names = { "Suburbs", "Park", "Urban Traffic", "Night Cityscape", "Backstage" };
			Color[] colours = { C(0.6f, 0.8f, 0.4f), C(0f, 1f, 0f), C(0.5f, 0.5f, 0.5f), C(0f, 0f, 1f), C(1f, 0f, 1f) };
			GameObject swatch = New("LevelSwatch", menu);
			Sprite(swatch, "swatch", Color.white);
			UISpriteColorIfLabelText colourIf = swatch.AddComponent<UISpriteColorIfLabelText>();
			colourIf.label = chosen;
			List<UISpriteColorIfLabelText.LabelColor> setables = new List<UISpriteColorIfLabelText.LabelColor>();
			for (LevelManager.ELevel l = LevelManager.ELevel.suburbs; l < LevelManager.ELevel.end; l++)
			{
				GameObject b = Button(menu, l.ToString());
				b.AddComponent<SetLevelOnClick>().toLevel = l;
				SetLabelOnClick(b, chosen, names[(int)l]);
				UISpriteColorIfLabelText.LabelColor lc = new UISpriteColorIfLabelText.LabelColor();
				lc.ifText = names[(int)l];
				lc.setColor = colours[(int)l];
				setables.Add(lc);
			}
			colourIf.setables = setables.ToArray();

			// The difficulty buttons: the second is enabled once unlocked.
			UILabel difficulty = Label(menu, "ChosenDifficulty", "Normal");
			GameObject normal = Button(menu, "Normal");
			DifficultyButton normalButton = normal.AddComponent<DifficultyButton>();
			normalButton.difficultyIndex = 0;
			normalButton.disableWhenLocked = new UIButton[0];
			SetLabelOnClick(normal, difficulty, "Normal");
			GameObject hard = Button(menu, "Hard");
			DifficultyButton hardButton = hard.AddComponent<DifficultyButton>();
			hardButton.difficultyIndex = 1;
			hardButton.disableWhenLocked = new UIButton[] { hard.GetComponent<UIButton>() };
			SetLabelOnClick(hard, difficulty, "Hard");

			Button(menu, "Options").AddComponent<LoadMenuOnClick>().menuToLoad = "Options";
			Button(menu, "Website").AddComponent<URLOnClick>();
			Button(menu, "Jukebox").AddComponent<PlayMusicClipOnClick>().orByID = "Jukebox";
			ToShowTimeLabel time = New("TotalTime", menu).AddComponent<ToShowTimeLabel>();
			time.fullTextLabel = Label(menu, "TotalTimeText", string.Empty);

			TestDifficultyUnlock test = New("UnlockCheck", menu).AddComponent<TestDifficultyUnlock>();
			test.unlockDisplay = unlock;
			test.mainMenu = mainMenuLayer.GetComponent<InterfaceLayer>();
		}

		/// <summary>
		/// The run's display: stars, the prop meter, the level progress, the difficulty comment, the
		/// pause button, the four specials with their counts, and the debug buttons.
		/// </summary>
		static void BuildHUD()
		{
			GameObject panel = Layer("HUD", 0);
			GameObject layer = panel.transform.parent.gameObject;
			hud = layer.AddComponent<UIMenuElement>();
			// Saves the last run's stars and starts counting afresh whenever a run shows the HUD.
			layer.AddComponent<SaveStarsOnEnable>().accumulate = false;
			// The star count shows at once, without a transition of its own.
			Label(panel, "Stars", "0").gameObject.AddComponent<uiElementTransition>();
			propMeter = Slider(panel, "PropMeter", 0f);
			UISlider progress = Slider(panel, "LevelProgress", 0f);
			progress.gameObject.AddComponent<LevelProgressBar>().slider = progress;
			UILabel comment = Label(panel, "Comment", string.Empty);
			CommentText commentText = comment.gameObject.AddComponent<CommentText>();
			commentText.label = comment;
			commentText.comments = new string[] { "Have a nice run!", "No mercy." };
			specialTip = Inactive(Label(panel, "SpecialTip", "Special on!").gameObject);
			Button(panel, "Pause").AddComponent<PauseButton>();

			Special(panel, "Balloon", SpecialsManager.ESpecial.balloon);
			Special(panel, "DoubleStars", SpecialsManager.ESpecial.doubleStars);
			Special(panel, "Octopus", SpecialsManager.ESpecial.octopus);
			Special(panel, "Suit", SpecialsManager.ESpecial.specialSuit);

			Button(panel, "FillProps").AddComponent<FillPropsButton>();
			GameObject noProps = Button(panel, "NoProps");
			noProps.AddComponent<NoPropsButton>().enableWhileInvincible = Indicator(noProps);
			GameObject invincible = Button(panel, "Invincible");
			invincible.AddComponent<InvincibleButton>().enableWhileInvincible = Indicator(invincible);
			GameObject names = Button(panel, "Names");
			names.AddComponent<NamesButton>().enableWhileInvincible = Indicator(names);
		}

		/// <summary>An "ON" label under a debug button, shown while its switch is on.</summary>
		static GameObject Indicator(GameObject button)
		{
			return Inactive(Label(button, button.name + "On", "ON").gameObject);
		}

		static void Special(GameObject panel, string name, SpecialsManager.ESpecial special)
		{
			GameObject b = Button(panel, name);
			ActivateSpecialOnClick activate = b.AddComponent<ActivateSpecialOnClick>();
			activate.special = special;
			activate.countLabel = Label(b, name + "Count", "0");
			SpecialsButtonFader fader = b.AddComponent<SpecialsButtonFader>();
			fader.special = special;
			fader.sprite = Sprite(b, name.ToLowerInvariant(), Color.white);
		}

		static void BuildCrashScreen()
		{
			GameObject panel = Layer("CrashScreen", 0);
			MusicOnLayer(panel.transform.parent.gameObject, "Crash");
			Label(panel, "CrashTitle", "Ouch!");
			GameObject retry = LayerButton(panel, "Retry", "Fade");
			retry.AddComponent<SaveStarsOnClick>();
		}

		/// <summary>The fade over everything; once shown, it retries the level.</summary>
		static void BuildFade()
		{
			GameObject panel = Layer("Fade", 1);
			panel.transform.parent.gameObject.AddComponent<FadeTransitionScreen>();
			Sprite(New("FadeSprite", panel), "black", C(0f, 0f, 0f));
		}

		static void BuildCheckpointScreen()
		{
			GameObject panel = Layer("CheckpointScreen", 0);
			Label(panel, "CheckpointTitle", "Checkpoint!");
			ToShowTimeLabel time = New("LevelTime", panel).AddComponent<ToShowTimeLabel>();
			time.uptoLevelOnly = true;
			time.doubleFigMins = true;
			time.minutesLabel = Label(panel, "Minutes", "00");
			time.minutesLabelLabel = Label(panel, "MinutesWord", " minutes");
			time.secondsLabel = Label(panel, "Seconds", "00");
			UISlider progress = Slider(panel, "CheckpointProgress", 0f);
			progress.gameObject.AddComponent<LevelProgressBar>().slider = progress;
			GameObject next = Button(panel, "Continue");
			next.AddComponent<ResumeGameButton>();
			next.AddComponent<SaveStarsOnClick>();
		}

		static void BuildEndScreen()
		{
			GameObject panel = Layer("EndScreen", 0);
			GameObject layer = panel.transform.parent.gameObject;
			layer.AddComponent<SaveStarsOnEnable>();
			layer.AddComponent<UnlockNext>();
			PlayMusicClip music = layer.AddComponent<PlayMusicClip>();
			music.orByID = "Ending";
			Label(panel, "EndTitle", "The End");
			ToShowTimeLabel time = New("EndTime", panel).AddComponent<ToShowTimeLabel>();
			time.fullTextLabel = Label(panel, "EndTimeText", string.Empty);
			LayerButton(panel, "BackToMenu", "MainMenu").AddComponent<LoadGameOnClick>();
			Button(panel, "Share").AddComponent<URLOnClick>();
		}

		/// <summary>The unlock shown from the main menu: which difficulty was unlocked.</summary>
		static UnlockDifficultyScreen BuildUnlockScreen()
		{
			GameObject panel = Layer("UnlockScreen", 0);
			UnlockDifficultyScreen screen = New("Unlocks", panel).AddComponent<UnlockDifficultyScreen>();
			screen.descriptionLabel = Label(panel, "UnlockText", string.Empty);
			UnlockDifficultyScreen.UnlockInfo hard = new UnlockDifficultyScreen.UnlockInfo();
			hard.description = "Hard difficulty unlocked!";
			hard.difficultyID = 1;
			hard.myObject = New("HardBadge", panel);
			Sprite(hard.myObject, "badge", Color.red);
			screen.unlocks = new UnlockDifficultyScreen.UnlockInfo[] { hard };
			LayerButton(panel, "UnlockOk", "MainMenu");
			return screen;
		}

		static void BuildPauseMenu()
		{
			GameObject panel = Layer("PauseMenu", 1);
			PlayMusicClipWhileEnabled duck = panel.transform.parent.gameObject.AddComponent<PlayMusicClipWhileEnabled>();
			duck.enableID = "Duck";
			duck.disableID = "Unduck";
			Label(panel, "PausedTitle", "Paused");
			Button(panel, "Resume").AddComponent<PauseButton>();
			LayerButton(panel, "PauseRetry", "Fade");
		}

		/// <summary>The volume sliders, each calling VolumeFromSlider.UpdateVolume on change.</summary>
		static void BuildOptions()
		{
			GameObject panel = Layer("Options", 0);
			Volume(panel, "MusicVolume", VolumeFromSlider.EOfVolume.music);
			Volume(panel, "SoundVolume", VolumeFromSlider.EOfVolume.sound);
			LayerButton(panel, "Back", "MainMenu");
		}

		static void Volume(GameObject panel, string name, VolumeFromSlider.EOfVolume which)
		{
			UISlider slider = Slider(panel, name, 1f);
			VolumeFromSlider volume = slider.gameObject.AddComponent<VolumeFromSlider>();
			volume.forVolume = which;
			slider.onChange.Add(new EventDelegate(volume, "UpdateVolume"));
		}
		#endregion
	}
}
