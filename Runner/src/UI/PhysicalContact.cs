/*
 * One input's contact with one UIObject as an SUICamera tracks it: hit flag, blocking flag, kind
 * of hit, and last hit and screen points with their deltas.
 */
using UnityEngine;


namespace UI
{
	[System.Serializable]
	public class PhysicalContact
	{ 
		public int inputIndex;

		public Collider hitCollider;
		public UIObject objectHit;

		public bool objectBeingHit;

		public bool inputBeenBlocked;

		public UIObject.EHitType contactMode = UIObject.EHitType.pressed;

		public Vector3 lastHitPoint = Vector3.zero;
		public Vector3 physicalDelta = Vector3.zero;

		public Vector2 lastScreenPoint = Vector2.zero;
		public Vector2 screenDelta = Vector2.zero;




	}
}
