// Plain stand-in for the UI widget toolkit's button: isEnabled switches its collider, and a click is taken only while it is enabled.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	[SerializeField]
	private bool mIsEnabled = true;

	/// <summary>
	/// Whether the button takes clicks. Setting it also switches the button's collider, as the
	/// toolkit does; the click (the host's) must check it before sending OnClick.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			return enabled && mIsEnabled;
		}
		set
		{
			mIsEnabled = value;
			Collider col = collider;
			if (col != null)
				col.enabled = value;
		}
	}
}
