namespace Runner.Lanes
{
	/// <summary>
	/// The tile a pattern starts with when its lane comes from the pattern named fromPattern. With a
	/// usingTile, that first tile takes the transition's tag and may get decoOnTransition with
	/// decoChance (0..1).
	/// </summary>
	[System.Serializable]
	public class GroundTileTransition
	{
		public string fromPattern = string.Empty;
		public GroundTile usingTile;
		public ETileTags transitionTag;
		public string decoOnTransition = string.Empty;
		public float decoChance;
	}
}
