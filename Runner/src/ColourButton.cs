using UnityEngine;

public class ColourButton : MonoBehaviour
{
	public Renderer target;
	public Color down = Color.red;
	public Color up = Color.white;

	/// <summary>
	/// Each handler skips a null target; cancel and release both restore the up colour, so the
	/// button never stays down.
	/// </summary>
	void OnInputDown()
	{
		if (target != null)
			target.material.color = down;
	}
	
	// callback sent to GameObject when arbitrary physical input is released (left mouse button or single touch on some device)
	void OnInputUp()
	{
		if (target != null)
			target.material.color = up;
	}
	
	// callback sent to GameObject when arbitrary physical input is withdrawn from touch pad/screen without triggering a hit directly on this object.
	void OnInputCancel()
	{
		if (target != null)
			target.material.color = up;
	}
}
