/*
 * Describes how one lane picks tile patterns from named weighted lists, a default list and
 * per-tile list overrides. GetPatternName chooses a list by name, falling back to the first list,
 * then makes a weighted random pick from it. ListAt entries can be switched off through
 * PlayerPrefs keys, which IsValid checks and UseListName writes.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LanePatterns
{
	public int laneNumber = 0;
	public string listDuringShift;
	public bool deneiUndecorate = false;
	public bool refuseUndecorate = false;
	public float destroyBelow = 0f;
	public int extendTiles;
	public float laneDecoWeight = 1f;
	public string defaultList = string.Empty;
	public List<PatternList> patternLists = new List<PatternList>();
	public List<ListAt> listsAtTiles = new List<ListAt>();
	public string singleTilePattern = string.Empty;
	public float generateAfter = 1f;
	public bool generateTiles = true;

	public LanePatterns(){}
	public LanePatterns(int l){
		laneNumber = l;
	}

	public string GetPatternName()
	{
		return GetPatternName(defaultList);
	}

	/// <summary>
	/// Weighted pick example: with weights 1 and 3 the roll lies between 0 and 4. A roll of 2.5
	/// passes the running sum 1 and stops at 4, so it returns the second name. Returns null when
	/// there are no lists. An empty list or an all-zero list ends in the error log and null.
	/// </summary>
	public string GetPatternName(string fromList) 
	{
		if (patternLists.Count == 0)
			return null;

		PatternList choosenList = string.IsNullOrEmpty(fromList)?
			patternLists[0]:
			patternLists.Find(l=> l.listName == fromList);

		// An unknown list name falls back to the first list instead of failing.
		if (choosenList == null) 
			choosenList = patternLists[0];

		float totalWeight = 0f;
		foreach (WeightedPattern pattern in choosenList.patterns)
		{
			totalWeight += pattern.weight;
		}
		
		totalWeight = Random.Range(0f, totalWeight);
		float findWeight = 0f;
		foreach (WeightedPattern pattern in choosenList.patterns)
		{
			findWeight += pattern.weight;
			if (totalWeight < findWeight) 
			{
				return pattern.patternName;
			}
		}
		
		Debug.LogError("Should never reach here");
		
		return null;
	}

	[System.Serializable]
	public class WeightedPattern 
	{
		public string patternName = string.Empty;
		public float weight = 1f;
	}

	[System.Serializable]
	public class PatternList
	{
		public string listName = string.Empty;
		public List<WeightedPattern> patterns = new List<WeightedPattern>();

		public string randomPattern
		{
			get
			{
				float totalWeight = 0f;
				foreach (WeightedPattern pattern in patterns)
				{
					totalWeight += pattern.weight;
				}
				
				float findWeight = Random.Range(0f, totalWeight);
				totalWeight = 0f;
				foreach (WeightedPattern pattern in patterns)
				{
					totalWeight += pattern.weight;
					// Uses >=, so a roll exactly equal to the total still matches the last
					// pattern.
					if (totalWeight >= findWeight)
					{
						return pattern.patternName;
					}
				}
				return null;
			}
		}
	}

	[System.Serializable]
	public class ListAt
	{
		public int atTileNumber;
		[SerializeField] private string onceKey;
		[SerializeField] private bool setKeyOnDone;
		[SerializeField] private string listName = string.Empty;

		/// <summary>
		/// With no onceKey the entry is always usable. Otherwise it is blocked once the plain
		/// onceKey exists. With setKeyOnDone on, it is also blocked once UseListName has written
		/// the key built from onceKey, lane, tile number and list name.
		/// </summary>
		public bool IsValid(int laneNum)
		{
			if (string.IsNullOrEmpty(onceKey))
				return true;
			if (setKeyOnDone && PlayerPrefs.HasKey(onceKey + "_" + laneNum+ "_" + atTileNumber+ "_" + listName))
				return false;
			if (PlayerPrefs.HasKey(onceKey))
				return false;
			return true;
		}

		public string UseListName(int laneNum)
		{
			if (setKeyOnDone && !string.IsNullOrEmpty(onceKey)) 
			{
				PlayerPrefs.SetInt(onceKey + "_" + laneNum + "_" + atTileNumber + "_" + listName,1);
			}
			return listName;
		}
	}
}
