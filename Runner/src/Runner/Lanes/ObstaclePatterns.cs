/*
 * Picks obstacle layouts for the lanes and hands them out one obstacle at a time.
 * RefreshPatternList loads the level's patterns from PatternsData and moves those whose names
 * contain "StarGrab" into a separate star list. PullPatternObstacle keeps one static active
 * pattern. When none is running or the lane count changes, it gets a new one through
 * RenewActivePattern and GetPattern, and it drops the pattern once no pulls remain. GetPattern
 * filters candidates by distance, Propometer percent and star timing, then makes a weighted random
 * pick and lowers the odds of the pattern it just chose.
 */
using UnityEngine;
using System.Collections.Generic;
using Runner;
using System;

namespace Runner.Lanes {
	public class ObstaclePatterns : Singleton<ObstaclePatterns> {
		
		[SerializeField] protected List<SpawnObject> objects = new List<SpawnObject>();
		[SerializeField] protected List<ObstaclePattern> patterns = new List<ObstaclePattern>();
		[SerializeField] protected List<ObstaclePattern> starPatterns = new List<ObstaclePattern>();
		/// <summary>
		/// Optional; when set, its Pull supplies the name of a preferred pattern for each new pick.
		/// </summary>
		public PatternOrder patternOrder;
		public string alwaysPattern;

		/// <summary>
		/// Candidates per lane count, built lazily by GetPattern and sorted by minimumDistance.
		/// </summary>
		private Dictionary<int, List<ObstaclePattern>> laneSizePatterns = new Dictionary<int, List<ObstaclePattern>>();
		/// <summary>
		/// Whether a lane count has any usable star pattern; it decides whether the star gate in
		/// GetPattern applies.
		/// </summary>
		private Dictionary<int, bool> laneSizeStarGrabs = new Dictionary<int, bool>();
		private bool init = false;
		/// <summary>
		/// Static and shared by every caller; null means no pattern is running.
		/// </summary>
		protected static ObstaclePattern activePattern = null;
		/// <summary>
		/// Tile number at which the last star grab came due; it starts at 0.
		/// </summary>
		private int lastStarTN;

		public List<SpawnObject> GetObjects() { return this.objects; }
		
		void Awake() { this.Init(); }
		/// <summary>
		/// The flag is set before the PatternsData check, so if PatternsData is missing the first
		/// time, later Init calls still do nothing.
		/// </summary>
		public void Init() {
			if( this.init ) return;

			this.init = true;
			if( PatternsData.Instance == null ) return;

			this.RefreshPatternList( );
		}

		public void RefreshPatternList( ){
			this.patterns = PatternsData.Instance.GetPatternsForLevel( LevelManager.Instance.level, LevelManager.difficultyIndex );
			// A refresh starts over: the earlier star layouts and per-lane-count lists are dropped.
			this.starPatterns.Clear();
			this.laneSizePatterns.Clear();
			this.laneSizeStarGrabs.Clear();
			// Walks backwards so that RemoveAt does not shift entries that have not been visited
			// yet.
			for( int i = this.patterns.Count-1; i >= 0; i -- ){
				if( this.patterns[i].name.Contains("StarGrab")){
					this.starPatterns.Add(this.patterns[i]);
					this.patterns.RemoveAt(i);
				}

			}
			activePattern = null;
		}

		static public bool isRunningPattern { get { return activePattern == null ? false : true; } }
		static public SpawnObject GetInteractiveObject( string name ) {
			if( ObstaclePatterns.Instance == null ) return null;

			return ObstaclePatterns.Instance.objects.Find(n => n.name == name);
		}
		
		/// <summary>
		/// ofLaneCount is not used; this returns null when no pattern is active.
		/// </summary>
		static public string PullRowLaneList( int ofLaneCount ) {
			if( activePattern == null ) return null;

			return activePattern.PullRowLaneList();
		}

