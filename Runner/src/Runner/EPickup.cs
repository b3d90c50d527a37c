namespace Runner
{
	/// <summary>
	/// A star adds to the run's stars; a prop fills the Propometer.
	/// </summary>
	public enum EPickup
	{
		star,
		prop
	}
}
