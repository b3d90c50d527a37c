using System;
using UnityEngine;
using Xunit;

namespace Runner.Tests
{
	/// <summary>
	/// AdaptiveFloatLookupTable: the closest-key lookup and the blending lookup that the track's
	/// path cache (SplineLanes.GetPathPosition) and the obstacle movement curves rest on.
	/// </summary>
	public class LookupTableTests
	{
		static readonly float[] shuffledKeys = { 40, 0, 70, 20, 10, 60, 30, 50 };

		/// <summary>Queries from below the keys to past them, never at a tie or exactly at the limit.</summary>
		static readonly float[] queries = Queries();

		static float[] Queries()
		{
			float[] q = new float[55];
			for (int i = 0; i < q.Length; i++)
				q[i] = -6.25f + i * 1.5f;
			return q;
		}

		static float Nearest(float[] keys, int count, float q)
		{
			float best = keys[0];
			for (int i = 1; i < count; i++)
				if (Math.Abs(keys[i] - q) < Math.Abs(best - q)) best = keys[i];
			return best;
		}

		[Fact]
		public void TryLookup_GivesTheNearestKeyWithinTheLimit_AtEveryTableSize()
		{
			AdaptiveFloatLookupTable<string> table = new AdaptiveFloatLookupTable<string> { minimumDistanceToLookup = 4f };
			for (int n = 1; n <= shuffledKeys.Length; n++)
			{
				table.AddLookup("k" + shuffledKeys[n - 1], shuffledKeys[n - 1]);
				foreach (float q in queries)
				{
					float nearest = Nearest(shuffledKeys, n, q);
					string found;
					bool hit = table.TryLookup(out found, q);
					bool near = Math.Abs(nearest - q) <= 4f;
					Assert.True(near == hit, "n=" + n + " q=" + q);
					Assert.Equal(near ? "k" + nearest : null, found);
				}
				string exact;
				Assert.True(table.TryLookup(out exact, shuffledKeys[0]));
				Assert.Equal("k" + shuffledKeys[0], exact);
			}
		}

		[Fact]
		public void TryLookup_AcceptsADistanceEqualToTheLimit_ExceptWithASingleEntry()
		{
			AdaptiveFloatLookupTable<string> table = new AdaptiveFloatLookupTable<string> { minimumDistanceToLookup = 5f };
			string found;
			Assert.False(table.TryLookup(out found, 0f));
			table.AddLookup("k10", 10f);
			Assert.False(table.TryLookup(out found, 15f));
			Assert.True(table.TryLookup(out found, 14.5f));
			table.AddLookup("k30", 30f);
			Assert.True(table.TryLookup(out found, 15f));
			Assert.Equal("k10", found);

			string low = "x", high = "x";
			float factor = 0f;
			AdaptiveFloatLookupTable<string> single = new AdaptiveFloatLookupTable<string> { minimumDistanceToLookup = 5f };
			single.AddLookup("k10", 10f);
			Assert.False(single.TryLookup(ref low, ref high, ref factor, 15f));
			Assert.True(single.TryLookup(ref low, ref high, ref factor, 12f));
			Assert.Equal(new[] { "k10", "k10" }, new[] { low, high });
			Assert.Equal(0.5f, factor);
		}

		/// <summary>
		/// The blend is the table read as a polyline: with values 3k + 1 at keys k, blending the two
		/// outputs by the factor gives 3q + 1 inside the keys and the end value beyond them. Keys
		/// are added between lookups, as GetPathPosition does, so the cached arrays must follow.
		/// </summary>
		[Fact]
		public void BlendingLookup_InterpolatesTheNeighbours_AsKeysAreAdded()
		{
			AdaptiveFloatLookupTable<float> table = new AdaptiveFloatLookupTable<float> { minimumDistanceToLookup = 4f };
			float low = 0f, high = 0f, factor = 0f;
			Assert.False(table.TryLookup(ref low, ref high, ref factor, 0f));
			for (int n = 1; n <= shuffledKeys.Length; n++)
			{
				table.AddLookup(3f * shuffledKeys[n - 1] + 1f, shuffledKeys[n - 1]);
				float first = float.MaxValue, last = float.MinValue;
				for (int i = 0; i < n; i++)
				{
					first = Math.Min(first, shuffledKeys[i]);
					last = Math.Max(last, shuffledKeys[i]);
				}
				foreach (float q in queries)
				{
					bool near = Math.Abs(Nearest(shuffledKeys, n, q) - q) < 4f;
					low = high = factor = -1f;
					bool hit = table.TryLookup(ref low, ref high, ref factor, q);
					Assert.True(near == hit, "n=" + n + " q=" + q);
					if (!hit || n == 1)
						continue;
					Assert.InRange(factor, 0f, 1f);
					float expected = 3f * Mathf.Clamp(q, first, last) + 1f;
					Assert.True(Math.Abs(Mathf.Lerp(low, high, factor) - expected) < 1e-3f, "n=" + n + " q=" + q + " got " + Mathf.Lerp(low, high, factor));
				}
			}
		}

		[Fact]
		public void BlendingLookup_ChecksOnlyTheCloserNeighbour_AndMissesWithDefaults()
		{
			AdaptiveFloatLookupTable<string> table = new AdaptiveFloatLookupTable<string> { minimumDistanceToLookup = 3f };
			table.AddLookup("k10", 10f);
			table.AddLookup("k20", 20f);
			string low = null, high = null;
			float factor = 0f;
			Assert.True(table.TryLookup(ref low, ref high, ref factor, 12f));
			Assert.Equal(new[] { "k10", "k20" }, new[] { low, high });
			Assert.Equal(0.2f, factor, 5);

			Assert.False(table.TryLookup(ref low, ref high, ref factor, 15f));
			Assert.Null(low);
			Assert.Null(high);
		}
	}
}
