// Plain stand-in for the PathologicalGames pool manager: the spawn pools of the scene by name.
namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}
}
