namespace UI
{
	/// <summary>
	/// Where a tracked input comes from; mouse is ScreenInput's default.
	/// </summary>
	public enum EInputSource
	{
		mouse,
		touch
	}
}
