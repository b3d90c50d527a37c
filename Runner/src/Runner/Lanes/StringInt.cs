/*
 * Holds a string paired with an int, set at construction or afterward.
 */
using Parse;
using UnityEngine;

namespace Runner.Lanes
{
	public class StringInt
	{
		public string	str;
		public int		i;

		public StringInt()
		{
		}

		public StringInt( string _s, int _i)
		{
			str = _s;
			i = _i;
		}
	}
}
