/*
 * One tracked input's state and screen position, plus the running total of every delta assigned to
 * it.
 */
using UnityEngine;


namespace UI
{
	[System.Serializable]
	public class ScreenInput
	{
		public int index = -1;
		public EInputState state;

		public Vector2 screenPoint = Vector2.zero;
		Vector2 delta = Vector2.zero;
		Vector2 totalDelta = Vector2.zero;
		float totalDeltaMagnitude;

		public EInputSource source = EInputSource.mouse;

		public float totalScreenDeltaMagnitude
		{
			get
			{
				return totalDeltaMagnitude;
			}
		}

		public Vector2 activeScreenDelta
		{
			get
			{
				return delta;
			}
			set
			{
				// Each assignment adds to the running total and caches its length, so deltas (3,0)
				// then (0,4) give a totalScreenDeltaMagnitude of 5.
				totalDelta += value;
				totalDeltaMagnitude = totalDelta.magnitude;
				delta = value;
			}
		}

		public Vector2 totalScreenDelta
		{
			get
			{
				return totalDelta;
			}
		}
	}
}
