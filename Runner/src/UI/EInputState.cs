namespace UI
{
	/// <summary>
	/// The stage of a tracked input in a frame: first seen, still there, or gone this frame.
	/// </summary>
	public enum EInputState
	{
		down,
		held,
		release
	}
}
