namespace Runner.Lanes
{
	/// <summary>
	/// Which side of the track a lane is on: left of the centre lane, right of it, or the centre lane.
	/// </summary>
	public enum ELaneAlignment
	{
		left,
		right,
		center,
	}
}
