namespace Runner
{
	/// <summary>
	/// How a ground tile treats the character. runable must stay first: the default value is read as
	/// a tile the character may enter.
	/// </summary>
	public enum ETileTags
	{
		runable,
		nonRunable,
		pushRight,
		pushLeft
	}
}
