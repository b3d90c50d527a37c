using UnityEngine;

namespace Runner
{
	/// <summary>
	/// Moves its local position toward target at speed units per second of engine time. Game time
	/// does not slow it: the jump scales speed by GameTime's time scale when it sets it.
	/// </summary>
	public class TargetPosition : MonoBehaviour
	{
		/// <summary>
		/// In local space.
		/// </summary>
		public Vector3 target = Vector3.zero;
		public float speed = 1f;

		/// <summary>
		/// Read straight from the position, so it is false as soon as a new target is set.
		/// </summary>
		public bool atDestination
		{
			get { return transform.localPosition == target; }
		}

		void Update()
		{
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, speed * Time.deltaTime);
		}
	}
}
