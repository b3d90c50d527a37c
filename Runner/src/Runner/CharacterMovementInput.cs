/*
 * Converts arrow keys and UI touch contacts into left, right, jump and slide calls on the
 * CharacterManager singleton. Only the first finger pressed is tracked. Its held movement
 * accumulates into delta, which fires a move once it exceeds swipeMagnitudeTrigger. LateUpdate
 * decays delta toward zero each frame. On release of the tracked finger, a smaller swipe above
 * swipeMagnitudeMin fires if releasable is set; otherwise tapMode moves toward the tapped screen
 * half.
 */
using UnityEngine;

namespace Runner
{
	public class CharacterMovementInput:MonoBehaviour
	{
		public bool reverseDelta = true;
		public float swipeMagnitudeMin = 1;
		public float swipeMagnitudeTrigger = 2;
		public float deltaDecrease = 1;
		public bool tapMode = false;
		public bool releasable = false;

		int currentIndex = -1;
		int pressCount = 0;
		Vector3 delta = Vector3.zero;

		public float editorMag;

		void Update()
		{
			if(Singleton<CharacterManager>.Instance == null)
				return;

			if(Input.GetKeyDown(KeyCode.LeftArrow))
			{
				Left();
			}
			else if(Input.GetKeyDown(KeyCode.RightArrow))
			{
				Right();
			}
			else if(Input.GetKeyDown(KeyCode.UpArrow))
			{
				Up();
			}
			else if(Input.GetKeyDown(KeyCode.DownArrow))
			{
				Down();
			}
		}

		void LateUpdate()
		{
			if(Mathf.Approximately(delta.sqrMagnitude,0f))
				return;

			// Shrinks delta toward zero by deltaDecrease units per second, so a slow drag fades
			// away instead of adding up to a swipe.
			Vector3 dec = -delta;
			dec.Normalize();
			dec *= Time.deltaTime * deltaDecrease;
			delta += dec;
			editorMag = delta.magnitude;
		}

		void UIHit(UI.PhysicalContact contact)
		{
			if(contact.inputBeenBlocked)
				return;

			if(contact.contactMode == UIObject.EHitType.pressed)
			{
				pressCount++;
				// Only the first of several simultaneous presses picks the tracked finger and
				// clears the swipe.
				if(pressCount == 1)
				{
					currentIndex = contact.inputIndex;
					delta = Vector3.zero;
				}
			} 
			else if(contact.contactMode == UIObject.EHitType.held)
			{
				if(contact.inputIndex == currentIndex)
				{
					Vector3 addD = contact.physicalDelta * (reverseDelta ? -7 : 7);
					// Squaring each component while keeping its sign makes fast motion count far
					// more than slow. For example, x = 0.1 with reverseDelta becomes -0.7, then
					// -0.49, then -1.225 after the 2.5 scale.
					addD.x *= Mathf.Abs(addD.x);
					addD.y *= Mathf.Abs(addD.y);
					addD *= 2.5f;
					delta += addD;
					editorMag = delta.magnitude;
					if(delta.magnitude > swipeMagnitudeTrigger)
						TriggerDelta();
				}
			}
	
			if(contact.contactMode == UIObject.EHitType.released || contact.contactMode == UIObject.EHitType.releasedAway)
			{
				// Every finger's release is counted off; only the tracked finger's can fire a move.
				if(pressCount > 0)
				{
					pressCount = (pressCount == 0 ? 0 : pressCount - 1);
					if(contact.inputIndex != currentIndex)
						return;

					if(releasable && delta.magnitude > swipeMagnitudeMin)
					{
						TriggerDelta();
					}
					else if(tapMode)
					{
						// A tap on the right half of the screen moves right; any other tap moves
						// left.
						if (contact.lastScreenPoint.x > Screen.width /2 )
							Right ();
						else
							Left ();
					}
				}
			}
		}

		bool TriggerDelta()
		{
			// The dominant axis picks the move. Delta (-1, 2) has y > 1, so it jumps; (-2, 1)
			// falls into neither y branch, so it moves left. Diagonal ties go to left or right.
			if(delta.x < 0)
			{
				if(delta.y > -delta.x)
				{
					Up();
				}
				else if(delta.y < delta.x)
				{
					Down();
				}
				else
				{
					Left();
				}
			}
			else
			{
				if(delta.y > delta.x)
				{
					Up();
				}
				else if(delta.y < -delta.x)
				{
					Down();
				}
				else
				{
					Right();
				}
			}

			// Resetting the tracking means one swipe fires only one move, and a later release of
			// the same finger is just counted off.
			pressCount = 0;
			currentIndex = -1;
			delta = Vector3.zero;
			return true;
		}

		void Right()
		{
			if(Singleton<CharacterManager>.Instance == null)
				return;
			Singleton<CharacterManager>.Instance.MoveRight(true);
		}

		void Left()
		{
			if(Singleton<CharacterManager>.Instance == null)
				return;
			Singleton<CharacterManager>.Instance.MoveLeft(true);
		}

		void Up()
		{
			if(Singleton<CharacterManager>.Instance == null)
				return;
			Singleton<CharacterManager>.Instance.Jump();
		}

		void Down()
		{
			if(Singleton<CharacterManager>.Instance == null)
				return;
			Singleton<CharacterManager>.Instance.Slide();
		}

	}
}
