// Plain stand-in for the PathologicalGames pool map: pool name to live spawn pool.
using System.Collections.Generic;

namespace PathologicalGames
{
	public class SpawnPoolsDict
	{
		private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		/// <summary>
		/// False when no live pool has the name (a destroyed pool is gone).
		/// </summary>
		public bool TryGetValue(string poolName, out SpawnPool pool)
		{
			return pools.TryGetValue(poolName, out pool) && pool != null;
		}

		internal void Add(SpawnPool pool)
		{
			pools[pool.poolName] = pool;
		}

		internal void Remove(SpawnPool pool)
		{
			SpawnPool registered;
			if (pools.TryGetValue(pool.poolName, out registered) && ReferenceEquals(registered, pool))
				pools.Remove(pool.poolName);
		}
	}
}
