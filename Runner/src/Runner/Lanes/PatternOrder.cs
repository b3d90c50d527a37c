/*
 * Hands out pattern names in list order, one per Pull, then null. With setOnDone and a doOnceID,
 * pulling the last name writes that PlayerPrefs key, and after that every Pull returns null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Runner.Lanes
{
	[System.Serializable]
	public class PatternOrder
	{
		public List<string> patternNames = new List<string>();
		public string doOnceID = string.Empty;
		public bool setOnDone;
		private int index;

		/// <summary>
		/// Pull this instance.
		/// </summary>
		/// <returns>pattern name to generate or null</returns>
		public string Pull()
		{
			if (string.IsNullOrEmpty(doOnceID) == false && PlayerPrefs.HasKey(doOnceID) == true)
				return null;
			if (index >= patternNames.Count)
				return null;
			string name = patternNames[index];
			index++;
			if (setOnDone && index >= patternNames.Count && string.IsNullOrEmpty(doOnceID) == false)
			{
				PlayerPrefs.SetInt(doOnceID, 1);
			}
			return name;
		}
	}
}
