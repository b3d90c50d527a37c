namespace Runner
{
	/// <summary>
	/// The phases of a run, in the order GameplayController moves through them.
	/// </summary>
	public enum EGameplayState
	{
		intro,
		running,
		crashed,
		checkpoint,
		end
	}
}
