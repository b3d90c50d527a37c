namespace Runner
{
	/// <summary>
	/// How an obstacle is passed; the names match the backend's strings.
	/// </summary>
	public enum ECollisionType
	{
		ignore,
		jumpable,
		slidable,
		unblockable
	}
}
