/*
 * Builds each playable level from prefabs and tracks the time spent in it. Create clears the
 * previous level's tracked objects and picks the level to build, where a pending static
 * overrideLevel wins once. It finds that level's LevelData and pushes the difficulty settings at
 * the static difficultyIndex into GameplayController. It then instantiates decorations, obstacles,
 * tiles and lanes under this object and initializes the lanes last. Level time grows only while
 * ResumeTime has set levelTimeSpeed to 1, and EndLevel saves it to PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Runner.Lanes;

namespace Runner
{
	public class LevelManager : Singleton<LevelManager>
	{

		#region settings
		[Serializable]
		public class LevelSettings
		{
			public int rowSwapAtLow = 10;
			public int rowSwapAtHigh = 10;
			public Vector2 minMaxRunSpeed = new Vector2(0.5f, 1f);
			public float propValueRequired = 120f;
			public int minTilesPreGrab = 70;
			public int maxTilesPreGrab = 100;
			
			int lastTileGrab = -100;
			public int emptyRowsAtStart = 10;
			
			public float speedIncRate = 0.75f;

			public void StarGrabDone()
			{
				// Picks the next grab point as a random int from minTilesPreGrab up to but not
				// including maxTilesPreGrab; with the defaults that is 70 to 99.
				lastTileGrab = UnityEngine.Random.Range(minTilesPreGrab, maxTilesPreGrab);
			}

			public int starGrabAt {
				get
				{
					return lastTileGrab;
				}
			}

			public void ResetGrabs()
			{
				// Puts starGrabAt back to -100, the value a fresh instance holds.
				lastTileGrab = -100;
			}
		}
		#endregion
		#region data container
		[Serializable]
		public class LevelData
		{
			public ELevel forLevel;
			public GameObject tilesPrefab;
			public GameObject decorationsPrefab;
			public GameObject obstaclesPrefab;
			public GameObject lanesPrefab;
			public List<LevelSettings> generationSettings = new List<LevelSettings>();
		}
		#endregion
		#region enums
		public enum ELevel
		{
			suburbs = 0,
			park,
			urbanTraffic,
			nightCityscape,
			backstage,
			
			/// <summary>
			/// Values from end onward are not levels: overrideLevel starts at COUNT and becomes end
			/// once consumed, and Create only honours values below end.
			/// </summary>
			end,
			COUNT
		}
		#endregion

		public ELevel level = ELevel.suburbs;
		public LevelData[] availableLevels;
		LevelData activeData;

		/// <summary>
		/// Static, so the chosen difficulty outlives level rebuilds; settings and AssignDifficulty
		/// both index generationSettings with it.
		/// </summary>
		public static int difficultyIndex = 0;
		public LevelSettings settings {
			get
			{
				if(activeData.generationSettings.Count > difficultyIndex)
				return activeData.generationSettings[difficultyIndex];
				// An index past the end of the list yields null rather than throwing.
				return null;
			}
		}
		public static ELevel overrideLevel = ELevel.COUNT;

		List<GameObject> levelObjects = new List<GameObject>();

		// Use this for initialization
		void OnEnable ()
		{
			// Each enable starts over from the first level at difficulty index 0 and rebuilds with
			// the time reset.
			level = ELevel.suburbs;
			difficultyIndex = 0;
			Create(level, true);
		}

		public void ClearLevel()
		{
			if(SplineLanes.Instance != null)
			{
				SplineLanes.Instance.ClearTileObjects();
			}
			
			foreach(GameObject obj in levelObjects)
			{
				Destroy(obj);
			}
			levelObjects.Clear();
		}

		public IEnumerator ClearLevelEnum()
		{
			if(SplineLanes.Instance != null)
			{
				SplineLanes.Instance.ClearTileObjects();
			}
			// Destroying the level objects waits one frame after the lane tiles are cleared.
			yield return null;
			foreach(GameObject obj in levelObjects)
			{
				Destroy(obj);
			}
			levelObjects.Clear();
		}

		/// <summary>
		/// Seconds of GameTime spent in the level, scaled by levelTimeSpeed.
		/// </summary>
		float levelTime = 0f;
		public void ResetTime()
		{
			levelTime = 0f;
		}

		/// <summary>
		/// Zero until ResumeTime runs, so level time does not advance before the run starts.
		/// </summary>
		public float levelTimeSpeed;

		public void PauseTime()
		{
			levelTimeSpeed = 0f;
		}

		public void ResumeTime()
		{
			levelTimeSpeed = 1f;
		}

		void Update()
		{
			levelTime += GameTime.Instance.deltaTime*levelTimeSpeed;
		}

		public void EndLevel()
		{
			// The key is the enum name plus a suffix; park, for example, gives
			// "park_completeTime".
			PlayerPrefs.SetFloat(level+"_completeTime", levelTime);
			levelTime = 0f;
		}

		public void Create()
		{
		}

		public void Create(ELevel lev, bool resetTime)
		{
			GameplayController.Instance.ResetSpeed();
			level = lev;
			if(resetTime) ResetTime();
			if(availableLevels == null || availableLevels.Length == 0)
			{
				Debug.LogError("Error");
				return;
			}
			
			ClearLevel();
			if(TutorialManager.Instance != null)
			{
				TutorialManager.Instance.Clear();
			}
			
			// Setting the override to end after use keeps later rebuilds from applying it again.
			if(overrideLevel < ELevel.end)
			{
				level = overrideLevel;
				overrideLevel = ELevel.end;
			}
			
			CharacterManager.Instance.isInvincibleCheatActive = false;
			
			BackgroundManager backgroundMan = FindObjectOfType<BackgroundManager>();
			if(backgroundMan == null)
			{
				Debug.LogError("No background found");
			}
			backgroundMan.Set(level);
			activeData = null;
			foreach(LevelData d in availableLevels)
			{
				if(d.forLevel == level)
				{
					activeData = d;
					break;
				}
			}
			if(activeData == null)
			{
				Debug.LogError("No LevelData for level : "+level);
				activeData = availableLevels[0];
			}
			
			AssignDifficulty();
			
			settings.ResetGrabs();
			
			GameObject obj = Instantiate(activeData.decorationsPrefab, transform.position, transform.rotation) as GameObject;
			obj.transform.parent = transform;
			levelObjects.Add(obj);
			
			obj = Instantiate(activeData.obstaclesPrefab, transform.position, transform.rotation) as GameObject;
			obj.transform.parent = transform;
			levelObjects.Add(obj);
			
			obj = Instantiate(activeData.tilesPrefab, transform.position, transform.rotation) as GameObject;
			obj.transform.parent = transform;
			levelObjects.Add(obj);
			
			// Lanes come last, and their SplineLanes is initialized only after the other three
			// prefabs exist.
			obj = Instantiate(activeData.lanesPrefab, transform.position, transform.rotation) as GameObject;
			obj.transform.parent = transform;
			levelObjects.Add(obj);
			
			SplineLanes lanes = obj.GetComponent<SplineLanes>();
			lanes.Init();
		}

		public void AssignDifficulty()
		{
			if(activeData.generationSettings.Count > difficultyIndex)
			{
				GameplayController.Instance.swapAtLow = activeData.generationSettings[difficultyIndex].rowSwapAtLow;
				GameplayController.Instance.swapAtHigh = activeData.generationSettings[difficultyIndex].rowSwapAtHigh;
				// Swapped runs only after both swap thresholds have been assigned.
				GameplayController.Instance.Swapped();
				GameplayController.Instance.minMaxRunSpeed = activeData.generationSettings[difficultyIndex].minMaxRunSpeed;
				GameplayController.Instance.propValueToCompletion = activeData.generationSettings[difficultyIndex].propValueRequired;
				
				GameplayController.Instance.skipObjectForFirstRowCount = activeData.generationSettings[difficultyIndex].emptyRowsAtStart;
				GameplayController.Instance.increaseRate = activeData.generationSettings[difficultyIndex].speedIncRate;
			}
			else
			{
				Debug.LogError("No settings for level, "+activeData.generationSettings.Count+" is not enough for index : "+difficultyIndex);
			}
		}
	}
}
