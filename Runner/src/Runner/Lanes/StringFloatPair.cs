namespace Runner.Lanes
{
	/// <summary>
	/// Pairs a string with a float value.
	/// </summary>
	[System.Serializable]
	public class StringFloatPair
	{
		public string	str;
		public float	value;

		public StringFloatPair()
		{
		}

		public StringFloatPair( string _s, float _value)
		{
			str = _s;
			value = _value;
		}
	}
}