		static public string patternName { get { return activePattern == null ? string.Empty : activePattern.name; } }
		/// <summary>
		/// allowNewPatterns only blocks starting a pattern when none is active; a running pattern
		/// keeps being pulled.
		/// </summary>
		static public ObstacleTileData PullPatternObstacle( int lane, int ofLaneCount, bool allowNewPatterns ) {
			if( ObstaclePatterns.Instance == null ) return null;
			if( ObstaclePatterns.Instance.objects.Count == 0 ) return null;

			if( activePattern == null ) {
				if( allowNewPatterns == false ) return null;

				RenewActivePattern( ofLaneCount );
			}
			else if( activePattern.laneCount != ofLaneCount ) {
				activePattern.Clean();
				activePattern = null;

				RenewActivePattern( ofLaneCount );
			}

			if( activePattern == null ) return null;
			
			ObstaclePattern.ObstacleData obstacleData = activePattern.Pull(lane);
			// Once the pattern is exhausted it is cleared, so the next call starts a fresh one.
			if( activePattern.isPullAvailable == false ) {
				activePattern.Clean();
				activePattern = null;
			}
			
			return new ObstacleTileData() {
				obstacleData = obstacleData
			};
		}
		protected static bool RenewActivePattern( int ofLaneCount ) {
			if( ObstaclePatterns.Instance == null ) return false;
			if( ObstaclePatterns.Instance.objects.Count == 0 ) return false;
			
			PatternOrder order = ObstaclePatterns.Instance.patternOrder;

			string preferredPattern = null;
			// With no order, or an empty name, GetPattern falls through to the weighted random
			// pick.
			if( order != null )
				preferredPattern = order.Pull();

			ObstaclePattern pattern = ObstaclePatterns.Instance.GetPattern( ofLaneCount, preferredPattern );
			if( pattern == null ) {
				Debug.LogError("No pattern recieved");
				return false;
			}
			
			activePattern = pattern;

			return true;
		}

		
		protected ObstaclePattern GetPattern( int laneCount, string specifiedPattern )
		{
			List<ObstaclePattern> lanesPatterns = null;
			// Per-lane-count lists are built once and cached until the next RefreshPatternList.
			// Other edits to patterns or starPatterns are not seen for a lane count that is already
			// cached.
			if( laneSizePatterns.TryGetValue(laneCount, out lanesPatterns) == false ) {
				lanesPatterns = new List<ObstaclePattern>();
				foreach( ObstaclePattern pattern in this.patterns ) {
					if( pattern.laneCount != laneCount ) continue;
					if( pattern.HasValidObstacles() == false ) continue;
					
					lanesPatterns.Add(pattern);
				}


				bool hasStar = false;
				foreach( ObstaclePattern pattern in this.starPatterns ) {
					if( pattern.laneCount != laneCount ) continue;
					if( pattern.HasValidObstacles() == false ) continue;
					
					lanesPatterns.Add(pattern);
					hasStar = true;

				}

				lanesPatterns.Sort( (x,y)=>x.minimumDistance.CompareTo(y.minimumDistance) );

				laneSizePatterns.Add( laneCount, lanesPatterns );
				laneSizeStarGrabs.Add( laneCount, hasStar);
			}
			if( lanesPatterns.Count == 0 ) {
				Debug.Log("no patterns");
				return null;
			}
			// A named match skips the distance, prop, star and weight filters as well as the
			// multiplier update.
			if( string.IsNullOrEmpty(specifiedPattern) == false ) {
				ObstaclePattern pattern = lanesPatterns.Find( p=> p.name == specifiedPattern );
				if( pattern != null ) return pattern;
				
				Debug.LogWarning("Cannot use specified pattern : "+specifiedPattern);
			}

			LevelManager.LevelSettings levelSettings = LevelManager.Instance.settings;
			int activeN =SplineLanes.Instance.GetActiveTileNumber( ); 

			List<ObstaclePattern> registered = new List<ObstaclePattern>();
			foreach( ObstaclePattern pattern in lanesPatterns ){
				// A bound of 1 or less disables it; with minimumDistance 500, the pattern is
				// skipped until distanceTraveled reaches 500.
				if( pattern.minimumDistance > 1 && pattern.minimumDistance > GameplayController.Instance.distanceTraveled ) continue;
				if( pattern.maximumDistance > 1 && pattern.maximumDistance < GameplayController.Instance.distanceTraveled ) continue;
				// Without a Propometer, the percent counts as 0.
				if( pattern.minimumPropValues > (Propometer.Instance == null ? 0 : Propometer.Instance.currentPercent) ) continue;
				if( pattern.maximumPropValues < (Propometer.Instance == null ? 0 : Propometer.Instance.currentPercent) ) continue;


				// When star patterns exist and activeN has reached starGrabAt plus lastStarTN,
				// only StarGrab patterns pass; otherwise they are excluded. For example, with
				// starGrabAt 20 and lastStarTN 35, the gate opens at tile 55.
				if( laneSizeStarGrabs[laneCount] == true && levelSettings != null && activeN-(levelSettings.starGrabAt+lastStarTN) >= 0 ){
					if( pattern.name.Contains("StarGrab") == false ) continue;
				}else{
					if( pattern.name.Contains("StarGrab") == true ) continue;
				}


				// The chosen pattern's multiplier is reset to 0, so at weight 1 it is filtered out
				// for the next pick and returns once it reaches 0.08.
				if( pattern.weight * pattern.chanceMultiplier < 0.05f ) continue;
				registered.Add(pattern);
			}
			if( registered.Count == 0 ) {
				Debug.LogWarning("No available patterns found in the range, using random any  laneCount:"+laneCount);
				// The fallback ignores every filter and picks uniformly, so it can return a star
				// pattern.
				registered.Add(lanesPatterns[UnityEngine.Random.Range(0,lanesPatterns.Count)]);
			}

			// The star timer resets whenever it is due, whether or not a star pattern was picked.
			if( levelSettings != null && activeN-(levelSettings.starGrabAt+lastStarTN) >= 0 ){
				levelSettings.StarGrabDone();
				lastStarTN = activeN;
			}

			ObstaclePattern returnThisPattern = null;

			float total = 0.0f;
			foreach( ObstaclePattern ops in registered ) { total += ops.weight * ops.chanceMultiplier; }
			// Weighted pick: with effective weights 1 and 3, total is 4; a selection of 2.5 passes
			// 1 and stops at the cumulative 4, choosing the second.
			float selection = UnityEngine.Random.Range( 0.0f, total );
			
			total = 0.0f;
			for( int n = 0; n < registered.Count; n++ ) {
				total += registered[n].weight * registered[n].chanceMultiplier;
				if( selection <= total ) {
					returnThisPattern = registered[n];
					break;
				}
			}
			
			
			// Every candidate for this lane count gains 0.08, clamped to 0..2, including ones that
			// were filtered out.
			foreach( ObstaclePattern ops in lanesPatterns ) {
				ops.chanceMultiplier += 0.08f;
				ops.chanceMultiplier = Mathf.Clamp(ops.chanceMultiplier, 0, 2);
			}
			
			if( returnThisPattern != null )
				returnThisPattern.chanceMultiplier = 0;
			else
				Debug.LogWarning("no pattern found to return");
			
			return returnThisPattern;
		}
	}
	
}
