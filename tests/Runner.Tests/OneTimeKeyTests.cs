/*
 * Tests set IntWithSave and LanePatterns.ListAt fields by name and check how PlayerPrefs keys let
 * each one-time value be given out and then blocked.
 */
using System.Collections.Generic;
using UnityEngine;
using Runner.Lanes;
using Xunit;

namespace Runner.Tests
{
	/// <summary>Settings that hold for one time only, remembered by a PlayerPrefs key.</summary>
	public class OneTimeKeyTests
	{
		[Fact]
		public void IntWithSave_GivesTheFirstUnkeyedValue_KeyingItOnlyWithSetOnDone()
		{
			EngineHost.Reset();
			SplineLanes.IntWithSave setting = new SplineLanes.IntWithSave();
			Fields.Set(setting, "defaultValue", 3);
			List<SplineLanes.IntWithSave.IntKey> values = Fields.Get<List<SplineLanes.IntWithSave.IntKey>>(setting, "values");
			values.Add(new SplineLanes.IntWithSave.IntKey { i = 40, key = "firstRun" });
			values.Add(new SplineLanes.IntWithSave.IntKey { i = 20, key = "tutorial", setOnDone = false });

			// 40 is given once, and its firstRun key is set then; tutorial, with setOnDone false,
			// keeps giving 20 until the test sets its key, after which the default 3 applies.
			Assert.Equal(40, setting.value);
			Assert.Equal(20, setting.value);
			Assert.Equal(20, setting.value);
			PlayerPrefs.SetInt("tutorial", 1);
			Assert.Equal(3, setting.value);
		}

		static LanePatterns.ListAt ListAt(string onceKey, bool setKeyOnDone)
		{
			LanePatterns.ListAt at = new LanePatterns.ListAt { atTileNumber = 5 };
			Fields.Set(at, "onceKey", onceKey);
			Fields.Set(at, "setKeyOnDone", setKeyOnDone);
			Fields.Set(at, "listName", "intro");
			return at;
		}

		[Fact]
		public void ListAt_UsedOncePerLaneWithSetKeyOnDone_AndBlockedEverywhereByItsBareKey()
		{
			EngineHost.Reset();
			LanePatterns.ListAt always = ListAt(null, true);
			LanePatterns.ListAt once = ListAt("tut", true);
			LanePatterns.ListAt unmarked = ListAt("tut", false);

			Assert.Equal("intro", always.UseListName(0));
			Assert.True(always.IsValid(0));

			Assert.True(once.IsValid(0));
			// Using the list on lane 0 blocks lane 0 only, and lane 1 stays valid.
			Assert.Equal("intro", once.UseListName(0));
			Assert.False(once.IsValid(0));
			Assert.True(once.IsValid(1));

			// With setKeyOnDone false, use blocks neither this lane nor the keyed entry on it.
			unmarked.UseListName(2);
			Assert.True(unmarked.IsValid(2));
			Assert.True(once.IsValid(2));
			// The bare key in PlayerPrefs blocks both keyed entries on every lane, while the entry
			// with no key stays valid.
			PlayerPrefs.SetInt("tut", 1);
			Assert.False(unmarked.IsValid(0));
			Assert.False(once.IsValid(1));
			Assert.True(always.IsValid(0));
		}
	}
}
