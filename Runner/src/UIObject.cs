/*
 * Turns each PhysicalContact into press, release or cancel messages sent to this GameObject, then
 * forwards the raw contact as UIHit.
 */
using UnityEngine;
using UI;

public class UIObject : MonoBehaviour
{
	private bool isDown = false;
	public enum EBreakMode
	{
		blockCamera = 0,
		blockAllInput,
		continueCast,
	}
	public EBreakMode breakMode;
	
	public enum EHitType
	{
		held = 0,
		pressed,
		movedOnto,
		heldAway,
		released,
		releasedAway,
	}
	public bool treatMovedOntoAsDown;
	
	public float blockThreshold = -1.0f;
	public float dampenThreashold = -1.0f;
	
	public void Hit(PhysicalContact contact)
	{
		// A press counts only if input wasn't already blocked; movedOnto counts as a press only
		// when treatMovedOntoAsDown is set.
		if (!contact.inputBeenBlocked && (contact.contactMode == EHitType.pressed || (contact.contactMode == EHitType.movedOnto && treatMovedOntoAsDown)))
		{
			isDown = true;
			SendMessage("OnInputDown", SendMessageOptions.DontRequireReceiver);
		}
		else if (isDown && contact.contactMode == EHitType.released)
		{
			// isDown makes OnInputUp follow only a recorded press.
			isDown = false;
			SendMessage("OnInputUp", SendMessageOptions.DontRequireReceiver);
		}
		else if (contact.contactMode == EHitType.releasedAway)
		{
			// Unlike a plain release, releasedAway cancels whether or not a press was recorded.
			isDown = false;
			SendMessage("OnInputCancel", SendMessageOptions.DontRequireReceiver);
		}
		// Sent for every contact, whichever branch ran.
		SendMessage("UIHit", contact, SendMessageOptions.DontRequireReceiver);
	}
}
