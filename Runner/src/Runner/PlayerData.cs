using UnityEngine;

namespace Runner
{
	/// <summary>
	/// The player's stock of special charges, one PlayerPrefs key per special. A player with no key
	/// yet starts with startingCount.
	/// </summary>
	public static class PlayerData
	{
		const int startingCount = 3;

		static string SpecialKey(SpecialsManager.ESpecial special)
		{
			return "Special_" + special;
		}

		public static int SpecialCount(SpecialsManager.ESpecial special)
		{
			return PlayerPrefs.GetInt(SpecialKey(special), startingCount);
		}

		public static void AddSpecialCount(SpecialsManager.ESpecial special, int delta)
		{
			PlayerPrefs.SetInt(SpecialKey(special), SpecialCount(special) + delta);
		}
	}
}
